/*
 * Acts as a tappable quest item that forwards taps to onTap only while it is enabled and not done,
 * where ready means every required item is done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameQuest_Item : TouchObject {
	public string message_notready_key;
	public string message_ready_key;

	public GameObject point;
	public float action_duration = 1;
	public GameQuest_Person person;
	public string person_trigger;
	public GameObject person_item;

	public Animator action;
	public List<GameQuest_Item> itemsRequired;
	public bool notReadyDisabled;
	public bool disableColliderOnDone = true;

	public AudioClip actionSound;
	public AudioClip notReadySound;

	public Action<GameQuest_Item> onTap;

	private bool isDone;
	
	bool IsEnabled
	{
		// Items with notReadyDisabled ignore taps until ready; others can be tapped anyway, so the
		// game can show the not-ready message.
		get{ return !notReadyDisabled || IsReady; }
	}
	
	public bool IsReady
	{
		get{
			// A null or empty requirement list means the item is always ready.
			if (itemsRequired == null || itemsRequired.Count < 1) {
				return true;
			}
			foreach (GameQuest_Item item in itemsRequired) {
				if (!item.IsDone) {
					return false;
				}
			}
			return true;
		}
	}

	public bool IsDone
	{
		set{ 
			isDone = value;
			// By default, marking an item done disables its collider so it no longer receives
			// taps.
			if (isDone && disableColliderOnDone) {
				GetComponent<Collider> ().enabled = false;
			}
			Debug.Log (name + " isDone=" + isDone.ToString ());
		}
		get{ 
			return isDone;
		}
	}
	
	protected override void onTapAction ()
	{
		Debug.Log (name + " tapped, isEnabled=" + IsEnabled.ToString () + " isDone=" + IsDone.ToString ());
		if (onTap != null && IsEnabled && !IsDone) {
			onTap (this);
		}
	}
}
