/*
 * Controls one plant slot in the dive game. A plant is hidden at zero scale until Activate grows
 * it to its original scale. Update starts timing its lifetime once growth completes; when the
 * lifetime ends the plant fades out, reports through the callback and resets. DeActivate resets it
 * at once without calling the callback.
 */
using UnityEngine;

public class GameCraftDive_Item : ObjBase {

	// Use this for initialization
	void Start () {
		baseScale = transform.localScale;
		transform.localScale = Vector3.zero;
	}

	public bool IsActive()
	{
		return isActive;
	}

	public void DeActivate()
	{
		isActive = false;
		// The callback is cleared before resetting, so a grabbed plant never reports a loss.
		onDieAction = null;
		Reset();
		Debug.Log(name + " deactivated");
	}

	private void Reset()
	{
		SetAlpha(1f);
		transform.localScale = Vector3.zero;
		startLifeTime = -1;
		iTween.Stop(gameObject);
	}

	public void Activate(float growTime, float lifeTime, System.Action onDieAction)
	{
		// Stopping tweens and resetting here means re-activating a live plant restarts it, and the
		// old callback is replaced without being called.
		iTween.Stop(gameObject);
		isActive = true;
		this.growTime = growTime;
		this.lifeTime = lifeTime;
		this.onDieAction = onDieAction;
		Reset();
		iTween.ScaleTo(gameObject, iTween.Hash("scale", baseScale, "time", growTime, "easetype", "linear", "oncomplete", "onGrowComplete"));
	}

	private void onGrowComplete()
	{
		if (isActive)
		{
			startLifeTime = Time.time;
		}
	}

	// Update is called once per frame
	void Update () {
		if (isActive)
		{
			// A startLifeTime of -1 means the plant has not finished growing. It is set back to -1
			// here so the fade starts only once.
			if (startLifeTime >= 0 && Time.time - startLifeTime >= lifeTime)
			{
				startLifeTime = -1;
				onLifeComplete();
			}
		}
	}

	private void onLifeComplete()
	{
		if (isActive)
		{
			// The fade reuses growTime as its duration.
			iTween.FadeTo(gameObject, iTween.Hash("alpha", 0, "time", growTime, "easetype", "linear", "oncomplete", "onDie"));
		}
	}

	private void onDie()
	{
		if (onDieAction != null)
			onDieAction();
		DeActivate();
	}
	private bool isActive;
	private System.Action onDieAction;
	private Vector3 baseScale = Vector3.zero;
	private float growTime = 1f;
	private float lifeTime = 1f;
	private float startLifeTime = -1f;
}
