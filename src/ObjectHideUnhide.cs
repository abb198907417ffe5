using UnityEngine;

// объект периодически появляется и прячется
// через случайные промежутки времени
public class ObjectHideUnhide : TouchObject
{
    public bool startOnAwake;       // стартовать после рождения
    public string messageToStart;   // стартовать по сообщению

    // время если цикл повторяется
    public float visibleTimeMin = 1f;
    public float visibleTimeMax = 3f;   
    // не виден
    public float invisibleTimeMin = 3f;
    public float invisibleTimeMax = 5f;

    public float fadeTime = 0.5f;   // время перехода из состояния в состояние
    public Vector3 hideVector = Vector3.zero;   // скрывать вектор
    public bool hideFirst = true;   // первый раз скрываем объект

    // характеристики цикла
    private float nextVisibleTime = -1;
    private float nextInvisibleTime = -1;
    private float alphaMax = 1.0f;          // полная непрозрачность
    private bool stopped = true;

    // время моменты
    private float getNextVisibleTime()
    {
        // The next appearance comes after a random hidden interval.
        return Time.time + Random.Range(invisibleTimeMin, invisibleTimeMax);
    }

    // время моменты
    private float getNextInvisibleTime()
    {
        // The next hiding comes after a random visible interval.
        return Time.time + Random.Range(visibleTimeMin, visibleTimeMax);
    }

    // показать объект
    private void makeVisible()
    {
        makeVisible(fadeTime);
    }

    // показать объект по времени
    private void makeVisible(float dt)
    {
        //плавно меняем прозрачность и передвигаем вдоль вектора
        iTween.FadeTo(gameObject, iTween.Hash("alpha", alphaMax, "time", dt, "easetype", "linear", "oncomplete", "makeVisibleComplete"));
        // Showing moves back by -hideVector, undoing the offset that hiding added.
        iTween.MoveTo(gameObject, iTween.Hash("position", transform.localPosition - hideVector, "islocal", true, "time", dt, "easetype", "linear"));
    }


    // сделали видимым объект - можно работать с ним
    private void makeVisibleComplete()
    {
        // The collider comes back only after the fade-in completes, so taps on a half-faded object
        // are ignored.
        Collider cl = GetComponent<Collider>();
        if (cl!=null)
        cl.enabled = true;
    }

    // спрятать объект
    private void makeInvisible()
    {
        makeInvisible(fadeTime);
    }

    // спрятать объект плавно
    private void makeInvisible(float dt)
    {
        // A zero duration hides instantly without tweens, which is used for hiding on Start.
        if (dt > 0)
        {
            iTween.FadeTo(gameObject, iTween.Hash("alpha", 0, "time", dt, "easetype", "linear", "oncomplete", "makeInvisibleComplete"));
            iTween.MoveTo(gameObject, iTween.Hash("position", transform.localPosition + hideVector, "islocal", true, "time", dt, "easetype", "linear"));
        }
        else
        {
            SetAlpha(gameObject, 0);
            transform.localPosition += hideVector;
            makeInvisibleComplete();
        }

    }

    // сделали невидимым объект
    private void makeInvisibleComplete()
    {
        Collider cl = GetComponent<Collider>();
        if (cl != null)
            cl.enabled = false;
    }
   
    
    void Start()
    {
        // The starting alpha becomes the visible target, so objects that are partly transparent
        // stay that way.
        alphaMax = this.GetAlpha();
        if (hideFirst)
        {
            makeInvisible(0f);
        }
        if (startOnAwake)
        {
            Play();
        }
     }
	
	// старт с текущими временами - начинаем с появления (для старта с сообщения)
	public void Play()
	{
		 // Times are seeded only on the first Play. A later Play after Stop resumes the pending
		 // schedule.
		 if (nextVisibleTime < 0 && nextInvisibleTime < 0)
        {
            if (hideFirst)
            {
                // fadeTime is added so the next switch waits for the current fade to finish.
                nextVisibleTime = getNextVisibleTime() + fadeTime;
            }
            else
                nextInvisibleTime = getNextInvisibleTime();
        }

        stopped = false;
	}
	
	// останавливаем - во время анимации или так
	public void Stop()
	{
	     stopped = true;
         // Stopping mid-tween leaves the object at whatever alpha and position it has reached.
         iTween.Stop(gameObject);
	}
	
	

     //action при задевании пальцем
    protected override void onTapAction()
    {
       Stop();
	}


    // обновляем объект
    protected override void Update_This()
    {
        if (!stopped)
        {
            // проверяем время и вовремя включаем анимацию
            if (nextVisibleTime > 0)
            {
                if (Time.time >= nextVisibleTime)
                {
                    nextVisibleTime = -1;
                    nextInvisibleTime = getNextInvisibleTime() + fadeTime;
                    makeVisible();
                }
            }
            else
            {
                if (nextInvisibleTime > 0)
                {
                    if (Time.time >= nextInvisibleTime)
                    {
                        nextInvisibleTime = -1;
                        nextVisibleTime = getNextVisibleTime() + fadeTime;
                        makeInvisible();
                    }
                }
            }
           
        }
    }

    // ловим сообщения
    protected override void CatchMessage(string message)
    {
        if (message == messageToStart)
        {
            Play();
    	}
    }

}
