using UnityEngine;

/// <summary>
/// Frame animation through the object's SpriteTextureMap2D: frames cadersName+n+".png" from
/// firstCader to lastCader, caderDelay seconds each, the last held for lastCaderDelay. With isLoop
/// it starts again; otherwise it stops and sends onFinishMessage.
/// </summary>
public class AnimatedSprite : ObjectAnimatorClass
{
	public string cadersName;
	public int firstCader;
	public int lastCader;
	public float caderDelay = 0.1f;
	public float lastCaderDelay;
	public bool playOnAwake;

	private bool playing;
	private float startTime;
	private int currCader = -1;

	void Start()
	{
		if (playOnAwake)
			Play();
	}

	public override void Play()
	{
		playing = true;
		startTime = Time.time;
		currCader = -1;
		showCader(firstCader);
	}

	public override void Stop()
	{
		playing = false;
	}

	public bool isPlaying()
	{
		return playing;
	}

	public override float getLength()
	{
		return (lastCader - firstCader) * caderDelay + lastCaderDelay;
	}

	private void showCader(int n)
	{
		if (n != currCader)
		{
			currCader = n;
			SpriteTextureMap2D spr = GetComponent<SpriteTextureMap2D>();
			if (spr != null)
				spr.setPictureName(cadersName + n + ".png");
		}
	}

	protected override void Update_This()
	{
		if (playing)
		{
			float dt = Time.time - startTime;
			if (dt >= getLength())
			{
				showCader(lastCader);
				if (isLoop)
				{
					startTime = Time.time;
					showCader(firstCader);
					SendMessage(onLoopMessage);
				}
				else
				{
					playing = false;
					SendMessage(onFinishMessage);
				}
			}
			else if (caderDelay > 0)
			{
				showCader(Mathf.Min(lastCader, firstCader + Mathf.FloorToInt(dt / caderDelay)));
			}
		}
	}

	/// <summary>
	/// A tap plays the animation again.
	/// </summary>
	protected override void onTapAction()
	{
		Play();
	}
}
