/*
 * Moves an object around its start position, travelling in straight lines to random points inside
 * travelSize, which defaults to the screen size in world units. It moves at travelSpeed with an
 * iTween move and pauses travelPause seconds after each trip. On the way it turns to face its
 * heading or mirrors toward it, and the animation speed changes between travelling and pausing.
 * Update_This starts trips when a pause ends and a tap starts one when idle. With startOnAwake
 * off, the first spot is reached by a jump, and wandering still begins after the first pause.
 */
using UnityEngine;

public class ObjectTraveler : TouchObject {

    public Vector2 travelSize = Vector2.zero;
    public Vector2 minTravelSize = Vector2.zero;
    public float travelSpeed = 100;
    public float travelPause = 1;
    public float pauseAnimationRate = 1;
    public float goAnimationRate = 1;
    public bool rotateToGo = true;

    public bool startOnAwake;
    public string messageToStart;

    public bool flipToGo = false;

    private float startA;
    private Vector3 startPos = Vector3.zero;
    private bool isTraveling = false;
    private float stopTime = -1;
    private bool flipped = false;

    private float animSpeed = 1;

    void Start() {
        startA = getAngle();
        startPos = transform.localPosition;
        // The clip's speed at start is the base that goAnimationRate and pauseAnimationRate
        // multiply.
        animSpeed = getSpeed();

        if (travelSize.magnitude == 0) {
            travelSize = screenToWorld3(new Vector2(Screen.width, Screen.height));
        }
        
        if (startOnAwake) {
            goTo(getRandomPos());
        }
        else {
            setPosition(getRandomPos());
        }
    }

    private Vector3 getRandomPos() {
        // Half-extents are never smaller than half of minTravelSize, for example travelSize (10,
        // 6) gives x within ±5 and y within ±3 of startPos.
        float w = Mathf.Max(minTravelSize.x / 2, travelSize.x / 2);
        float h = Mathf.Max(minTravelSize.y / 2, travelSize.y / 2); 

        return startPos + Random.Range(-w, w) * Vector3.left + Random.Range(-h, h) * Vector3.up;
    }

    private void setPosition(Vector3 pos) { 
        print ("setPos: " + pos);
        followTo(pos - transform.localPosition);
        transform.localPosition = pos;
    }

    private void goTo(Vector3 pos) {
        Vector3 dp = pos - transform.localPosition;

        followTo(dp);

        float t = dp.magnitude / travelSpeed;
        iTween.MoveTo(this.gameObject, iTween.Hash(
            "position", pos, "time", t, "easetype", "linear", "islocal", true,
            "oncomplete", "onGoComplete"
        ));

        setAnimationRate(goAnimationRate);
        isTraveling = true;
    }

    private float getAngle() {
        Vector3 axis;
        float angle;
        // ToAngleAxis gives a non-negative angle; a negative z axis flips its sign so in-plane
        // rotation reads as a signed angle.
        transform.localRotation.ToAngleAxis(out angle, out axis);

        if (axis.z < 0) {
            angle *= -1;
        }      
        return angle;
    }

    private void followTo(Vector3 dv) {
        if (rotateToGo) {
            float angle = getAngle();
            // Rotating by this delta leaves the final angle at heading plus startA, treating the
            // starting pose as facing +x, for example startA 0, current 30, heading 90 rotates by
            // 60.
            float newAngle = Mathf.Atan2(dv.y, dv.x) * 180 / Mathf.PI - angle + startA;
            print(angle + " to " + newAngle);
            transform.Rotate(Vector3.forward, newAngle);
        }
        else if (flipToGo) {
            // flipped records the mirrored facing; a purely vertical move keeps the current
            // facing.
            if ((dv.x < 0 && !flipped) ||
                (dv.x > 0 && flipped)) {
                flipped = !flipped;
                // Applies the inherited flip to the visual; flipped above has already been toggled
                // to match.
                flip();
            }
        }
    }

    private void onGoComplete() {
        setAnimationRate(pauseAnimationRate);

        isTraveling = false;
        // Starts the pause timer that Update_This checks before the next trip.
        stopTime = Time.time;
    }

    private void setAnimationRate(float rate) {
        setSpeed(animSpeed * rate);
        Animation anim = GetComponent<Animation>();
        // Needs an Animation component with a default clip.
        anim.Play();
    }

    public float getSpeed() {
        AnimationState anim = GetComponent<Animation>()[GetComponent<Animation>().clip.name];

        if (anim != null) {
            return anim.speed;
        }
        return 0;
    }

    public void setSpeed(float speed) {
        AnimationState anim = GetComponent<Animation>()[GetComponent<Animation>().clip.name];

        if (anim != null) {
            anim.speed = speed;
        }
    }

    protected override void Update_This() {
        if (!frozen) {
            // A negative travelPause turns off automatic wandering, leaving only taps; stopTime
            // below 0 means the pause has not started yet.
            if (travelPause >= 0 && !isTraveling) {
                if (stopTime < 0) {
                    stopTime = Time.time;
                }

                if (Time.time - stopTime >= travelPause) {
                    goTo(getRandomPos());
                }
            }
        }
        // Restarts a finished animation so the object keeps animating while not frozen.
        if (!frozen && GetComponent<Animation>() != null && !GetComponent<Animation>().isPlaying) {
            GetComponent<Animation>().Play();
        }
    }

    protected override void onTapAction() {
        if (!frozen && !isTraveling) {
            goTo(getRandomPos());
        }
    }
}
