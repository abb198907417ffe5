/*
 * Physics piece for the flick game that reports to its owner by instance id: collisions queue a
 * bump or border callback that Update_This delivers once per frame, and a thrown piece reports
 * onStop when it slows down or moves too long.
 */
using System;
using UnityEngine;

public class GameChapay_Item : TouchObject
{
	Action<int> onBorder;
	Action<int> onBump;
	Action<int> onStop;

	Rigidbody rigidBody;

	string borderTag;

	float maxMoveTime = 3.0f;
	float throwTime = -1;

	float lastCollisionTime = -1;

	void Start()
	{
	  rigidBody = getRigidBody ();
	}

	public void Init(Action<int> onBump, Action<int> onBorder, Action<int> onStop, float maxMoveTime, string borderTag)
	{
        this.maxMoveTime = maxMoveTime;
        this.onBump = onBump;
        this.onBorder = onBorder;
        this.onStop = onStop;
        this.borderTag = borderTag;
	}

	public void Throw(Vector3 force)
	{
		Debug.Log("throw " + name + " force=" + force);

		// throwTime starts the stop check; VelocityChange adds the vector as velocity regardless
		// of mass.
		throwTime = Time.time;
		rigidBody.WakeUp ();
		rigidBody.AddForce (force, ForceMode.VelocityChange);
	}

	private Rigidbody getRigidBody()
	{
        if (rigidBody == null)
        {
            rigidBody = GetComponent<Rigidbody>();
            if (rigidBody == null)
            {
                // A created body has no gravity, stays in its plane and doesn't rotate.
                rigidBody = gameObject.AddComponent<Rigidbody>();
                rigidBody.useGravity = false;
                rigidBody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
                rigidBody.drag = 1.0f;
            }

            rigidBody.sleepThreshold = 0; // чтобы не уходило в "сон" при малых скоростях слишком рано ...
        }
        return rigidBody;
    }

	Action<int> onUpdateAction;

	void OnCollisionStay(Collision collision)
	{
	   // A lasting contact re-reports only border contact, and only after more than two frames
	   // without a new contact time, which it then refreshes.
	   if ((lastCollisionTime >= 0) && ((Time.time - lastCollisionTime) > (Time.deltaTime * 2.0f)))
	   {
		  lastCollisionTime = Time.time;
		        var t = collision.collider.gameObject;
		        if (t.tag == borderTag)
				{
			 		 onUpdateAction = onBorder;
		        }
		   }
	}


	/// <summary>
	/// Each new contact queues one callback; a later contact in the same frame replaces it.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		lastCollisionTime = Time.time;
		var t = collision.collider.gameObject;
		if (t.tag == borderTag)
		{
		  onUpdateAction = onBorder;
		}
		else
		{
		  onUpdateAction = onBump;
		}
	}

	protected override void Update_This()
	{
	   // Queued collision callbacks go out here, one per frame; a frame that delivers one skips
	   // the stop check.
	   if (onUpdateAction != null)
	   {
		  onUpdateAction(gameObject.GetInstanceID());
		  onUpdateAction = null;
	   }
	   else
	   {
		  var v = rigidBody.velocity.magnitude;
		  var dt = Time.time - throwTime;
		  // Stop is checked only after 0.5 s from a throw; then speed under 5 or exceeding
		  // maxMoveTime reports the stop once and halts the piece.
		  if (throwTime > 0 && dt > 0.5f)
		  {
			 if ((dt > maxMoveTime) || (v < 5.0f))
			 {
				throwTime = -1;

				onStop(gameObject.GetInstanceID());

				rigidBody.velocity = Vector3.zero;
			 }
		  }
	   }
	}
}
