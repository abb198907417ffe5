using UnityEngine;
using System;

// прыжки объекта
public class ObjectJump : TouchObject
{
    public string messageToStart;   // сообщение на старт
    public string messageToStop;    // сообщение на стоп

    public string onLoopMessage;    // сообщение на круг (если анимация зациклена)
    public string onLimitMessage;   // сообщение при выходе за нижнюю границу экрана
    public string onFinishMessage;  // сообщение на окончание анимации

    public bool startOnAwake;       // старт сразу
    public bool loop;               // зациклен ли прыжок

    public AudioClip audioOnLimit;  // звук на достижении уровня

    public float jumpHeight = 200;  // высота прыжка
    public float jumpTime = 1f;     // время прыжка
    public bool limited = true;     // кончаются ли прыжки на базовой позиции или бесконечны

    // действия на сообщения о событиях
    public Action<int> onJumpFinish;
    public Action<int> onJumpLoop;
    public Action<int> onJumpLimit;

    // доп параметр
    public float screenDY;  // при ! limited

    // параметры для формульной анимации
    private float v;
    private float w;
    private bool onJump = false;    // идет ли прыжок сейчас

    // характеристики прыжка
    private Vector3 startPos = Vector3.zero;
    private float startTime = -1f;

    private bool stopJump=false;    // символ останова - подействует после корректного прыжка

	void Start () 
    {
        if (startOnAwake)
        {
            onTapAction();
        }
	}

    // обновляем объект
    protected override void Update_This()
    {
        if (onJump)
        {
            // не реагировать, если уже прыгаем
            onTapMessageOn = false;

            float dt = Time.time - startTime;
            // This is the height of a throw with initial speed v and deceleration w.
            float height = v * dt - w * dt * dt / 2;

            // In limited mode, position updates stop at jumpTime and the object snaps to start. In
            // unlimited mode it keeps falling.
            if (!limited || (dt<jumpTime))
            {
                transform.localPosition = new Vector3(startPos.x, startPos.y + height, startPos.z);
            }
            // окончили прыжок
            if (dt >= jumpTime)
            {
                if (limited)
                {
                    transform.localPosition = startPos;
                    // если зациклен - прыгаем дальше
                    if (loop && (!stopJump))
                    {
                        // A looped jump restarts from the same startPos, so repeats never drift.
                        startTime = Time.time;

                        if (onJumpLoop != null)
                        {
                            onJumpLoop(gameObject.GetInstanceID());
                        }
                        SendMessage(onLoopMessage); // сообщили, что прыгнули
                        
                    }
                    else
                    {
                        StopJump(); //закончили
                    }
                }
                else
                {
                    //если вышли за нижнюю границу экрана, заканчиваем прыжок и играем звук остановки
                    if (transform.position.y + screenDY <= screenToWorldY(-Screen.height / 2f))
                    {
                        StopJump(); //закончили
                        playAudio( audioOnLimit);

                        if (onJumpLimit != null)
                        {
                            onJumpLimit(gameObject.GetInstanceID());
                        }
                        SendMessage(onLimitMessage);
                        
                    }

                }

            }
        }
	}

    // старт прыжков
    public void StartJump()
    {
        if (!onJump)
        {
            // StartJump clears stopJump and plays audioAction, while a direct tap starts the jump
            // silently.
            stopJump = false;
            onTapAction();
            playAudio(audioAction);
        }
    }

    // стоп
    public void StopJump()
    {
        onJump = false;
        onTapMessageOn = true;
        if (onJumpFinish != null)
        {
            onJumpFinish(gameObject.GetInstanceID());
        }
        SendMessage(onFinishMessage);
    }

    // вычисляем формулу прыжка
     protected override void onTapAction()
    {
        if (!onJump)
        {
             // With t2 as half the time, w = 2h/t2². For example, h 200 and time 1 give t2 0.5, w
             // 1600 and v 800. The peak comes at v/w = 0.5 with height 200.
             float t2 = 0.5f * jumpTime;
        w = 2 * jumpHeight / Mathf.Pow(t2, 2);
        v = jumpHeight / t2 + w * t2 / 2;
        startPos = transform.localPosition;
        startTime = Time.time;
        onJump = true;
        }

    }


    // ловим сообщения
    protected override void CatchMessage(string message)
    {
        if (message!=null && message.Length>0 && message == messageToStart)
        {
            StartJump();
        }
        if (message == messageToStop)
        {
            stopJump = true;
        }
	}
	
    
}
