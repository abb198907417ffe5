/*
 * Runs a drag-and-drop game in which items must be dropped on their matching targets in the order
 * of a queue of ObjectInfo types. Init gathers items and targets, wires the ObjectDrag callbacks
 * and can reorder the queue, and StartGame shows the first request and enables dragging. onTap
 * locks the other items during a drag, and onRelease judges the drop, fills the target and
 * advances the queue. Update_This shows the next request's text and sound only when no clip is
 * playing.
 */
using UnityEngine;
using System;

public class GameCollectionQueue : Game {

	public string itemsContainerName = "ITEMS";
	public string targetsContainerName = "TARGETS";
	public string textInformerName = "INFORMER";

	public bool random = true;
	public float targetRadius = 100f;

	public string onOkMessage;
	public string onWrongMessage;

	public AudioClip[] onOkAudios;
	public AudioClip[] onWrongAudios;

	GameObject[] items;
	GameObject[] targets;
	ObjectInfo[] queue;
	ObjectText txtInformer;
	ProgressBar progressBar;

	int count;

	string queueStr;
	AudioClip queueAudio;


	protected override void Init() {

		GameObject textInformer = this.findWithNameDeep(textInformerName);
		if(textInformer != null) {
			this.txtInformer = textInformer.GetComponent<ObjectText>();
		}

		// Colliders start disabled, so nothing can be dragged before StartGame or the start
		// message.
		this.items = getChilds(itemsContainerName, false);
		this.queue = new ObjectInfo[this.items.Length];
		for(int i=0; i<items.Length; i++) {

			if(items[i].GetComponent<Collider>() == null) items[i].AddComponent<BoxCollider>();
			items[i].GetComponent<Collider>().enabled = false;

			ObjectDrag drag = items[i].GetComponent<ObjectDrag>();
			if(drag == (ObjectDrag)null) {
				drag = items[i].AddComponent<ObjectDrag>();
			}
			drag.onTapActionExtern = onTap;
			drag.onReleaseAction = onRelease;

			// queue holds one ObjectInfo per item, in container order until mixQueue runs.
			this.queue[i] = items[i].gameObject.GetComponent<ObjectInfo>();
		}
		// Targets are sorted bottom to top by y and hidden until filled.
		this.targets = this.getChilds(targetsContainerName, true);
		foreach(GameObject target in this.targets) {
			target.SetActive(false);
		}

		progressBar = this.findWithNameDeep("PROGRESS").GetComponent<ProgressBar>() as ProgressBar;
		progressBar.Init(items.Length, 0);

		if(random) queue = this.mixQueue(queue);
	}

	protected override void StartGame() {
		base.StartGame();
		outQueue(count);
		for(int i=0; i<this.items.Length; i++) {
			this.items[i].GetComponent<Collider>().enabled = true;
		}
	}

	protected override void onPauseStart() {
		Debug.Log(name + " paused");
		this.freeze();
	}

	protected override void onPauseEnd() {
		Debug.Log(name + " unpaused");
		this.unfreeze();
	}

	/// <summary>
	/// Checks whether a type occurs in list[nFrom..nTo]; the range is clamped to the array, and an
	/// empty range gives false.
	/// </summary>
	bool hasIn(ObjectInfo[] list, ObjectInfo item, int nFrom, int nTo) {
		nFrom = Mathf.Max(0, nFrom);
		nTo = Mathf.Min(nTo, list.Length - 1);
		if(nFrom >= list.Length || nTo < nFrom) return false;
		for(int i=nFrom; i <= nTo; i++) {
			if(list[i].type == item.type) {
				return true;
			}
		}
		return false;

	}

	/// <summary>
	/// Moves a type not seen earlier into each slot whose type already occurred, so distinct types
	/// come first where possible; e.g. A, A, B becomes A, B, A. If no later slot holds a new type,
	/// a random later slot is swapped in.
	/// </summary>
	ObjectInfo[] mixQueue(ObjectInfo[] list) {

		for(int i=0; i<list.Length - 1; i++) {
			if(i > 0 && hasIn(list, list[i], 0, i-1)) {
				int n = -1;
				for(int j = i+1; j<list.Length && n < 0; j++) {
					if(!hasIn(list, list[j], 0, j-1)) {
						n = j;
					}
				}
				if(n < 0) n = UnityEngine.Random.Range(i+1, list.Length);
				ObjectInfo info = list[i];
				list[i] = list[n];
				list[n] = info;
			}
		}

		return list;
	}

	protected override void Update_This() {

		if(!finished) {
			if(this.queueStr != null) {
				// The request waits until any clip on this object has finished, such as the
				// success sound, before it is shown and voiced.
				if(this.gameObject.GetComponent<AudioSource>() == null || !this.gameObject.GetComponent<AudioSource>().isPlaying){
					txtInformer.setTextAll(this.queueStr);
					txtInformer.redraw();

					this.playAudio(this.queueAudio);


					this.queueStr = null;
					this.queueAudio = null;
				}
			}
		}
	}

