/*
 * Runs a cleaning game in which each child of the named container becomes a GameCleaner_Item that
 * fades as it is rubbed and calls onClean when done. onClean advances the progress bar and plays a
 * randomly picked clean sound. When every item is done, it wins after that sound ends.
 */
using UnityEngine;
using System.Collections;

public class GameCleaner : Game {

	public AudioClip[] actionSounds;
	public AudioClip[] onCleanSounds;

	public string itemsContainerName;
	public float finishAlpha;
	public float releaseChildrenHeight;

	ProgressBar progressBar;
	GameObject[] items;
	int count;

	Randomizer rndOnCleanSound;

	protected override void Init() {
		GameObject Container = this.findWithNameDeep(itemsContainerName);

		this.items = new GameObject[Container.transform.childCount];
		for(int i=0; i<items.Length; i++) {
			items[i] = Container.transform.GetChild(i).gameObject;
			GameCleaner_Item itm = items[i].AddComponent<GameCleaner_Item>() as GameCleaner_Item;
			itm.onCompleteAction = onClean;
			itm.finishAlpha = finishAlpha;
			itm.audioActions = actionSounds;
			itm.releaseChildrenHeight = this.releaseChildrenHeight;
		}

		progressBar = this.findWithNameDeep("PROGRESS").GetComponent<ProgressBar>() as ProgressBar;
		progressBar.Init(items.Length, 0);
		rndOnCleanSound = new Randomizer(onCleanSounds.Length);
	}

	void onClean() {
		// The guard keeps count from passing items.Length if an item reports more than once.
		if(count < items.Length) {
			count++;
			progressBar.SetCount(count);

			AudioClip correctClip = onCleanSounds[rndOnCleanSound.GetRandom()];
			this.playAudio(correctClip);

			if(count >= items.Length)
				StartCoroutine (FinishGame (correctClip.length));
		}
	}

	IEnumerator FinishGame(float delay) {
		yield return new WaitForSeconds(delay);
		this.GameWin();
	}
}
