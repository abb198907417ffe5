/*
 * Runs a quest where tapping an item sends its person along the route to that item's point, and on
 * arrival the nearest item point decides the outcome. A ready item is marked done and plays the
 * person's animation and sound. After the item's delay, its action fires, its object is revealed
 * and progress updates. An item that is not ready shows a localized message above the person. The
 * game is won once every item is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameQuest : Game {
	public ProgressBar progress;
	public Route route;
	public List<GameQuest_Item> items;
	public PanelMessage panelMessage;
	public Vector3 panelMessageDV = new Vector3 (0, 100, 0);

	protected override void Init()
	{
		Debug.Log ("Init");

		route.Init ();

		progress.Init (items.Count, 0);

		List<GameQuest_Person> persons = new List<GameQuest_Person> ();
		foreach (GameQuest_Item item in items) {
			item.onTap = OnItemTap;
			if (item.person != null && !persons.Contains(item.person)) {
				persons.Add (item.person);
			}
		}

		Debug.Log (persons.Count);
		foreach (GameQuest_Person person in persons) {
			// Each distinct person is moved onto the route node returned for its current position
			// and takes that node's x scale.
			Node node = route.GetNode (person.transform.position);
			person.transform.position = node.point;
			person.SetScale (node.scale.x);
			Debug.Log (node.name + " point=" + node.point.ToString () + " scale=" + node.scale.ToString ());
		}
	}

	/// <summary>
	/// Recounted on every read; IEPlayAction reads it for both the progress bar and the win check.
	/// </summary>
	private int Count {
		get {
			int count = 0;
			foreach (GameQuest_Item item in items) {
				if (item.IsDone) {
					count++;
				}
			}
			return count;
		}
	}

	private void OnItemTap(GameQuest_Item item) {
		// Taps are ignored while the item's person is still walking.
		if (!item.person.IsWalking ()) {
			Debug.Log ("goto "+item.name+" person=" + item.person.name);

			Vector3 v = item.person.transform.position;
			Vector3 vv = item.point.transform.position;

			item.person.Go (route.GetPath (v, vv), OnGoComplete);
			playAudio (item.person.walkSound);
		}
	}

	private void OnGoComplete(GameQuest_Person person) {
		float dmin = Single.MaxValue;
		GameQuest_Item ditem = null;
		// The outcome goes to whichever item's point is nearest in x and y to where the person
		// stopped, searched across all items and not only the tapped one.
		foreach (GameQuest_Item item in items) {
			float d = ((Vector2)person.transform.position - (Vector2)item.point.transform.position).magnitude;
			if (d < dmin) {
				ditem = item;
				dmin = d;
			}
		}

		if (ditem != null) {
			if (ditem.IsReady) {
				ditem.IsDone = true;
				person.SetTrigger (ditem.person_trigger);
				playAudio (ditem.actionSound);
				StartCoroutine (IEPlayAction (ditem.action_duration, ditem.action, ditem.person_item));
			} else {
				string s = RecordLocalization.getStringLoc (ditem.message_notready_key).getString ();
				panelMessage.transform.position = person.transform.position + panelMessageDV;
				panelMessage.Show(s);
				playAudio (ditem.notReadySound);
				person.SetTrigger ("notready");
			}
		}
	}

	private IEnumerator IEPlayAction(float delay, Animator action, GameObject unhideObj) {
		yield return new WaitForSeconds (delay);
		if (action != null) {
			action.SetTrigger ("action");
		}
		if (unhideObj != null) {
			unhideObj.SetActive (true);
		}
		progress.SetCount (Count);
		// The finished flag stops a second GameWin if another action completes afterwards.
		if (Count >= items.Count && !finished) {
			GameWin ();
			finished = true;
		}
	}
}
