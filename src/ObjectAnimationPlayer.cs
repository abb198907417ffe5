/*
 * Plays entries of clips through a queue polled in Update_This. When the Animation is idle, the
 * finished item's completion action runs, then the next queued index starts along with the audio
 * clip at the same index, if any. Play without queueing stops the current clip and clears the
 * queue. Taps step through the clips in order, and CatchMessage plays each clip whose index
 * matches the received message.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectAnimationPlayer : TouchObject {
	
	public AnimationClip[] clips;
	public AudioClip[] audioClips;

	public string[] messagesToStart;

	private int n = 0;

	private int nextTap = 0;
	
	private Animation anime = null;

    void Awake() {
        // itemsList is created here because Play adds to it, so it must exist before any Play
        // call.
        itemsList = new List<ListItem>();
        getAnime();
    }

    private Animation getAnime() {
        if (anime == null) {
            anime = gameObject.GetComponent<Animation>();
            if (anime == null) {
                anime = gameObject.AddComponent<Animation>();
            }
        }
        return anime;
    }

    public void Play(int clipIndex) {
        Play(clipIndex, null, false);
    }

    public void Play(int clipIndex, System.Action onCompleteAction) {
        Play(clipIndex, onCompleteAction, true);
    }

    /// <summary>
    /// Out-of-range indices are ignored; n records the requested index at once, before the clip
    /// actually starts.
    /// </summary>
    public void Play(int clipIndex, System.Action onCompleteAction, bool queue) {
        if (clipIndex >= 0 && clipIndex < clips.Length) {
            n = clipIndex;
            ListItem item = new ListItem();
            item.index = clipIndex;
            item.action = onCompleteAction;
            if (!queue) {
                Stop();
                if (itemsList.Count > 0) {
                    itemsList.Clear();
                }
            }
            itemsList.Add(item);
        }
    }

    protected override void Update_This() {
        // Only idleness is checked, so an item interrupted by a non-queued Play still has its
        // action run on the next update.
        if (!IsPlaying()) {
            if (currItem != null && currItem.action != null) {
                currItem.action();
            }
            if (itemsList.Count > 0) {
                currItem = itemsList[0];
                itemsList.RemoveAt(0);
                int index = currItem.index;
                PlayAnimation(getAnime(), clips[index]);
                if (audioClips != null && audioClips.Length > 0 && index < audioClips.Length && audioClips[index] != null) {
                    playAudio(audioClips[index]);
                }
            } else {
                currItem = null;
            }
        }
    }

	public void Stop(){
		if(anime != null){
			anime.Stop();
		}
    }

    public bool IsPlaying() {
		if(anime != null){
			return anime.isPlaying;
		}
		return false;
    }

    /// <summary>
    /// Returns the last requested index, which may still be waiting in the queue.
    /// </summary>
    public int GetPlayingIndex() {
        return n;
    }

    public AnimationClip GetPlayingClip() {
        int ind = GetPlayingIndex();
        if (ind >= 0 && ind < clips.Length) {
            return clips[ind];
        } else {
            return null;
        }
    }

    private class ListItem {
        public int index;
        public System.Action action;
    }
    private ListItem currItem;
    private List<ListItem> itemsList;

	public void SetAnimationSpeed(float speed){
		if(anime != null){
			ObjBase.SetAnimationSpeed(anime, speed);
		}
	}

    /// <summary>
    /// Cycles indices, for example 0, 1, 2, 0 with three clips; each tap replaces whatever is
    /// playing.
    /// </summary>
    protected override void onTapAction() {
        this.Play(nextTap);
        nextTap++;
        if (nextTap >= clips.Length) {
            nextTap = 0;
        }
    }

    /// <summary>
    /// Each index whose entry equals the message is played without queueing, so with several
    /// matches only the last remains.
    /// </summary>
    protected override void CatchMessage(string message) {
		Debug.Log(this.name+" catch message "+message);
        for (int i = 0; i < messagesToStart.Length; i++) {
            if(messagesToStart[i] == message){
                Play(i);
            }
        }
    }
}
