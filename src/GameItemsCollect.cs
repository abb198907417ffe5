/*
 * Runs a tap-to-collect mini-game over the children of a container. Each child becomes an
 * independently timed GameItemsCollect_Item that lights up, can be tapped, and falls away if left
 * too long. Items report back by instance ID through collectItem, fallItem and lostItem, which
 * find them in the items list and remove the finished ones. Collected and lost items each use up a
 * slot on the main progress bar, and losses also drain the fail bar. The game ends when the fail
 * limit is reached or the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameItemsCollect: Game
{
	public string itemsContainerName = "ITEMS";

	public AudioClip[] onTakeSound;
	public AudioClip onFallSound;
	public AudioClip onLostSound;

	public Color colorOff = Color.yellow;
	public Color colorOn = Color.red;
	public float sleepTimeMin = 1;
	public float sleepTimeMax = 15;
	public float fallTime = 1;
	public float lifeTime = 5;
	public int maxFailCount = 5;

	List<GameObject> items;

	int count = 0;
	int failCount = 0;
	ProgressBar progress;
	ProgressBar progressFail;
	Randomizer rnd;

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

	protected override void Init ()
	{
		rnd = new Randomizer(onTakeSound.Length);

		items = GetChildsList(gameObject, itemsContainerName);

		for(int i=0; i<items.Count; i++)
		{
			GameObject go = items[i];

			// An item without a collider gets a box collider at least 50 units wide on x and y so
			// it can be tapped.
			if(go.GetComponent<Collider>() == null)
			{
				BoxCollider box = go.AddComponent<BoxCollider>();
				float sx = Mathf.Max(50, box.size.x);
				float sy = Mathf.Max(50, box.size.y);
				box.size = new Vector3(sx, sy, box.size.z);
			}

			TouchObject touch = go.GetComponent<TouchObject>();
			if(touch == null)
				touch = go.AddComponent<TouchObject>();
			
			touch.onTapActionExternId = onItemsTap;

			GameItemsCollect_Item item = go.AddComponent<GameItemsCollect_Item>();
			item.colorOff = colorOff;
			item.colorOn = colorOn;
			item.onCollectAction = collectItem;
			item.onFallAction = fallItem;
			item.onLostAction = lostItem;

			// The first item wakes right at sleepTimeMin; the others get random wake times within
			// the range.
			if(i == 0)
				item.sleepTime = sleepTimeMin;
			else
				item.sleepTime = Random.Range(sleepTimeMin, sleepTimeMax);
			item.lifeTime = lifeTime;
			item.fallTime = fallTime;
		}

		progress = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		// The bar size is fixed here as the starting item count, because items are removed from
		// the list later.
		progress.Init(items.Count, 0);

		progressFail = findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
		progressFail.Init(maxFailCount, maxFailCount);

		interFace.InitStars(maxFailCount, 2, 1);
		interFace.SetProgressCircle(maxFailCount, maxFailCount);
	}

	protected override void StartGame()
	{
		base.StartGame();

		foreach(GameObject go in items)
		{
			GameItemsCollect_Item item = go.GetComponent<GameItemsCollect_Item>();
			item.Go();
		}
	}

	/// <summary>
	/// Linear search by Unity instance ID; returns -1 once the item is no longer in the list.
	/// </summary>
	int getItemIndex(int id)
	{
		for(int i=0; i<items.Count; i++)
		{
			if(items[i].GetInstanceID() == id)
				return i;
		}
		return -1;
	}

	void fallItem(int id)
	{
		playAudio(onFallSound);
	}

	void onItemsTap(int id)
	{
		int index = getItemIndex(id);
		if(index >= 0)
		{
			GameItemsCollect_Item item = items[index].GetComponent<GameItemsCollect_Item>();
			if(item != null)
			{
				if(item.Ready())
				{
					item.Take();
					playAudio(onTakeSound[rnd.GetRandom()]);
				}
			}
		}
	}

	void collectItem(int id)
	{
		int index = getItemIndex(id);
		if(index >= 0)
		{
			Delete(items[index]);
			items.RemoveAt(index);
			count++;

			progress.SetCount(count);

			checkState();
		}
	}

	void lostItem(int id)
	{
		int index = getItemIndex(id);
		if(index >= 0 && !finished)
		{
			Delete(items[index]);
			items.RemoveAt(index);

			Debug.Log(items.Count);

			// The lost item's slot on the main bar is crossed out at the current count before
			// count moves on, so a lost item fills a slot just as a collected one does.
			progress.SetCross(count);

			count++;
			failCount++;

			progressFail.SetCount(maxFailCount - failCount);

			checkState();

			playAudio(onLostSound);
		}
	}

	void checkState()
	{
		Debug.Log(items.Count);

		if(failCount >= maxFailCount)
		{
			GameFail();
			finished = true;
		}
		else
			if(items.Count <= 0 && !finished)
		{
			GameWin(currStars(), "missed", failCount);
		}
	
	}

	void PauseItems(bool pause)
	{
		foreach(GameObject go in items)
		{
			if(go != null)
			{
				GameItemsCollect_Item item = go.GetComponent<GameItemsCollect_Item>();
				if(item != null)
				{
					if(pause)
						item.Pause();
					else
						item.Unpause();
				}
			}
		}
	}

	protected override void onPauseStart()
	{
		PauseItems(true);
	}

	protected override void onPauseEnd()
	{
		PauseItems(false);
	}
}
