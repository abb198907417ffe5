/*
 * Plays clips from audioActions through this object's AudioSource, picking each one with a
 * Randomizer. Before each clip it can send the message paired with that clip's index. Playback
 * starts in Start when startOnAwake is set, or when messageToStart arrives while stopped. With
 * loop set, Update waits a random pause between clips; without it, Update sends onFinishMessage
 * once when the clip ends. The stoped flag is shared by all these paths, and messageToStop fades
 * the volume out before stopping.
 */
using UnityEngine;

public class ObjectSoundPlayer : TouchObject {

    public string[] onAudioMessages;
    public string onFinishMessage;

    public AudioClip[] audioActions;

    public bool startOnAwake;
    public string messageToStart;
    public string messageToStop;

    public bool loop;
    public float pauseMin;
    public float pauseMax = 1;
    /// <summary>
    /// -1 means no pause has been scheduled yet; it is reset after each replay.
    /// </summary>
    private float nextPlayTime = -1;

    private Randomizer randomizer;

    private bool stoped = true;


	void Start () {
        if (startOnAwake) {
            startAudio();
        }
	}

    protected override void Update_This () {

        AudioSource a = GetComponent<AudioSource>();
        if (a != null && !a.isPlaying && !stoped) {
            if (loop) {
                if (nextPlayTime < 0) {
                    // The pause is drawn once per gap, between pauseMin and pauseMax, and then
                    // waited out across frames.
                    nextPlayTime = Time.time + Random.Range(pauseMin, pauseMax);
                }
                if (Time.time >= nextPlayTime) {
                    startAudio();
                    nextPlayTime = -1;
                }
            }
            else if (!stoped){
                stoped = true;
                SendMessage(onFinishMessage);
            }
        }
	}

    private void startAudio() {
        if (audioActions != null && audioActions.Length > 0) {
            if (randomizer == null) {
                // Created lazily with the clip count as its upper bound, so it must not change
                // size after the first play.
                randomizer = new Randomizer(0, audioActions.Length);
            }
            int index = randomizer.GetRandom();
            audioAction = audioActions[index];

            if (onAudioMessages != null && onAudioMessages.Length > 0) {
                // Messages pair with clips by index; clips beyond the message list fall back to
                // the first message, for example 3 clips and 1 message send that message for all
                // three.
                string messageName = (index < onAudioMessages.Length)? onAudioMessages[index] : onAudioMessages[0];
                SendMessage(messageName);
            }
        }

        stoped = false;
        // Sets the inherited audioAction and plays it even when audioActions is empty, in which
        // case the previous audioAction is used.
        playAudio(audioAction);
    }

    private void stopAudio() {
        AudioSource a = GetComponent<AudioSource>();
        if (a != null) {
            a.Stop();
        }
    }



    protected override void CatchMessage(string message) {
        AudioSource a = GetComponent<AudioSource>();
        if (message == messageToStart && stoped) {
            startAudio();

            if (a != null) {
                // Ramps volume back to 1 over one second, undoing a stop fade that may have left
                // it at 0.
                iTween.AudioTo(this.gameObject, 1, 1, 1);
            }
        }

        if (message == messageToStop) {            
            if (a != null && a.isPlaying) {
                // Fades to silence over one second and then calls stopAudio to end the clip.
                iTween.AudioTo(this.gameObject, iTween.Hash("volume", 0, "time", 1, "oncomplete", "stopAudio"));
            }
            // Marked stopped at once so Update neither loops nor sends the finish message while
            // the fade runs.
            stoped = true;
        }
    }
}
