/*
 * Gives a game piece a physics body and turns its collisions and motion into callbacks keyed by
 * GameObject instance id. A border hit is stored in onUpdateAction and delivered on the next
 * Update_This, while other hits call onBump at once. After Throw, Update_This reports onStop once,
 * when the piece becomes too slow or has moved for too long.
 */
using System;
using UnityEngine;

public class GameHockey_Item : TouchObject
{
    private float minSpeed;

    private Action<int> onBorder;
    private Action<int, int> onBump;
    private Action<int> onStop;
    /// <summary>
    /// Pending border callback, run once on the next update and then cleared.
    /// </summary>
    private Action<int> onUpdateAction;

    private Rigidbody rigidBody;

    private string borderTag;

    private float maxMoveTime = 3;

    /// <summary>
    /// -1 means no throw is awaiting its stop check.
    /// </summary>
    private float throwTime=-1;
    private float lastCollisionTime = -1;

    #region System
    protected void Start()
    {
        rigidBody = getRigidBody();
    }

    /// <summary>
    /// Must be called before any collision or throw, since the callbacks and border tag come only
    /// from here.
    /// </summary>
    public void Init(Action<int, int> onBump, Action<int> onBorder, Action<int> onStop, float maxMoveTime, float minSpeed,string borderTag)
    {
        this.maxMoveTime = maxMoveTime;

        this.minSpeed = minSpeed;

        this.onBump = onBump;

        this.onBorder = onBorder;
        this.onStop = onStop;

        this.borderTag = borderTag;
    }
    #endregion

    public void Throw(Vector3 force)
    {
        Debug.Log("throw "+this.name+" force="+force);
        throwTime = Time.time;
        rigidBody.WakeUp();
        rigidBody.AddForce(force, ForceMode.VelocityChange);
    }

    #region EVENTS
    /// <summary>
    /// Adds a body when none exists, with no gravity, rotation and z locked, and drag 1; a
    /// sleepThreshold of 0 on either path keeps slow pieces awake so their velocity stays current.
    /// </summary>
    Rigidbody getRigidBody()
    {
        if (rigidBody == null)
        {
            rigidBody = this.GetComponent<Rigidbody>();
            if (rigidBody == null)
            {
                rigidBody = this.gameObject.AddComponent<Rigidbody>();
                rigidBody.useGravity = false;
                rigidBody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
                rigidBody.drag = 1;
            }
            rigidBody.sleepThreshold = 0;
        }
        return rigidBody;
    }

    void OnCollisionStay(Collision collision)
    {

        // During a lasting contact, the border is re-queued at most once every two frames after
        // the previous event, so sliding along a border keeps reporting it.
        if (lastCollisionTime >= 0 && Time.time - lastCollisionTime > 2 * Time.deltaTime)
        {
            lastCollisionTime = Time.time;

            GameObject target = collision.collider.gameObject;
            if (target.tag == borderTag)
            {
                onUpdateAction = onBorder;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        lastCollisionTime = Time.time;

        GameObject target = collision.collider.gameObject;

        if (target.tag == borderTag)
        {
            onUpdateAction = onBorder;
        }
        else
        {
            // Any other hit cancels a pending border callback.
            onUpdateAction = null;
            if (onBump != null)
            {
                int id = this.gameObject.GetInstanceID();
                int targetId = target.GetInstanceID();
                onBump(id, targetId);
            }
        }
    }
    #endregion

    #region Update_This

    protected override void Update_This()
    {
        if (onUpdateAction != null)
        {
            onUpdateAction(this.gameObject.GetInstanceID());
            onUpdateAction = null;
        }
        else
        {
            float speed = rigidBody.velocity.magnitude;
            float dTime = Time.time - throwTime;
            // The check begins 0.5 s after the throw. With maxMoveTime 3 and minSpeed 3, the piece
            // stops once it falls below speed 3 or at 3 s regardless of speed.
            if (throwTime > 0 && dTime > 0.5f)
            {
                if (dTime > maxMoveTime || speed < minSpeed)
                {
                    // throwTime is reset first, so each throw reports one stop; velocity is zeroed
                    // after the callback.
                    throwTime = -1;

                    onStop(this.gameObject.GetInstanceID());

                    rigidBody.velocity = Vector3.zero;
                }
            }
        }
    }
    #endregion
}
