/*
 * Moves a character one fixed step left or right for each arrow key press or on-screen button tap.
 * The move is tweened over a fixed time, and moves are refused while one is in progress or when
 * the target lies outside an allowed rectangle. The sprite can be mirrored to face the direction
 * of travel (toFlip) or to face by which side of x = 0 it ends on (flipOnX); flipped tracks the
 * current facing.
 */
using UnityEngine;

public class GameItemsCatch_Jumper: ObjBase
{
	public Vector3 dv = Vector3.right * 100;
	public Rect range = new Rect(-512, -384, 1024, 768);
	public float time = 1;
	public bool toFlip = false;
	public bool flipOnX = false;

	public string buttonLeft = "button-left";
	public string buttonRight = "button-right";

	public AudioClip[] onActionAudios;

	Animation anime = null;
	bool isMoving = false;

	Randomizer rndAudio;

	bool flipped = false;

	void Start()
	{
		if(onActionAudios != null && onActionAudios.Length > 0)
			rndAudio = new Randomizer(onActionAudios.Length);

		anime = GetComponent<Animation>();
		Menu.attachTapAction(gameObject.transform.root.gameObject, buttonLeft, onLeft);
		Menu.attachTapAction(gameObject.transform.root.gameObject, buttonRight, onRight);
	}

	void goTo(Vector3 pos)
	{
		if(!isMoving)
		{
			// A zero width or height turns off the bound on that axis. With the default rect, x
			// must stay within -512..512 and y within -384..384.
			if((pos.x >= range.xMin && pos.x <= range.xMax) || range.width == 0)
				if((pos.y >= range.yMin && pos.y <= range.yMax) || range.height == 0)
				{
					isMoving = true;
					iTween.MoveTo(gameObject, iTween.Hash(
						"position", pos,
						"time", time,
						"easetype", "linear",
						"oncomplete","goToComplete"));
					if(anime != null)
					{
						// Stretches the clip to the move: a 0.5 s clip over a 1 s move plays at
						// speed 0.5, so one cycle spans the whole move.
						float speed = anime.clip.length / time;
						SetAnimationSpeed(anime, speed);
						anime.Play();
					}
					if(onActionAudios != null && onActionAudios.Length > 0)
					{
						playAudio(onActionAudios[rndAudio.GetRandom()]);
					}
				}
		}
	}

	void goToComplete()
	{
		isMoving = false;
		if(flipOnX)
		{
			if((transform.position.x > 0 && !flipped) || (transform.position.x < 0 && flipped))
			{
				flip();
				flipped = !flipped;
			}
		}
	}

	void onLeft()
	{
		if(toFlip && !flipped)
		{
			flip();
			flipped = true;
		}
		Vector3 pos1 = transform.localPosition;
		Vector3 pos2 = pos1 - dv;
		goTo(pos2);
	}

	void onRight()
	{
		if(toFlip && flipped)
		{
			flip();
			flipped = false;
		}
		Vector3 pos1 = transform.localPosition;
		Vector3 pos2 = pos1 + dv;
		goTo(pos2);
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.LeftArrow))
			onLeft();
		if(Input.GetKeyDown(KeyCode.RightArrow))
			onRight();
	}
}
