using UnityEngine;
using System;

// падение объекта на экране, объект можно перетаскивать
public class ObjectFallSimple : TouchObject
{
    public bool dragOn = true; // можно ли таскать объект

    public float dragRate = 40;         // скорость перетаскивания
    public float accelerationRate = 200;// ускорение объекта вниз
    public float lifeTime = -1;         // время жизни объекта, если <0 - бескончное
    public bool sleepOnStart;           // будет ли объект стоять в начале
    public bool killOnFinish = true;    // будет ли объект удаляться при окончании падения
    public bool killOutside;            // будет ли объект удаляться при выходе за пределы видимой области


    // вращать объект
    public ObjectExplosion.SpinType spin = ObjectExplosion.SpinType.ROTATE;   
    
    // реакция на удаление
    public Action<int> onKillAction;                

    private float forceLimit = 50;      // предел для скорости перетаскивания
    private Vector2 tapLast = Vector2.zero; //позиция жеста в прошлый раз

    // текущие характеристики объекта
    private Vector3 thisForce = Vector3.zero; // сила отдаления
    private Vector3 thisSpeed = Vector3.zero; // добавочная скорость при падении
    private bool isDrag = false;              // был ли перетаск объекта
    private bool sleep = false;               // спит ли объект (падает или нет) 

    private float startTime = 0f;             // время старта
    private float thisSpin = 0; // скорость добавочного вращения
    private Vector3 basePos = Vector3.zero;   // базовая позиция


    
    void Start()
    {
        StartFall();
    }

    // объект возвращается на свою базовую позицию
    public void GoToBasePosition()
    {
        transform.position = basePos;
    }

    // старт падения с текущей базовой позиции
    public void StartFall()
    {
        basePos = transform.position;

        startTime = Time.time;
        tapLast = (Vector2)(gameObject.transform.position);
        if (sleepOnStart) sleep = true;
    }

    // обновляем объект
    protected override void Update_This()
    {
        // startTime is set to -1 in finish(), so a finished object stops moving and checking until
        // StartFall is called again.
        if (!frozen && startTime >= 0)
        {
            int zoneGesture = 40;
            Vector2 tap = getTouchPointThis();
            Vector2 deltaGesture = tap - tapLast;

            // проверяем,не удался ли жест (перетаскивание)
            if (isDrag && deltaGesture.magnitude > zoneGesture)
                isDrag = false;
           

            // перетаскивание объекта
            if (!sleep)
                dragThis();

            // tapLast must be updated after the drag check, so the next frame measures the jump
            // from this frame's point.
            tapLast = tap;
            move();

            checkOutside();
            if (startTime >= 0)
                checkLifeTime();
        }
    }
    

    // движение объекта
    private void move()
    {
        Vector3 pos = transform.position;
        // Elapsed time since the start, scaled by 300, is subtracted from the vertical speed, so
        // the fall speeds up the longer the object lives. For example, after 2 seconds it adds 600
        // downward units per second.
        float dt = (Time.time - startTime) * 300f;
        transform.position = new Vector3(
            pos.x + (thisForce.x + thisSpeed.x) * Time.deltaTime,
            pos.y + (thisForce.y + thisSpeed.y - dt) * Time.deltaTime,
            pos.z);

        // собственно вращение
        if (spin == ObjectExplosion.SpinType.ROTATE)
            transform.Rotate(new Vector3(0f, 0f, 1f), thisSpin * Time.deltaTime);

        // FOLLOW points the object along its movement this frame, using the position before and
        // after move().
        if (spin == ObjectExplosion.SpinType.FOLLOW)
        {
            Vector3 d = transform.position;
            float alpha = Mathf.Atan2(d.y - pos.y, d.x - pos.x);
            transform.localRotation = Quaternion.AngleAxis(alpha * 180 / 3.14159f, new Vector3(0f, 0f, 1f));

        }
    }

    // перетаскивание объекта
    protected void dragThis()
    {
        Vector3 force = Vector3.zero;
        if (isDrag)
        {
            force = getDragForce();
        }
        else    // иначе - падение
        {
            force = getFallForce();
        }

        // Forces are applied only while accelerationRate is positive, so setting it to 0 or less
        // freezes drag and tilt forces.
        if (accelerationRate > 0 && force.magnitude > 0)
            addForce(correctForce(force));
    }