	/// <summary>
	/// Shows a placeholder and queues entry n for Update_This, or clears the text once the queue is
	/// used up. Without an informer nothing is queued, so Update_This never touches the null
	/// informer.
	/// </summary>
	void outQueue(int n) {
		if (this.txtInformer != null) {
			if (n < queue.Length && queue [n] != null) {
				this.queueStr = queue[n].getText();
				this.queueAudio = queue[n].getAudio();
				txtInformer.setTextAll("...");
			} else {
				txtInformer.setTextAll(string.Empty);
			}
			txtInformer.redraw();
		}
	}

	/// <summary>
	/// Returns null when the parent is missing; with sortByY, the children are exchange-sorted by
	/// ascending y.
	/// </summary>
	GameObject[] getChilds(string parentName, bool sortByY = false) {
		GameObject obj = this.findWithNameDeep(parentName);
		if(obj == null) return null;
		GameObject[] result = new GameObject[obj.transform.childCount];
		for(int i=0; i<result.Length; i++) {
			result[i] = obj.transform.GetChild(i).gameObject;
		}
		if(sortByY) {
			for(int i=0; i<result.Length-1; i++) {
				
				for(int j=i+1; j<result.Length; j++) {
					
					if(result[i].transform.position.y > result[j].transform.position.y) {
						GameObject tmp = result[i];
						result[i] = result[j];
						result[j] = tmp;
					}
				}
			}
		}
		return result;
	}

	void onStart() {
		foreach(GameObject item in this.items) {
			item.GetComponent<Collider>().enabled = true;
		}
	}

	/// <summary>
	/// While one item is held, all the others lose their colliders and the held one is moved to z
	/// 0; onRelease enables them all again.
	/// </summary>
	void onTap() {
		foreach(GameObject item in this.items) {
			if(item != null && !TouchObject.isTouchID(item.GetInstanceID())) {
				item.GetComponent<Collider>().enabled = false;
			} else if(item != null) item.transform.position += -Vector3.forward*item.transform.position.z; 
		}
	}

	/// <summary>
	/// Returns the first unfilled target within targetRadius in the x-y plane.
	/// </summary>
	GameObject getTarget(Vector2 pos) {
		
		foreach(GameObject target in this.targets) {
			if(target != null) {
				if(((Vector2)target.transform.position - pos).magnitude <= this.targetRadius) return target;
			}
		}
		return null;
	}

	/// <summary>
	/// Filled targets are nulled, so a name whose slot is filled gives -1 unless another target has
	/// that name.
	/// </summary>
	int getTargetIndex(string objName) {
		for(int i=0; i<targets.Length; i++) {
			GameObject target = targets[i];
			if(target != null && target.name == objName) return i;
		}
		return -1;
	}

	GameObject getItem(int id) {
		foreach(GameObject item in this.items) {
			if(item != null && item.GetInstanceID() == id) return item;
		}
		return null;
	}

	/// <summary>
	/// queue[count] stays in range here because finished is set once count reaches queue.Length.
	/// </summary>
	void onRelease(int id) {


		if(!finished) {
			
			GameObject result = null;
			foreach(GameObject item in this.items) {
				item.GetComponent<Collider>().enabled = true;
				if(item.GetInstanceID() == id) result = item;
			}
			if(result != null) {
				GameObject targ = this.getTarget(result.transform.position);
				ObjectInfo info = result.gameObject.GetComponent<ObjectInfo>();
				int targetIndex = this.getTargetIndex(result.name);
				// A drop counts only near the unfilled target named like the item, and with the
				// type expected next in the queue; the filled slot is
				// nulled so it cannot be reused.
				if(targ != null && targetIndex >= 0 && ((Vector2)targets[targetIndex].transform.position - (Vector2)result.transform.position).magnitude <= this.targetRadius && info.type == queue[count].type) {
					result.SetActive(false);
					targets[targetIndex].SetActive(true);
					targets[targetIndex] = null;
					count++;
					progressBar.SetCount(count);
					outQueue(count);
					checkFinish();
					// The ok sound and message are skipped on the last drop, when checkFinish has
					// already won the game.
					if(!finished) {
						
						if(this.onOkAudios != null && this.onOkAudios.Length > 0) playAudio(this.onOkAudios[UnityEngine.Random.Range(0, onOkAudios.Length)]);
						SendMessage(this.onOkMessage);
					}
				} else {
					if(this.onWrongAudios != null && this.onWrongAudios.Length > 0) playAudio(this.onWrongAudios[UnityEngine.Random.Range(0, onWrongAudios.Length)]);
					SendMessage(this.onWrongMessage);
				}

			}

		}
	}

	/// <summary>
	/// Runs once, because finished blocks later calls; it releases started before the win is
	/// reported.
	/// </summary>
	void checkFinish() {
		if(!finished && count >= queue.Length) {
			finished = true;
			SendMessage(onFinishMessage);
			started = false;
			GameWin();
		}
	}

	protected override void CatchMessage_This(string message) {
		if(message == this.messageToStart) this.onStart();
	}
}
