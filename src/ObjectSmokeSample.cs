/*
 * Animates one smoke puff from the moment it exists. Awake records the start position and time and
 * picks a small random tilt for the drift angle. Each frame, Update places the puff by constant
 * acceleration from the wind, and optionally from gravity. It also grows and spins the puff, fades
 * its alpha, and deletes it once lifeTime has passed. A spawner can call setTime to start a puff
 * part way through its life.
 */
using UnityEngine;

public class ObjectSmokeSample : ObjBase {

	public string	sampleName;
	public float	windDirection;
	public float	windForce;
	public float	sampleScaleFrom;
    public bool     useGravitation;
    public float    rotationDir;
	public float	sampleScale = 1;
	public float	sampleAlfaFrom = 1;
	public float	lifeTime = 10;
    public float    rotationTime = -1;
    public float    scaleSpeed = -1;

    private float startTime;
    /// <summary>
    /// Random jitter of up to ±10% applied to windDirection in move(), so puffs from the same
    /// settings drift at slightly different angles.
    /// </summary>
    private float dA;
    private float mass = 0.01f;
    private float fadeRate = 0.3f;
    private float rotSpeed = 60;

    private Vector3 startPos = Vector3.zero;


    void Awake() {
        startPos = transform.localPosition;
        startTime = Time.time;
        dA = Random.Range(-0.1f, 0.1f);
    }

	void Start () {
		setAlfa(sampleAlfaFrom);

        if (rotationTime > 0) {
            // rotationDir is the number of turns spread over rotationTime seconds, for example 1
            // turn over 4 s gives 90 degrees per second; a non-positive rotationTime keeps the
            // default 60.
            rotSpeed = rotationDir * 360 / rotationTime;
        }
        else {
            rotSpeed = 60;
        }
	}

	void Update () {

        move();
        fade();

        if (Time.time - startTime > lifeTime) {
            Delete(this.gameObject);
        }
	}

    public void setTime(float time) {
        // Moving startTime back makes every time-based formula act as if the puff had already
        // lived for that many seconds. The immediate move() places it there at once.
        startTime = Time.time - time;
        move();
    }

    private void fade() {
        // With lifeTime 10 and fadeRate 0.3, startFade is 3 and endFade is 6. Fade-out runs from t
        // 7 to 10, and fade-in from sampleAlfaFrom lasts until t 6, so the two phases do not
        // overlap.
        float t = Time.time - startTime;
        float startFade = lifeTime * fadeRate;

        float endFade = 2*lifeTime * fadeRate;

        if (t > lifeTime - startFade) {
            Color c = GetComponent<Renderer>().material.color;
            // The drop is incremental from the current alpha: 1/startFade per second, so a fully
            // opaque puff reaches 0 just as lifeTime ends.
            setAlfa(Mathf.Max(0, c.a - Time.deltaTime / startFade));
        }
        if (sampleAlfaFrom < 1 && t < endFade) {
            // Linear fade-in computed from elapsed time, for example sampleAlfaFrom 0.4 at t 3
            // gives 0.4 + 0.6 * 3/6 = 0.7.
            setAlfa(sampleAlfaFrom + (1-sampleAlfaFrom) * t / endFade);
        }
	}

    private void setAlfa(float a) {
        Color c = GetComponent<Renderer>().material.color;
        c.a = a;
        GetComponent<Renderer>().material.color = c;
    }

    private void move() {
        // The inherited frozen flag holds position, scale and rotation in place; fading and the
        // lifetime check in Update still run.
        if (!frozen) {
            float t = Time.time - startTime;

            float g = mass * 9.8f;
            if (!useGravitation) {
                g = 0;
            }            

            // The wind angle is converted to radians after the jitter, for example windDirection
            // 90 with dA 0.05 becomes 94.5 degrees.
            float da = (1+dA) * windDirection * Mathf.PI / 180;            
            // Position is the closed-form s = a*t²/2 measured from startPos, not an accumulated
            // step, which is why setTime can jump the puff forward.
            float x = windForce * (float)Mathf.Cos(da) * t*t / 2;
            float y = (windForce * (float)Mathf.Sin(da) - g) * t*t / 2;

            transform.localPosition = new Vector3(startPos.x + x, startPos.y + y, startPos.z);
            transform.localScale = getScale(t);

            // Rotation, unlike position, is accumulated per frame, so setTime does not pre-rotate
            // the puff.
            transform.Rotate(Vector3.forward, rotSpeed * Time.deltaTime);
        }
    }

    private Vector3 getScale(float dt) {
        float scale = 1;
        if (scaleSpeed > 0) {
            scale = sampleScaleFrom + scaleSpeed * dt;
        }
        else {
            // Without a scaleSpeed, growth is cubic from a floor of 0.1, for example
            // sampleScaleFrom 0 at dt 5 gives 0.1 + 125/125 = 1.1, before multiplying by
            // sampleScale.
            scale = (Mathf.Max(sampleScaleFrom, 0.1f) + Mathf.Pow(dt, 3) / 125);
        }
        return Vector3.one * scale * sampleScale;
    }
}
