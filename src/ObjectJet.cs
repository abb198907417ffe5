using UnityEngine;

/// <summary>
/// Makes the object fly out in a straight line and snap back, over and over while started, with an
/// optional fade on the way. StartJet starts one flight, and onJetComplete either repeats it or
/// leaves the object at its start point.
/// </summary>
public class ObjectJet : ObjBase
{
    public string messageToStart;
    public string messageToStop;
    public bool fade;
    public bool startOnAwake = true;
    public float angleFrom = -45;
    public float angleTo = 45;
    public float distMax = 200;
    public float time = 0.5f;

    private Vector3 startPos;
    private bool started;
    private bool flying;


    void Start()
    {
        if (startOnAwake)
            StartJet();
    }

    // старт движения
    public void StartJet()
    {
        startPos = transform.localPosition;
        started = true;
        flying = true;
        
        // куда летим 
        float a = Random.Range(angleFrom, angleTo) * 3.14159f / 180f;
        float x = startPos.x + distMax * Mathf.Cos(a);
        float y = startPos.y + distMax * Mathf.Sin(a);
        Vector3 endPos = new Vector3(x, y, startPos.z);
        iTween.MoveTo(gameObject, iTween.Hash("position", endPos, "time", time, 
            "islocal", true, "easetype", "linear", "oncomplete", "onJetComplete"));

        if (fade)
        {
            iTween.FadeTo(gameObject, iTween.Hash("alpha", 0, "time", time, "easetype", "linear"));
        }
    }

    // долетели - возвращаемся на старт
    private void onJetComplete()
    {
        flying = false;
        transform.localPosition = startPos;
        // Alpha goes back to full each time, since the fade ends every flight at 0.
        this.SetAlpha(1f);
        if (started)
            StartJet();
    }

    // возможные сообщения
    protected override void CatchMessage(string message)
    {
        if (message == messageToStart)
        {
            // While a flight is running, only the flag is set, so the next completion starts the
            // next flight without a second tween on top of it.
            if (flying)
                started = true;
            else
                StartJet();
        }

        if (message == messageToStop)
        {
            // Stopping only clears the flag, so the current flight ends and the object then stays
            // at its start point.
            started = false;
        }
    }
}
