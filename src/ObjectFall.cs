/*
 * Drives a Rigidbody kept in the XY plane. Start locks Z movement and X/Y rotation and remembers
 * the gravity setting. Each update, unless frozen, a touch on this object wakes a sleeping body
 * and drags it by setting its velocity from the finger's movement; otherwise the accelerometer
 * pushes it. The body is deleted when it leaves the screen, or, without killOutside, after
 * lifeTime. A collision plays a sound only when its contact normals differ from the last ones or
 * the body has moved far from the last hit along them.
 */
using UnityEngine;

/** объект. Падает и перетаскивается с использованием Unity физики
 * Использует компонент rigidbody
 */
[RequireComponent(typeof(Rigidbody))]
public class ObjectFall : TouchObject {

	public AudioClip collisionAudio;
	/** сон при запуске*/
	public bool sleepOnStart;
	/** удаление за экраном */
	public bool killOutside;
	/** таскание объекта пальцем*/
	public bool dragOn = true;
	/** скорость таскания*/
	public float accelerationRate = 200;
	/** таскание акселерометром*/
	public bool useAccelerometer=true;
	/** время жизни куска */
	public float lifeTime=-1;
	
	/// <summary>
	/// Set only when a touch wakes a sleeping body. Without sleepOnStart it stays -1, so lifeTime
	/// never applies.
	/// </summary>
	private float startTime= -1;
	private Vector2 lastTouchPos = NULL_VECTOR2;
	private bool useGravity;
	private Vector3 lastCollisionPoint = NULL_VECTOR2;
	private Vector3[] collisionNormals = null;
	
	void Start () 
	{
		if (sleepOnStart) {
			GetComponent<Rigidbody>().Sleep();
		}
		GetComponent<Rigidbody>().constraints = 
			RigidbodyConstraints.FreezePositionZ | 
			RigidbodyConstraints.FreezeRotationX |
			RigidbodyConstraints.FreezeRotationY;
		
		// Saved so gravity returns when the accelerometer reads zero.
		useGravity = GetComponent<Rigidbody>().useGravity;
	}
	
	protected override void Update_This() 
	{

		if (!frozen) {
			updateCollisionPoints();
			
			if (isTouchID(gameObject.GetInstanceID())) 
			{
				if (sleepOnStart && GetComponent<Rigidbody>().IsSleeping()) {
					GetComponent<Rigidbody>().WakeUp();
					startTime = Time.time;
				}
				if (dragOn) {
					DragFinger();
				}
			} else {
				if (useAccelerometer) {
					DragAccelerometer();
				}
				lastTouchPos = NULL_VECTOR2;
			}
			
			if (killOutside) {
				// Screen position measured from the centre. With a width of 800, x = 850 gives
				// 450, which exceeds 400, so the body is deleted.
				Vector2 pos = Camera.main.WorldToScreenPoint(transform.position) - new Vector3(Screen.width/2, Screen.height/2, 0);
				// Removal once the body is past any edge of the screen.
				if (Mathf.Abs(pos.x) > Screen.width/2 || Mathf.Abs(pos.y) > Screen.height/2) {
					Delete();
				}
			} else {

				if (lifeTime>0 && startTime>0) {
					if (Time.time-startTime >= lifeTime) {
						Delete();
					}
				}
			}
		}
		
	}

	private void DragAccelerometer() 
	{
		Vector3 acceleration = Input.acceleration;
		if (acceleration.magnitude == 0) {
			GetComponent<Rigidbody>().useGravity = useGravity;
		} else {
			GetComponent<Rigidbody>().useGravity = false;
		}
		acceleration.z = 0;
		// The factor of 50 means accelerationRate 200 multiplies the tilt by 10000.
		GetComponent<Rigidbody>().AddForce(acceleration*accelerationRate*50, ForceMode.Force);
	}

	private  void DragFinger () 
	{
		Vector2 currPos = getTouchPointScreen();
		
		if (lastTouchPos != NULL_VECTOR2 && currPos != NULL_VECTOR2) {

			// The finger's pixel movement since the last frame is converted to world units and
			// divided by deltaTime to give a velocity.
			Vector2 dim = currPos - lastTouchPos;

			Vector2 vel = (Vector2)screenToWorld3(dim);
			Vector2 velo = (Vector2)(vel/Time.deltaTime);

			// ограничение скорости
			float maxSpeed = screenToWorld3(Vector3.right*200).magnitude*60;
			if (velo.magnitude < maxSpeed) {
				GetComponent<Rigidbody>().velocity = velo;
			}
		}		
		// Reset to NULL_VECTOR2 when the touch ends, so a new drag does not jump from the old
		// point.
		lastTouchPos = currPos;
	}	
	
	private void updateCollisionPoints() 
	{
		if (lastCollisionPoint != (Vector3)NULL_VECTOR2 && collisionNormals != null) {
			foreach(Vector3 spl in collisionNormals) {
				Vector3 vec = (transform.localPosition - lastCollisionPoint);
				// The last hit is forgotten once the body has moved more than 20 along any stored
				// normal, which lets the next hit sound.
				if (Vector3.Project(vec, spl).magnitude > 20) {
					lastCollisionPoint = NULL_VECTOR2;
				}
			}
		}
	}
	
	private bool hasCollisionAudio(Collision collision) 
	{
		if (collisionNormals==null) {
			return true;
		}
		// A different number of contacts counts as a new collision.
		if (collisionNormals.Length != collision.contacts.Length) {
			return true;
		}
		// Each stored normal is decremented for every contact within 5 degrees of it, so a
		// leftover above zero means some normal found no match.
		int mismath = collisionNormals.Length;
		foreach(Vector3 prv in collisionNormals) {
			foreach(ContactPoint cont in collision.contacts) {
				if (Vector3.Angle(prv, cont.normal) < 5) {
					mismath--;
				}
			}
		}
		if (mismath > 0) {
			return true;
		}
		if (lastCollisionPoint == (Vector3)NULL_VECTOR2) {
			return true;
		}
			
		return false;
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		if (collisionAudio!=null && hasCollisionAudio(collision)) 
		{
			playAudioClip(collisionAudio);
		}
		
		// Stored after the audio check so the next collision is compared against this one.
		collisionNormals = new Vector3[collision.contacts.Length];
		for (int i = 0; i < collision.contacts.Length; i++) {
			collisionNormals[i] = collision.contacts[i].normal;
		}
		lastCollisionPoint = transform.localPosition;
	}
	
	void OnCollisionExit(Collision collisionInfo) 
	{
	}
}
