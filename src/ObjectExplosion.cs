/*
 * Base for exploding objects. A tap, a collision or trigger, startMessage or a call to Explode
 * activates it and calls the virtual explode, which is empty here, as are Init and generatePieces.
 * Once toKill is set, Update_This waits for any AudioSource to stop, sends onExplodeMessage and
 * calls onExplodeComplete. That clears the flags and, with killOnExplode, deletes the object.
 * Start keeps the action sound as audioExplode and clears audioAction when tap explosions are off.
 */
using UnityEngine;

public class ObjectExplosion : TouchObject
{
	public enum SpinType {NONE, ROTATE, FOLLOW};
	public SpinType spin = SpinType.ROTATE;   
	public bool explodeOnTap = true;
	public bool explodeOnCollide = true;
	public float pieceSpeed = 500;
	public float pieceLifeTime = 3;
	public float delay = 2.0f;
	public string startMessage;
	public string onExplodeMessage;
	public bool killOnExplode = true;
	public bool collidablePieces = false;
	public string crashSpriteName;

	protected bool isActivated;
	protected bool toKill;
	protected float tapTime = 0.0f;

	protected AudioClip audioExplode;
	// Use this for initialization
	void Start ()
	{
		tapTime = -delay;
		audioExplode = audioAction;
		if (!explodeOnTap) {
			audioAction = null;
		}
		Init ();
	}

	protected virtual void Init() {

	}

	protected override void Update_This() {
		if (toKill) {
			if (GetComponent <AudioSource>() == null || ! GetComponent <AudioSource>().isPlaying) {
				if (onExplodeMessage != null && onExplodeMessage.Length > 0) {
					SendMessage (onExplodeMessage);
				}
				onExplodeComplete();
			}
		}
	}

	protected virtual void onExplodeComplete() {
		isActivated = false;
		toKill = false;
		Debug.Log (name + " onExplodeComplete");
		if (killOnExplode) {
			Delete ();
		}
	}

	protected Transform getParent() {
		return transform.root;
	}

	protected virtual void generatePieces(Vector3 srcPos) {

	}

	void OnCollisionEnter (Collision collision)
	{
		Debug.Log (name + " was collided by " + collision.collider.name);
		// Collision explosions go through activateOnTap and are ignored once toKill is set.
		if (explodeOnCollide && !toKill) {
			activateOnTap();
		}
	}	

	void OnTriggerEnter (Collider collider)
	{
		Debug.Log (name + " was collided by " + collider.name);
		if (explodeOnCollide && !toKill) {
			activateOnTap();
		}
	}	

	protected void createCrashSprite(Vector3 pos) {
		if (crashSpriteName != null && crashSpriteName.Length > 0) {
			GameObject objCrashSprite = ResourceManager.createSprite(GetComponent <Renderer>().material.mainTexture.name , crashSpriteName);
			if (objCrashSprite != null) {
				objCrashSprite.transform.position = pos;
				objCrashSprite.transform.parent = transform.parent;
			}
		}
	}

	protected float getTorqueSpeed() {
		// Gives a random sign with a size of 0.5 to 1: the draw -1..-0.5 stays there when the
		// rounded term is 0 and becomes 1..1.5 when it is 1. E.g. pieceSpeed 500 gives -10..-5 or
		// 10..15.
		return 0.02f * pieceSpeed * (Random.Range (-1.0f, -0.5f) + 2f * Mathf.Round (Random.Range (0f, 1f)));
	}

	protected virtual void explode(Vector3 pos) {
	}

	protected override void onTapAction ()
	{
		if (!toKill && explodeOnTap) {
			isActivated = true;
			explode(transform.position);
		}
	}

	protected void playAudioExt(AudioClip clip) {
		playAudio (clip);
	}

	public void Explode() {
		Debug.Log("Explode: " + name + " " + audioExplode);
		isActivated = true;
		// Falls back to the current action sound when no explode sound was kept at start.
		if (audioExplode != null) {
			playAudioExt (audioExplode);
		} else {
			playAudioExt (audioAction);
		}
		explode (transform.position);
	}

	protected override void CatchMessage (string message)
	{
		Debug.Log (message + " vs " + startMessage+ " toKill="+toKill + " isActivated="+isActivated);
		// isActivated makes the start message trigger only once until completion (or a restore)
		// resets it.
		if (message == startMessage && !toKill && !isActivated) {
			isActivated = true;
			playAudioExt (audioExplode);
			if (onTapMessageOn) {
				SendMessage (onTapMessage);
			}
			explode (transform.position);
		}
	}
}
