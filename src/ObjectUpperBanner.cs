/*
 * Keeps this object at the world height of a point h pixels above the bottom of the screen, where
 * h is the banner height from BANNER.getSize(). The height and the camera's orthographic size are
 * cached, and the object is moved only when either one changes. Start runs the check once so
 * placement happens before the first frame.
 */
using UnityEngine;

public class ObjectUpperBanner : ObjBase {

	void Start () {
        Update();
	}

    private void correctPlace(float h, float size) {
        Vector3 pos = transform.localPosition;
        // Pixel offset from the screen centre, converted to world y by TouchObject.screenToWorldY.
        pos.y = TouchObject.screenToWorldY(-Screen.height / 2 + h);
        transform.localPosition = pos;

        bannerH = h;
        cameraSize = size;
    }

    /// <summary>
    /// -1 forces a placement on the first check.
    /// </summary>
    private float bannerH = -1;
    private float cameraSize = -1;

    private void Update() {
        float h = BANNER.getSize().y;
        float s = Camera.main.orthographicSize;

        if (h != bannerH || s != cameraSize) {
            correctPlace(h, s);
        }
    }	
}
