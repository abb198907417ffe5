/*
 * Runs a mini-game in which hills grow on their own and the player lowers them with four buttons.
 * Each button is tied to one hill and to a dig animation facing left or right. Until a fixed total
 * amount of growth has been spent, every hill below the cap rises each frame, and each hill that
 * reaches the cap counts as a failure. Once that total is used up, growth stops and the game is
 * won when every hill is worked back down to zero. Hills and their indicators are kept in matching
 * order, so each index refers to the same pair.
 */
using UnityEngine;
using System.Collections;

public class GameKopatych: Game
{
	public string persName = "KOP";
	public string hillsContainer = "HILLS";
	public string indicatorsContainer = "INDICATORS";
	public AnimationClip clipUp;
	public AnimationClip clipDown;
	public AudioClip[] onActionAudios;
	public AudioClip onOverfillAudio;
    public string onFillMessage;

	public float growSpeed = 0.05f;
	public float decreaseHeight = 0.2f;
	public float maxTotalValue = 100;
	public int maxFailCount = 3;
	
	Animation pers;
	ProgressBar[] indicators;
	ProgressBar[] hills;
	int maxHillsHeight = -1;
	float[] heighs;
	ProgressBar progress;
	ProgressBar progressFail;
	float totalValue;
	int failCount = 0;
	Randomizer rndAudio;
	float decreaseHeightRate = 0;

	bool flipped = false;
	bool busy = false;
	bool filled = false;

	protected override int currStars() 
	{
		if(failCount == 0)
			return 3;
		if(failCount == 1)
			return 2;
		if(failCount < maxFailCount)
			return 1;

		return 0;
	}

	/// <summary>
	/// The level from simpleRate(3) sets how much faster hills shrink at lower star counts, and
	/// adds level × 3 allowed failures, rounded. This runs before the bars are initialised.
	/// </summary>
	void correctParams()
	{
		float level = simpleRate(3);
		decreaseHeightRate = 2 * level;
		maxFailCount = Mathf.RoundToInt(maxFailCount + level * 3);
	}

	/// <summary>
	/// Returns the fraction of the cap removed per action, which grows as stars drop. The stars
	/// value maps 3, 2, 1 and 0 stars to 1, 0.5, 0 and 0. With decreaseHeight 0.2 and
	/// decreaseHeightRate 2, three stars give 0.2 and one star gives 0.6.
	/// </summary>
	float getDecreaseHeight()
	{
		float stars = Mathf.Max(0, (currStars() - 1f)/2f);
		float level = 1 - stars;
		return decreaseHeight * (1 + decreaseHeightRate * level);
	}

	protected override void Init () 
	{
		correctParams();

		GameObject pers = findWithNameDeep(persName);

		this.pers = pers.GetComponent<Animation>();
		if(this.pers == null)
			this.pers = pers.AddComponent<Animation>();

		GameObject[] ind = GetChilds(gameObject, indicatorsContainer);
		ind = PUBLIC.SortByIndex(ind);

		indicators = new ProgressBar[ind.Length];
		for(int i=0; i<ind.Length; i++)
		{
			// The cap is the child count of the first indicator and is used for every hill and
			// indicator.
			if(maxHillsHeight < 0)
				maxHillsHeight = ind[i].transform.childCount;

			indicators[i] = ind[i].GetComponent<ProgressBar>();
			indicators[i].Init(maxHillsHeight, 0);
		}

		GameObject[] hh = GetChilds(gameObject, hillsContainer);
		hh = PUBLIC.SortByIndex(hh);

		hills = new ProgressBar[hh.Length];
		for(int i=0; i<hh.Length; i++)
		{
			hills[i] = hh[i].GetComponent<ProgressBar>();
			Debug.Log(hh[i].name + " " + hills[i]);
			hills[i].Init(maxHillsHeight, 0);
		}
		heighs = new float[hills.Length];

		progress = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		int max = Mathf.RoundToInt(maxTotalValue);
		progress.Init(max, max);
		totalValue = maxTotalValue;

		progressFail = findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
		progressFail.Init(maxFailCount, maxFailCount);

		interFace.InitStars(maxFailCount, 2, 1);
		interFace.SetProgressCircle(maxFailCount, maxFailCount);

		if(onActionAudios != null && onActionAudios.Length > 0)
			rndAudio = new Randomizer(onActionAudios.Length);

		Menu.attachTapAction(gameObject, "button-right-down", onRightDown);
		Menu.attachTapAction(gameObject, "button-right-up", onRightUp);
		Menu.attachTapAction(gameObject, "button-left-down", onLeftDown);
		Menu.attachTapAction(gameObject, "button-left-up", onLeftUp);
	}

