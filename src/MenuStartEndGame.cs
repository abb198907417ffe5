/*
 * Start or end screen showing a title, info text, result and stars, with an optional sound clip.
 * Init loads the clip from Resources under sounds/ and hides the replay button at three or more
 * stars. Go plays the clip once the slide-in ends, with the SoundManager volume lowered, and
 * Update_This restores full volume when this object's AudioSource has stopped.
 */
using UnityEngine;



public class MenuStartEndGame : Menu {
    AudioClip audioClip;
    bool audioClipPlaying;
    GameObject buttonReplay;
	
    protected override void init()
    {
    }


    public void Init(string title,string txtResult,string text,string audioName,int stars)
    {
		if (title != null)
			SetText ("txt-title", PUBLIC.formatString(title,25));
        SetText("txt-info", PUBLIC.formatString(text,30));
        SetText("txt-result", txtResult);

        audioClip=Resources.Load("sounds/" + audioName) as AudioClip;
        if(buttonReplay==null)
            buttonReplay=findWithNameDeep("button-replay");

        if (buttonReplay != null)
        {
            // At three or more stars there is nothing to replay for, so the button is hidden.
            if ( stars>=3 )
                buttonReplay.SetActive(false);
            else buttonReplay.SetActive(true);
        }
        setStars(stars);
    }
    void setStars(int stars)
    {
        for (int k = 0; k < 3; k++)
        {
            GameObject obj = findWithNameDeep("star-"+(k+1));
            if (obj != null)
            {
                SpriteTextureMap2D sp = obj.GetComponent<SpriteTextureMap2D>();
                if (sp != null)
                {
                    string picName = "star-full.png";
                    if (k + 1 > stars)
                        picName = "star-empty.png";
                        sp.setPictureName(picName);
                }
                    
            }
        }
    }

	protected override void Go()
	{
        if (audioClip != null)
        {
            SoundManager.MANAGER.setVolume(0.3f);
            audioClipPlaying = true;
            playAudio(audioClip);
        }
	}
    
    protected override void Update_This()
    {
        // The volume is reset only on the first frame after playback stops, because
        // audioClipPlaying is cleared here.
        if (audioClipPlaying && audioClip!=null)
        {
            if (GetComponent<AudioSource>() != null)
            {
                if (!GetComponent<AudioSource>().isPlaying)
                {
                    audioClipPlaying = false;
                    SoundManager.MANAGER.setVolume(1.0f);
                }
            }
        }
    }
}
