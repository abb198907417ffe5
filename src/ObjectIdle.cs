/*
 * Keeps an idle animation playing. At random intervals of delayMin to delayMax seconds, it plays
 * one of the extra clips, chosen by a Randomizer over the clip count. Between those moments it
 * restarts the default idle clip whenever nothing is playing.
 */
using UnityEngine;

// включаем всегда idle-анимацию, каждый произвольный цикл idle - другие
public class ObjectIdle : ObjBase                   
{
    public AnimationClip clipIdle;  // клип по умолчанию
    public AnimationClip[] clips;   // idle-анимации

    // время следующего клипа
    public float delayMin = 5f;
    public float delayMax = 10f;

    // получатель случайного клипа
    private Randomizer rndClip;
    // анимация
    private Animation anime;

    private float nextClipTime = -1;


    void Awake()
    {
        anime = gameObject.GetComponent<Animation>();
        // An Animation component is added when none is found, so anime is set for Update.
        if (anime == null)
            anime = gameObject.AddComponent<Animation>();
        rndClip = new Randomizer(clips.Length);

        nextClipTime = getNextClipTime();

        PlayAnimation(anime, clipIdle);
    }

    // время моменты
    private float getNextClipTime()
    {
        return Time.time + Random.Range(delayMin, delayMax);
    }

    // обновляем анимацию
    void Update()
    {
        if (Time.time >= nextClipTime)
        {
            nextClipTime = getNextClipTime();
            int i = rndClip.GetRandom();
            PlayAnimation(anime,clips[i]);
        }
        else
        {
            // Otherwise the idle clip is restarted only once the current one, possibly a random
            // clip, has finished.
            if (!anime.isPlaying)
                PlayAnimation(anime, clipIdle);
        }
    }
}
