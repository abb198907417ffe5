/*
 * Base for on/off buttons; the state accessors and tap hook default to no-ops.
 */
using UnityEngine;

public class ObjectButtonClass : TouchObject {
	public bool onAwakeOn = false;

	public virtual void SetState(bool on) {}
	public virtual bool GetState() {return false;}

	protected virtual void onTap() {}
}
