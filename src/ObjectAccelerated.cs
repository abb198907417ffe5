/*
 * Moves a Rigidbody object by setting its velocity each frame from device tilt, or from a touch
 * drag when the accelerometer reads zero. Start records the resting tilt as a baseline.
 * Update_This gathers input and passes it to Accelerate, which turns it into a clamped, dead-zoned
 * velocity, then updates facing, depth scale, animation speed and the off-screen check.
 * UpdateAudio follows with movement sounds. Motion starts in Start or when messageToStart arrives
 * through CatchMessage, and while frozen no new velocity is set.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ObjectAccelerated : TouchObject {

    public bool startOnAwake = true;

    public Vector2 maxVelocity = Vector2.zero;

    public AudioClip[] audioMove;
    public bool loopAudioMove;
    
    public float yFrom = -384f;
    public float yTo = 384f;
    public float scaleFrom = 1f;
    public float scaleTo = 0.5f;

    public Vector2 precision = Vector2.zero;
    
    public string messageToStart;
    public string onOutOfScreenMessage;

    public bool syncAnimation;

    public bool flipToDirection;

    private int currDir = 1;
    private float startDirX = 1f;

    private bool outOfScreen = false;

    private ObjectAnimator anim;
    private float animSpeed;

    private Randomizer audioMoveRandom;

    private bool started = false;

    /// <summary>
    /// Input.acceleration read in Start; its y is treated as the neutral tilt.
    /// </summary>
    private Vector3 accelerationBase = Vector3.zero;

    void Start () {
        if (startOnAwake){
            started = true;
        }
        if (transform.localScale.x < 0) {
            startDirX = -1f;
        }
        if(syncAnimation){
            anim = gameObject.GetComponent<ObjectAnimator>();
            if(anim == null){
                anim = gameObject.AddComponent<ObjectAnimator>();
            }
            // Base speed saved so SyncAnimation can scale it by the current speed fraction.
            animSpeed = anim.getSpeed() * anim.speedRate;
            anim.startPlay();
        }

        accelerationBase = Input.acceleration;
        
        // Gravity is off so only the velocity set in Accelerate moves the body; the following
        // Accelerate pass sets scale and facing before the first update.
        GetComponent<Rigidbody>().useGravity = false;
        Accelerate(Vector3.zero);
    }
    
    private Vector2 lastTouchPoint = NULL_VECTOR2;
    private Vector3 lastRigidSpeed = Vector3.zero;
    protected override void Update_This() {
        if (!frozen && started) {
            Vector3 acc = Input.acceleration;
            // A zero reading means no accelerometer data, so touch drag is used. The first touched
            // frame only stores the start point, and later frames use the offset from that stored
            // point divided by half the screen size. On a 960-pixel-wide screen a 240-pixel drag
            // right gives x 0.5 before screenToWorld3; releasing clears the start point and zeroes
            // input.
            if (acc.magnitude == 0f) {
                if (isGlobalTouch() && getTouchPointScreen() != NULL_VECTOR2) {
                    Vector2 curPos = getTouchPointScreen();
                    if (lastTouchPoint != NULL_VECTOR2) {
                        Vector2 itemDir = curPos - lastTouchPoint;
                        itemDir.x /= (Screen.width / 2f);
                        itemDir.y /= (Screen.height / 2f);
                        acc = screenToWorld3(itemDir);
                    } else {
                        lastTouchPoint = curPos;
                    }
                } else {
                    lastTouchPoint = NULL_VECTOR2;
                    acc = Vector3.zero;
                }
            }

            Accelerate(acc);

            UpdateAudio();
        }
    }

    /// <summary>
    /// Only y is offset by the baseline, then divided by the smaller distance from the baseline to
    /// -1 or 1 and clamped to magnitude 1 keeping its sign. A baseline y of -0.5 gives limits 1.5
    /// and -0.5, so max is 0.5, and a reading of -0.8 becomes -0.3 / 0.5 = -0.6. Components below
    /// precision are then zeroed and the result is scaled by maxVelocity.
    /// </summary>
    void Accelerate(Vector3 a) {

        a.y -= accelerationBase.y;

        float limit1 = 1f - accelerationBase.y;
        float limit2 = -1f - accelerationBase.y;
        float max = Mathf.Min(Mathf.Abs(limit1), Mathf.Abs(limit2));

        a.y /= max;
        if (a.y != 0f) {
            a.y = Mathf.Min(1f, Mathf.Abs(a.y)) * Mathf.Abs(a.y) / a.y;
        }

        if (Mathf.Abs(a.x) < precision.x) {
            a.x = 0f;
        }
        if (Mathf.Abs(a.y) < precision.y) {
            a.y = 0f;
        }

        Vector3 newSpeed = a;
        newSpeed.x *= maxVelocity.x;
        newSpeed.y *= maxVelocity.y;
        newSpeed.z = 0f;

        GetComponent<Rigidbody>().velocity = newSpeed;

        // Facing keeps the last non-zero horizontal sign, so stopping does not turn the object
        // back.
        int dir = 0;
        if (GetComponent<Rigidbody>().velocity.x > 0f) {
            dir = 1;
        }
        if (GetComponent<Rigidbody>().velocity.x < 0f) {
            dir = -1;
        }
        if (dir != 0) {
            currDir = dir;
        }

        UpdateScale(currDir);

        // Speed divided by the maxVelocity magnitude sets the animation rate; the guard keeps this
        // ratio from dividing by zero.
        if (syncAnimation && maxVelocity != Vector2.zero) {
            SyncAnimation(GetComponent<Rigidbody>().velocity.magnitude / maxVelocity.magnitude);
        }

        checkOutOfScreen();
    }

    private void UpdateAudio() {
        // Called before the checks so lastRigidSpeed is refreshed every frame, even when no sound
        // can start.
        bool dirChanged = directionChanged();
        if(audioMove != null && audioMove.Length > 0){        
            if (GetComponent<AudioSource>() == null || !GetComponent<AudioSource>().isPlaying){
                if (audioMoveRandom == null) {
                    audioMoveRandom = new Randomizer(0, audioMove.Length - 1);
                }
                if(loopAudioMove || dirChanged){
                    playAudioClip(audioMove[audioMoveRandom.GetRandom()]);
                }
            }
        }
    }

    /// <summary>
    /// True when either velocity axis changes sign or leaves zero since the last call, for example
    /// x going from 0 to 2.
    /// </summary>
    private bool directionChanged() {
        bool retvalue = false;
        if (GetComponent<Rigidbody>().velocity.x > 0f && lastRigidSpeed.x <= 0f) {retvalue = true;}
        if (GetComponent<Rigidbody>().velocity.x < 0f && lastRigidSpeed.x >= 0f) {retvalue = true;}
        if (GetComponent<Rigidbody>().velocity.y > 0f && lastRigidSpeed.y <= 0f) {retvalue = true;}
        if (GetComponent<Rigidbody>().velocity.y < 0f && lastRigidSpeed.y >= 0f) {retvalue = true;}
        lastRigidSpeed = GetComponent<Rigidbody>().velocity;
        return retvalue;
    }

    private void UpdateScale(int dir) {
        Vector3 currentScale = transform.localScale;
        currentScale.x = Mathf.Abs(currentScale.x);
        // Scale interpolates linearly with local y: with the defaults, y -384 gives 1, y 384 gives
        // 0.5 and y 0 gives 0.75. The rate is not clamped, so y 768 gives 0.25, and the result
        // replaces all three axes uniformly.
        if (yFrom != yTo) {
            float yDiff = transform.localPosition.y - yFrom;
            float rate = yDiff / (yTo - yFrom);
            float scale = scaleFrom + (scaleTo - scaleFrom) * rate;
            currentScale = Vector3.one * scale;
        }

        if (!flipToDirection) {
            dir = 1;
        }

        // The x sign combines the movement direction with the starting sign of the scale, so an
        // object that started mirrored stays mirrored relative to its direction.
        currentScale.x *= dir * startDirX;

        transform.localScale = currentScale;
    }

    void SyncAnimation(float rate) {
        anim.setSpeed(animSpeed * rate);
    }

    /// <summary>
    /// Compares local position with half the screen converted to world units; outOfScreen is never
    /// cleared here, so onOutOfScreenMessage is sent at most once.
    /// </summary>
    void checkOutOfScreen() {
        Vector3 pos = transform.localPosition;

        float maxX = screenToWorldX(Screen.width / 2f);
        float maxY = screenToWorldY(Screen.height / 2f);

        if (pos.x > maxX || pos.x < -maxX || pos.y > maxY || pos.y < -maxY) {
            if(!outOfScreen){
                SendMessage(onOutOfScreenMessage);
            }
            outOfScreen = true;
        }
    }

    /// <summary>
    /// Only the first matching message has an effect; once started, later messages are ignored.
    /// </summary>
    protected override void CatchMessage(string message) {
        if (!started) {
            if(message == messageToStart){
                started = true;
            }
        }
    }

}
