/*
 * Scatters copies of a Resources prefab as children inside a rectangle of the given size, and
 * keeps each one drifting at constant speed toward a random target near its own start point. Start
 * fills three parallel lists indexed by particle number: the objects, their start positions and
 * their current targets. generateTarget reads the start list, so a start position must be stored
 * before its target is drawn. Each frame Update_This moves every particle toward its target and
 * draws a new target when close. With a positive onTapForce, a tap replaces all targets with
 * points pushed out from the centre.
 */
using UnityEngine;
using System.Collections;

public class ObjectCloud : TouchObject
{
	public Vector2 size = Vector2.one;
	public float particleMinScale = 1.0f;
	public float particleMaxScale = 1.0f;
	public float particleMinRotation = 0f;
	public float particleMaxRotation = 0f;
	public float particleOscillationTime = 1.0f;
	public float particleOscillationWidth = 0.1f;
	public int particlesNumber = 10;
	public bool circleCollider = false;
	public string particleName;
	ArrayList particles;
	ArrayList particlesTargets;
	ArrayList particlesBase;
	public float onTapForce = 0.0f;

	void Start ()
	{
		particles = new ArrayList ();
		particlesTargets = new ArrayList ();
		particlesBase = new ArrayList ();
		
		for (int i = 0; i < particlesNumber; i++)
		{
			GameObject cloudDust = Instantiate (Resources.Load(particleName)) as GameObject;
			float scl = Random.Range(particleMinScale, particleMaxScale);
			cloudDust.transform.localScale = Vector3.one * scl;
			cloudDust.transform.parent = transform;
			cloudDust.transform.localPosition = generatePosition ();
			// Transform.Rotate takes degrees, so the configured degrees are passed as they are.
			cloudDust.transform.Rotate (new Vector3(0,0,1), Random.Range(particleMinRotation, particleMaxRotation));
			particles.Add (cloudDust);
			particlesBase.Add (cloudDust.transform.localPosition);
			particlesTargets.Add (generateTarget (i));
		}
	}

	Vector3 generatePosition ()
	{
		Vector3 pos = Vector3.zero;
		// Start points stay half the oscillation width inside each edge, so drift stays within the
		// size; e.g. size.x 200 and width 20 give x in -90..90.
		float dx = (size.x / 2.0f) - (particleOscillationWidth / 2.0f);
		float dy = (size.y / 2.0f) - (particleOscillationWidth / 2.0f);
		pos.x = Random.Range (-dx, dx);
		pos.y = Random.Range (-dy, dy);
		return pos;
	}

	Vector3 generateTarget (int n)
	{
		Vector3 pos = Vector3.zero;
		float dxy = (particleOscillationWidth / 2.0f);
		Vector3 baseCloud = ((Vector3)particlesBase [n]);
		pos.x = Random.Range (baseCloud.x - dxy, baseCloud.x + dxy);
		pos.y = Random.Range (baseCloud.y - dxy, baseCloud.y + dxy);
		return pos;
	}

	protected override void Update_This ()
	{
		float speed = (particleOscillationWidth / particleOscillationTime);
		for (int n = 0; n < particlesNumber; n++) {
			GameObject particle = (GameObject)particles [n];
			if (particle.GetComponent <Animation> () != null && !particle.GetComponent <Animation> ().isPlaying) {
				particle.GetComponent <Animation> ().Play ();
			}

			Vector3 v = ((Vector3)particlesTargets [n]) - particle.transform.localPosition;
			// A target within 5 units counts as reached and is replaced by a fresh random point
			// around the particle's start position.
			if (v.magnitude <= 5.0f) {
				particlesTargets [n] = generateTarget (n);
				v = ((Vector3)particlesTargets [n]) - particle.transform.localPosition;	
			}
			v = v.normalized * speed * Time.deltaTime;
			particle.transform.localPosition += v;
		}
	}

	bool inRange (Vector3 v)
	{
		bool b = false;
		if (Mathf.Abs (v.x) <= size.x / 2.0f && Mathf.Abs (v.y) <= size.y / 2.0f) {
			b = true;
		}
		return b;
	}

	Vector3 getForcedTarget (int n, float force)
	{
		// Points in the direction from the cloud centre to the start position, at a distance equal
		// to force; a particle that started at the centre gets a zero vector.
		return ((Vector3)particlesBase [n]).normalized * force;
	}

	protected override void onTapAction ()
	{
		if (onTapForce > 0.0f) {
			for (int n = 0; n < particlesNumber; n++) {
				particlesTargets [n] = getForcedTarget (n, onTapForce);
			}
		}
	}
}
