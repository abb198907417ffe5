/*
 * Once started, at Start or when messageToStart arrives, the object is moved to the touch point
 * every frame. When the touch ends, an iTween move takes it back to its Start local position over
 * one second.
 */
using UnityEngine;

public class ObjectFollowFinger : ObjBase {
    public string messageToStart;
    public bool startOnAwake = true;

    private Vector3 startPos = Vector3.one;
    private bool started = false;
    private bool isDrag = false;


    void Start()
    {
        startPos = transform.localPosition;
        if (startOnAwake)
            started = true;
    }

    void Update()
    {
        if (started)
        {
            Vector2 touch = TouchObject.getTouchPointScreen();
            // NULL_VECTOR2 marks frames with no touch, which is when the return tween starts.
            if (touch != TouchObject.NULL_VECTOR2)
            {
                isDrag = true;
                // Stops any running return tween so it does not pull against the drag.
                iTween.Stop(gameObject);
                Vector3 screen = new Vector3(touch.x, touch.y, 0);
                Vector3 position = Camera.main.ScreenToWorldPoint(screen);
                position.z = transform.localPosition.z;
                transform.localPosition = position;
            }
            else
                if (isDrag)
                {
                    isDrag = false;
                    iTween.MoveTo(gameObject, iTween.Hash("position", startPos, "islocal", true, "time", 1f));
                }
        }
    }

    protected override void CatchMessage(string message)
    {
        if (message == messageToStart)
            started = true;
    }
}
