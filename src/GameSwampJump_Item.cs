/*
 * Marks a landing item as used: the first Activate stores the callback, plays any AudioSource and
 * AnimatedSprite, and, after the sprite's run time, deletes the object and invokes the callback.
 * Without an AnimatedSprite, nothing is deleted or called back here; subclasses call
 * onCompleteAction themselves.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameSwampJump_Item : ObjBase {

	protected Action onCompleteAction = null;
	private bool activated = false;

	public bool	IsActivated()
	{
		return activated;
	}

	public void Activate(Action onCompleteAction)
	{
		if (!activated) {
			activated = true;
			this.onCompleteAction = onCompleteAction;
			AudioSource aud = GetComponent<AudioSource>();
			if (aud != null) {
				aud.Play();
			}
			AnimatedSprite animator = GetComponent<AnimatedSprite>();
			if (animator != null) {
				animator.Play();
				float delay = (animator.lastCader - animator.firstCader) * animator.caderDelay + animator.lastCaderDelay;
				StartCoroutine(onComplete(delay));
			}
		}
	}

	IEnumerator onComplete(float delay)
	{
		yield return new WaitForSeconds (delay);
		Delete (this.gameObject);
		if (onCompleteAction != null) {
			onCompleteAction();
		}
	}
}
