/*
 * Makes an object grow by enlargeScale when touched or hit by a collision. Each frame it shrinks
 * back linearly at one unit per second in x and y. The isScaled and isTouched flags stop a held
 * touch from growing it again until a frame passes with no touch.
 */
using UnityEngine;

public class ObjectTarget : TouchObject {

    public float enlargeScale = 1.5f;

    private Vector3 startScale;
    private Vector3 myScale;
    private bool isScaled = false;
    private bool isTouched = false;

    void Start () {
        startScale = transform.localScale;
    }
	
	protected override void Update_This () {

	    // Only x is compared, for example startScale 1 and enlargeScale 1.5 shrink back in 0.5
	    // seconds.
	    if (transform.localScale.x > startScale.x) {
            float speedScale = 1;
            float ds = speedScale * Time.deltaTime;

            myScale.x = Mathf.Max(startScale.x, myScale.x - ds);
            myScale.y = Mathf.Max(startScale.y, myScale.y - ds);
            myScale.z = 1;

	        transform.localScale = myScale;
	    }
        else  {
            transform.localScale = startScale;
            // Re-arming needs a frame at start scale with no touch since the previous such frame;
            // otherwise only the touch mark is cleared.
            if (!isTouched) {
                isScaled = false;
            }
            isTouched = false;
        }
	}

    protected override void onTouchAction() {
        if (!isScaled) {
            enlarge();
        }
        isTouched = true;
    }

    void OnCollisionEnter(Collision collision) {
        if (!isScaled) {
            enlarge();
        }
    }

    private void enlarge() {
        float es = enlargeScale;
        transform.localScale = new Vector3(startScale.x*es, startScale.y*es, startScale.z*es);

        // myScale is the working value that Update_This decreases, kept separate from
        // transform.localScale.
        myScale = startScale * es;
        isScaled = true;
    }
}
