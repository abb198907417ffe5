/*
 * Sends the object into depth: when it starts, by a tap or on the first update if sleepOnStart is
 * false, init gives the rigidbody a bouncy, high-friction material, the start velocity and a
 * random spin about z. From then on each update pushes it along positive z and shrinks it as it
 * moves away from its starting depth. Before it starts, the body is put to sleep every update.
 * With a positive lifeTime, it is deleted that many seconds after starting.
 */
using UnityEngine;

//просто объект, который падает в глубину
[RequireComponent (typeof (Rigidbody))]
public class ObjectFallZ : TouchObject 
{
    public float scaleVsDeep = 1;       // размер от глубины

    public Vector3 startSpeed = Vector2.zero;  //начальная скорость
    public float startRotationMin;             // начальное вращение
    public float startRotationMax;
    public bool sleepOnStart = true;
	public float lifeTime = -1;                // время жизни
	
	// старт движение от тапа 
    private bool started = false;
    private float startTime;
    private float startZ=0;

	



    void Start () 
    {
   
	}

    void init()
    {
        GetComponent<Collider>().material = new PhysicMaterial();
        GetComponent<Collider>().material.staticFriction = 1;
        GetComponent<Collider>().material.dynamicFriction = 1;
        GetComponent<Collider>().material.bounciness = 1;
        startZ = transform.position.z;
        GetComponent<Rigidbody>().velocity = startSpeed;
        GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, Random.Range(startRotationMin,startRotationMax));
        started = true;
        startTime = Time.time;
    }

    // обновляем
    protected override void Update_This()
    {
        if (!started && !sleepOnStart)
        {
            init();
        }

        if (started)
        {
            // Force equal to mass times 10 along +z, so the push acts like a constant acceleration
            // of 10 whatever the mass.
            GetComponent<Rigidbody>().AddForce(new Vector3(0f, 0f, GetComponent<Rigidbody>().mass * 10), ForceMode.Force);
            float z1 = Mathf.Abs(transform.position.z - startZ);
            // Scale falls off with distance from the start depth: moving 3 units with scaleVsDeep
            // 1 gives 1 / (3 + 1) = 0.25.
            float zCoef = 1 / (z1 * scaleVsDeep + 1);
            transform.localScale = Vector3.one * zCoef;

        }
        else
        {
            GetComponent<Rigidbody>().Sleep();
        }

        // The lifetime is counted from init, not from Start, so a sleeping object never expires.
        if ((lifeTime>0) && started && (Time.time - startTime>lifeTime)) delete();
    }


    void OnCollisionEnter(Collision collision)
    {
    }

    //action при задевании пальцем
    protected override void onTapAction()
    {
        if (!started)
        {
            init();
        }
    }
}