    //action при задевании пальцем
    protected override void onTouchAction()
    {
        isDrag = true;
        sleep = false;
    }

    // получить отклонение от центра экрана
    private Vector2 getTouchPointThis()
    {
        Vector2 gesture = Vector2.zero;
        if (Input.touchCount > 0)
        {
            gesture = Input.GetTouch(0).position;
        }
        else
            if (Input.GetMouseButton(0))
        {
            gesture = Input.mousePosition;
        }

        return new Vector2(gesture.x - Screen.width / 2, gesture.y - Screen.height / 2);
    }

    // получить силу перетаскивания
    private Vector3 getDragForce()
    {
        Vector2 objPos = (Vector2)(gameObject.transform.position);
        Vector2 index = Vector2.zero;
        // Mouse drag uses an eighth of the rate, while touch uses the full dragRate.
        float rate = dragRate / 8;     // делим здесь для того чтоб при передаче изменения позиции не было

        int countTouch = Input.touchCount;
        if (countTouch > 0)
        {
            rate = dragRate;   // при передаче изменения позиции - нормальная скорость
            // The last touch is used, so the newest finger steers the drag.
            index = Input.GetTouch(countTouch - 1).position;
        }
        else
        {
            index = Input.mousePosition;
        }


        // сдвиг экрана
        index = new Vector2(index.x - Screen.width / 2, index.y - Screen.height / 2);
        // дельта смещения
        Vector2 delta = index - objPos;

        // z carries localPosition.z into the force, but move() never applies force.z.
        Vector3 force = new Vector3(delta.x * rate, delta.y * rate, transform.localPosition.z);

        return force;
    }

    // ограничиваем скорость
    private Vector3 correctForce(Vector3 force)
    {
        // The force is clamped to a length of 50. For example, (300, 400) becomes (30, 40).
        if (force.magnitude > forceLimit)
        {
            force.Normalize();
            force *= forceLimit;
        }

        return force;
    }

    // получить силу падения
    private Vector3 getFallForce()
    {
        Vector3 force = new Vector3();

        //используем тот факт что устройство может быть наклонено и задает направление силы
        Vector2 acc = Input.acceleration;
        // Zero acceleration means there is no accelerometer, as in the editor or on desktop, so a
        // plain downward force is used instead.
        if (acc.magnitude > 0)
        {
            force = acc.normalized * accelerationRate;
            force.z = transform.localPosition.z;

            //меняем на landscape
            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
            {
                // For LandscapeLeft the tilt vector is turned 90 degrees so it matches the screen
                // axes.
                Vector2 bufForce = (Vector2)force;
                force.x = -bufForce.y;
                force.y = bufForce.x;
            }
        }
        else
        {
            force = new Vector3(0, -1, 0) * accelerationRate;
        }

        return force;
    }

    // проверяем на вылет за границу экрана
    private void checkOutside()
    {
        if (killOutside)
        {
            Vector3 pos = transform.position;
            // The screen is treated as centred on zero in world units, with a 100 unit margin
            // beyond each edge.
            float dx = Screen.width / 2 + 100f;
            float dy = Screen.height / 2 + 100f;


            if (pos.x > dx || pos.x < -dx) { finish(); return; }
            if (pos.y > dy || pos.y < -dy) { finish(); return; }
        }
    }
    // проверяем окончание существования объекта
    private void checkLifeTime()
    {
        float dt = Time.time - startTime;
        if (lifeTime > 0 && dt > lifeTime)
            finish();
    }

    // добавить добавочное ускорение
    private void addForce(Vector3 force)
    {
        // The force replaces the old one and does not add to it.
        thisForce = force;
    }

    // окончание падения
    private void finish()
    {
        // The object is reset to its base position and then handed to onKillAction before any
        // deletion.
        startTime = -1f;
        isDrag = false;
        thisForce = Vector3.zero;
        thisSpeed = Vector3.zero;
        thisSpin = 0;
        transform.position = basePos;

        // нужно выполнить команды по удалению
        if (onKillAction != null)
        {
            onKillAction(gameObject.GetInstanceID());
        }

        // удаляем объект
        if (killOnFinish)
            this.Delete();

    }

    // крутить
    public void addTorque(float spinSpeed)
    {
        thisSpin = spinSpeed;
    }

    // добавка скорости
    public void addVelocity(Vector3 speed)
    {
        thisSpeed = speed;
    }
    
}
