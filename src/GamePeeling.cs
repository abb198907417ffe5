/*
 * Runs a peeling game over a sequence of containers, each holding ITEMS children. Every item gets
 * a GamePeelingItem that fades as it is dragged and deletes itself when nearly clear. Each
 * container slides into the centre. Input stays off until the slide finishes, then Update_This
 * counts the remaining items and moves to the next container or wins. While an item is being
 * peeled, onPeel plays a sound and drives a per-container strip animation from the drag distance.
 */
using UnityEngine;

public class GamePeeling:Game {

	public string[] containersNames;
	public string[] chanksNames;
	public AudioClip[] onPeelSound;
	public AudioClip[] onOkSound;
	public float dragAngleMin;
	public float dragAngleMax;
	public  float maxDragDist = 50;
	
	/// <summary>
	/// Starts at -1 so that the first startContainer has no previous container to slide away.
	/// </summary>
	private int currContainerN = -1; //start with currContainerN+1
	private GameObject[] containers;
	private AnimatedSprite[] chanks;
	private GameObject[] items;

	private ProgressBar progressContainer;
	private ProgressBar progressPeel;

	private Vector2 startPointScreen = TouchObject.NULL_VECTOR2;

	protected override void Init(){
		containers = new GameObject[containersNames.Length];
		for (int i=0; i<containersNames.Length; i++) {
			containers[i] = findWithNameDeep(containersNames[i]);
			Debug.Log (containers[i].name);
		}
		chanks = new AnimatedSprite[chanksNames.Length];
		for (int i=0; i<chanksNames.Length; i++) {
			chanks[i] = findWithNameDeep(chanksNames[i]).GetComponent<AnimatedSprite>();
			chanks[i].gameObject.SetActive(false);
		}

		progressPeel = findWithNameDeep ("SLIDER").GetComponent<ProgressBar>();

		progressContainer = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progressContainer.Init (containers.Length, 1);
	}

	protected override void StartGame(){
		base.StartGame ();
		startContainer(0);
		// Input waits for startContainerComplete, which runs after the first container finishes
		// sliding in.
		started = false;
	}

	private void startContainer(int n){
		Debug.Log ("startContainer: " + n + " vs "+containers.Length);
		// Ignores a request for the container already active.
		if (currContainerN != n && currContainerN < containers.Length) {
			if (currContainerN >= 0){
				chanks [currContainerN].gameObject.SetActive (false);
				// The previous container slides 1500 units to the left over one second and its
				// strip animation is hidden.
				Vector3 dest = containers [currContainerN].transform.position + Vector3.left * 1500;
				iTween.MoveTo (containers [currContainerN], dest, 1);
			}
			currContainerN = n;
			items = ObjBase.GetChilds(containers[currContainerN],"ITEMS");
			foreach (GameObject item in items){
				Debug.Log(containers[currContainerN].name + " -> "+item.name);
				// Each item needs a collider to receive touches, so one is added when missing.
				if(item.GetComponent<Collider>() == null){
					item.AddComponent<BoxCollider>();
				}
				GamePeelingItem gpi = item.GetComponent<GamePeelingItem>();
				if(gpi == null){
					gpi = item.AddComponent<GamePeelingItem>();
				}
				// Re-initialising reapplies the drag limits and callback, even on items that
				// already had the component.
				gpi.Init(dragAngleMin,dragAngleMax, maxDragDist, onPeel);
			}
			progressPeel.Init(items.Length,items.Length);
			progressContainer.SetCount(currContainerN+1);
			started =false;
			Vector3 pos = new Vector3(0, 0, containers[currContainerN].transform.position.z);
			iTween.MoveTo(containers[currContainerN], iTween.Hash ("position", pos, 
			                                                       "time", 1,
			                                                       "oncompletetarget", gameObject,
			                                                       "oncomplete", "startContainerComplete"));
		}
	}

	private void startContainerComplete(){
		started = true;
	}

	private void onPeel(int id, float r){
		// The peel sound only starts when nothing is playing, so repeated peel callbacks do not
		// stack it.
		if (GetComponent<AudioSource>() == null || (GetComponent<AudioSource> ().isPlaying)==false) {
			playAudio (onPeelSound);
		}
		AnimatedSprite chank = chanks [currContainerN];
		chank.gameObject.SetActive (true);
		Vector2 v1 = TouchObject.getTouchPointScreen ();
		if (startPointScreen != TouchObject.NULL_VECTOR2) {
			Vector3 vm = TouchObject.screenToWorld3 ((Vector3)v1) - TouchObject.screenToWorld3 ((Vector3)startPointScreen);
			// The drag length as a fraction of maxDragDist, capped at 1, picks a frame between
			// firstCader and lastCader. For example, frames 1..5 at half distance give frame 3.
			float rv = Mathf.Min(1, vm.magnitude/maxDragDist);
			int rvr = chank.firstCader + Mathf.RoundToInt((chank.lastCader - chank.firstCader)*rv);
			chank.gameObject.GetComponent<SpriteTextureMap2D>().setPictureName(chank.cadersName + rvr.ToString() + ".png");
			// On the last frame the start point moves to the current touch, so further dragging
			// runs the animation again from the start.
			if(rvr >= chank.lastCader){
				startPointScreen = v1;
			}
		} else {
			startPointScreen = v1;
		}
	}
	
	protected override void Update_This(){
		if(started){
			// Releasing the touch hides the strip and forgets the start point, so the next drag
			// measures afresh.
			if (TouchObject.isGlobalTouch () == false && currContainerN>=0) {
				chanks [currContainerN].gameObject.SetActive (false);
				startPointScreen = TouchObject.NULL_VECTOR2;
			}
			if(IsContainerComplete()){
				if(currContainerN < containers.Length - 1){
					playAudio(onOkSound);
					startContainer(currContainerN + 1);
				}else{
				    started = false;
					chanks [currContainerN].gameObject.SetActive(false);
					GameWin();
				}			
			}
		}
	}

	/// <summary>
	/// Deleted items compare equal to null, so n is the number of items left. The slider shows that
	/// count and the container is complete at zero.
	/// </summary>
	private bool IsContainerComplete(){
		if (items == null) {return false;}
		int n = 0;
		if (items != null) {
			foreach(GameObject item in items){
				if(item!=null){
					n++;
				}
			}
		}
		progressPeel.SetCount(n);
		if(n>0){return false;}
		return true;
	}
}