	/// <summary>
	/// The right buttons face unflipped and work hills 3 and 2; the left buttons face flipped and
	/// work hills 0 and 1.
	/// </summary>
	void onRightDown()
	{
		playAction(clipDown, false, 3);
	}

	void onRightUp()
	{
		playAction(clipUp, false, 2);
	}

	void onLeftDown()
	{
		playAction(clipDown, true, 0);
	}

	void onLeftUp()
	{
		playAction(clipUp, true, 1);
	}

	void decreaseHill(int index)
	{
		heighs[index] = Mathf.Max(0, heighs[index] - getDecreaseHeight() * maxHillsHeight);
	
		hills[index].SetCount(heighs[index]);
		indicators[index].SetCount(heighs[index]);
		
		checkWin();
	}

	void checkWin()
	{
		if(filled && !finished)
		{
			float count = 0;
			for(int i=0; i<heighs.Length; i++)
				count += heighs[i];

			Debug.Log("count=" + count);
			if(Mathf.Round(count) <= 0)
			{
				GameWin(currStars(), "mistakes", failCount);
				finished = true;
			}
		}
	}

	void playAction(AnimationClip clip, bool flipped, int hillIndex)
	{
		// Taps are ignored while an action runs. stopAction clears busy and lowers the hill only
		// after the clip has finished.
		if(!busy)
		{
			busy = true;

			if(flipped != this.flipped)
				flip(pers.gameObject);
			this.flipped = flipped;


			if(rndAudio != null)
				playAudio(onActionAudios[rndAudio.GetRandom()]);

			PlayAnimation(pers, clip);

			StartCoroutine(stopAction(clip.length, hillIndex));
		}
	}

	IEnumerator stopAction(float delay, int hillIndex)
	{
		yield return new WaitForSeconds(delay);
		Debug.Log("stop action");
		busy = false;
		decreaseHill(hillIndex);
	}

	protected override void Update_This ()
	{
		if(!finished && !filled)
		{
			// Each hill grows by growSpeed of the cap per second, jittered by 0.8–1.2 per hill
			// each frame. With growSpeed 0.05 and a cap of 5 that is about 0.25 units a second,
			// and every unit grown is subtracted from totalValue.
			float d = Time.deltaTime * growSpeed * maxHillsHeight;
			for(int i=0; i<hills.Length; i++)
			{
				if(heighs[i] < maxHillsHeight)
				{
					float dh = Random.Range(0.8f, 1.2f) * d;
					heighs[i] = Mathf.Min(maxHillsHeight, heighs[i] + dh);

					hills[i].SetCount(heighs[i]);
					indicators[i].SetCount(heighs[i]);

					totalValue -= dh;
					progress.SetCount(totalValue);

					// A capped hill stops growing and counts once; it can fail again only after it
					// is lowered and fills up again.
					if(heighs[i] >= maxHillsHeight)
					{
						failCount++;
						progressFail.SetCount(maxFailCount - failCount);
						interFace.SetProgressCircle(maxFailCount - failCount);
						playAudio(onOverfillAudio);

						if(failCount >= maxFailCount)
							GameFail();
					}
					if(i == 0)
					{
						Debug.Log(heighs[i]);
					}
				}
			}

			if(totalValue <= 0)
			{
				filled = true;
				SendMessage(onFillMessage);
			}
		}

	}

}
