/*
 * Turns the children around the centre of their bounding box. Init measures the box, takes its
 * half-widths as ellipse axes and stores each child's starting angle and a scale factor. Update
 * then places each child on its own scaled ellipse at that angle plus the turned fraction of a
 * full circle.
 */
using UnityEngine;

// вращается объект со всеми дочерними с заданной скоростью
// дочерние объекты при этом движутся по эллипсу
public class ObjectHorovod : TouchObject
{
    public float rotationTime = 1f; // время вращения
    public int dir = 1;             // направление вращения: 1 или -1

    private float x0;
    private float y0;
    private float a = 1f;
    private float b = 1f;
    private float[] angle;  // исходные углы
    private float[] rate;   // корректирующие параметры на максимальность
    private float startTime;


	void Start () 
    {
     	// Any positive dir becomes 1 and anything else becomes -1, so the turn speed comes only
     	// from rotationTime.
     	if (dir>0)
            dir=1;
        else
            dir=-1;

        
        init();
        startTime = Time.time;
	}

    // инициализация
    private void init()
    {
        // получаем границы
        float x1 = 0f;
        float x2 = 0f;
        float y1 = 0f;
        float y2 = 0f;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Vector3 d = transform.GetChild(i).transform.localPosition;
            if (i == 0)
            {
                x1 = x2 = d.x;
                y1 = y2 = d.y;
            }
            else
            {
                // x1 and y1 hold the maxima and x2 and y2 the minima; the first child seeds all
                // four.
                x1 = Mathf.Max(x1, d.x);
                x2 = Mathf.Min(x2, d.x);
                y1 = Mathf.Max(y1, d.y);
                y2 = Mathf.Min(y2, d.y);
            }
        }

        // полуоси
        x0 = (x1 + x2) / 2;
        y0 = (y1 + y2) / 2;
        a = Mathf.Abs(x1 - x2) / 2;
        b = Mathf.Abs(y1 - y2) / 2;

        angle = new float[transform.childCount];
        rate = new float[transform.childCount];

        for (int i = 0; i < transform.childCount; ++i)
        {
            Vector3 d = transform.GetChild(i).transform.localPosition; 
            angle[i] = Mathf.Atan2(d.y-y0,d.x-x0); // в радианах
            float r1 = Mathf.Sqrt(Mathf.Pow(a * Mathf.Cos(angle[i]), 2) + Mathf.Pow(b * Mathf.Sin(angle[i]), 2)); // макс расстояние
            float r2 = Mathf.Sqrt(Mathf.Pow(d.x - x0,2)+Mathf.Pow(d.y-y0,2)); // расстояние до центра
            // Children at (2,0), (-2,0), (0,1) and (0,-1) give a centre of (0,0) and axes a=2,
            // b=1. For (2,0), r1 = r2 = 2 and rate = 1. A child exactly at the centre gets r1 = 0
            // and so rate 0.
            rate[i] = r1 > 0f ? Mathf.Sqrt(r2/r1) : 0f;
         }
    }

    // обновляем объект
    void Update()
    {
        float dt = Time.time - startTime;
        // dt wraps back to 0 after each full turn, and positions are recomputed from the stored
        // angles, so no error builds up.
        if(dt>=rotationTime){
            startTime=Time.time;
            dt=0f;
        }
        // The angle and rate arrays were sized in init, so the children must be the same set as at
        // Start.
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            Vector3 d = t.localPosition ;
            float alpha = angle[i]+dir*3.14159f*2f*dt/rotationTime;
            d.x = x0 + rate[i] * a * Mathf.Cos(alpha); 
            d.y = y0 + rate[i] * b * Mathf.Sin(alpha);
            t.localPosition = d;
        }
    }
}
