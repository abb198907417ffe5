/*
 * Moves an object along a parabola from startPos, velocity and g, setting its position directly
 * each frame. Flight stops at floorY, near a target object, or on contact with an obstacle or
 * target by tag. Throw records the start. Update then takes one of two paths: with a found target
 * object, updateTargetObj checks the 2D distance to it; otherwise, with a targetTag,
 * updateTargetTag acts on the bump ids set by OnCollisionEnter. Visited positions are kept in
 * posList so a target hit can be placed by raycasting along the path.
 */
using UnityEngine;
using System.Collections;
using System;

public class ObjectBallistic : ObjBase
{
    public Vector3 velocity = Vector3.zero;
    public float floorY;
    public string targetName;
    public string targetTag;
    public string obstacleTag;
    public string onObstacleMessage;
    public string onFloorMessage;
    public string onTargetMessage;
    public float timeRate = 10;
    public float g = 9.8f;
    public float targetRadius = 100.0f;
	public bool	startOnAwake = true;

	public Action		onFloorAction;
	public Action<int>	onTargetAction, onObstacleAction;

    private GameObject target;
    private Vector3 startPos;
    private ArrayList posList;
    private float startTime;
    private bool flying;
    private int obstacleBumpId;
    private int targetBumpId;
    private Rigidbody rigidBody;
    private RigidbodyConstraints constraints = new RigidbodyConstraints();

    // растчет координат Y для рисования траектории
    public static float calcY(Vector3 startPos, float x, Vector3 v, float g)
    {
        // A vertical throw never advances in x, so the start height is returned.
        if (v.x == 0) return startPos.y;
        float t = (x - startPos.x) / v.x;                               //x = startPos.x + ut
        // Start (0,0), v (2,4), g 10, x 2 gives t 1 and y = 4 - 5 = -1.
        float y = startPos.y + v.y * t - (g * Mathf.Pow(t, 2) / 2.0f);  //y = startPos.y + vt - gt^2/2
        return y;
    }

    // вычисление координат при летящем объекте
    public static Vector3 calcPos(Vector3 startPos, Vector3 v, float t, float g)
    {
        // t is trajectory time; the callers pass elapsed seconds multiplied by timeRate.
        float x = startPos.x + v.x * t;  //x = startPos.x + ut
        float y = startPos.y + v.y * t - (g * Mathf.Pow(t, 2) / 2.0f);  //y = startPos.y + vt - gt^2/2
        return new Vector3(x, y, startPos.z);
    }

    // вычисление максимальной дистанции полета при заданной скорости
    public static float calcMaxDist(Vector3 v, float yTo, float g)
    {
        // Solves g/2·t² - v.y·t + yTo = 0 for the later root, with yTo measured from the start
        // height. For v (3,10), g 10, yTo 0: t = 2 and the distance is 6. If the height cannot be
        // reached, Sqrt returns NaN.
        float a = g / 2, b = -v.y, c = yTo;
        float t = (-b + Mathf.Sqrt(Mathf.Pow(b, 2) - 4 * a * c)) / (2 * a);
        return v.x * t;
    }

    private void Start()
    {
        // Kept so that Enable can restore these constraints after Disable has cleared them.
        constraints = getRigidBody().constraints;

        if(startOnAwake)
            Throw();
    }
    private Rigidbody getRigidBody()
    {
        if (rigidBody == null)
        {
            rigidBody = gameObject.GetComponent<Rigidbody>();
        }
        return rigidBody;
    }

    /* снимает все ограничения и усыпляет тело, передает управление системе */
    public void Disable()
    {
        Debug.Log(name + " disabled");
        getRigidBody().constraints = RigidbodyConstraints.None;
        getRigidBody().Sleep();
    }

    /* система больше ничего не перетаскивает. включаем автоматику обратно */
    public void Enable()
    {
        Debug.Log(name + " enabled: " + constraints);
        getRigidBody().constraints = constraints;
        getRigidBody().WakeUp();
    }

    // бросить объект
    public void Throw()
    {
        // Bump ids from an earlier flight would otherwise end this flight on its first frame.
        obstacleBumpId = 0;
        targetBumpId = 0;
        // If no object has this name, target is null and Update uses the tag path.
        target = GameObject.Find(targetName);
        // Trajectory results are assigned to localPosition, so the start is taken in the same
        // space.
        startPos = transform.localPosition;
        startTime = Time.time;
        posList = new ArrayList();
        posList.Add(transform.position);
        flying = true;

        Enable();
    }

    // бросить объект в точку, задав время (dt, секунды)
    public void Throw(Vector3 target, float dt)
    {
        // Converts seconds to trajectory time and picks a velocity that reaches the point at that
        // time. From (0,0) to (10,0) with dt 1, timeRate 10 and g 9.8: dt becomes 10, dx 1, dy 49,
        // and y at t = 10 is 490 - 490 = 0.
        dt *= timeRate;
        Vector3 p = transform.position;
        float dx = (target.x - p.x) / dt;
        float dy = (target.y - p.y) / dt + g * dt / 2;
        velocity = new Vector3(dx, dy);
        Throw();
    }

    // бросить объект по имени (dt, секунды)
    public void Throw(GameObject target, float dt)
    {
        targetName = target.name;
        // Untagged is Unity's default tag; an untagged target leaves targetTag as it was.
        if (target.tag != "Untagged")
            targetTag = target.tag;
        Throw(target.transform.position, dt);
    }

    // обновить позицию, если целью является объект
    private void updateTargetObj()
    {
        float t = Time.time - startTime;
        transform.localPosition = calcPos(startPos, velocity, t * timeRate, g);

        // The floor test comes before the target test, so landing at the floor wins.
        if (transform.position.y <= floorY)
        {
            flying = false;
            SendMessage(onFloorMessage);
			if (onFloorAction!=null) {
				onFloorAction();
			}
        }
        else if (((Vector2)transform.position - (Vector2)target.transform.position).magnitude < targetRadius)
        {
            flying = false;
            SendMessage(onTargetMessage);
			if (onTargetAction!=null) {
				onTargetAction(target.GetInstanceID());
			}
        }
    }

    // определяет место касания цели между двумя точками
    // pos1 - начальная точка, pos2 - последняя точка
    private Vector3 findTargetCollision(Vector3 pos1, Vector3 pos2)
    {
		// Returns pos2 unchanged when no hit carries targetTag. Among several matching hits, the
		// last one in the returned array is kept.
		Vector3 pos = pos2;
        Vector3 v = pos2 - pos1;
        Ray ray = new Ray(pos1, v.normalized);
        RaycastHit[] hits = Physics.RaycastAll(ray, v.magnitude);
        if (hits != null)
        {
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.gameObject.tag == targetTag)
                {
					pos = hit.point;
                }
            }
        }
		return pos;
    }

    // определяет место касания цели по пройденной траектории
    private Vector3 findTargetCollision()
    {
        Vector3 pos = transform.position;

        // The thrown object's own collider is turned off so the rays cannot hit it.
        GetComponent<Collider>().enabled = false;
        if (posList != null && posList.Count>0)
        {
            // Stops at the first segment with a hit. The final segment runs from the last recorded
            // point to the current position.
            for (int i = 0; i < posList.Count && pos == transform.position; i++)
            {
                Vector3 pos1 = (Vector3)posList[i];
                Vector3 pos2 = transform.position;
                if (i < posList.Count - 1)
                {
                    pos2 = (Vector3)posList[i + 1];
                }
                Vector3 pos3 = findTargetCollision(pos1, pos2);
                // pos3 differs from pos2 only when a target hit was found on that segment.
                if (pos3 != pos2)
				{
					pos = pos3;
				}
            }
        }
        GetComponent<Collider>().enabled = true;
		return pos;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only the first obstacle is recorded; later collisions are ignored. Within one contact
        // list, an obstacle clears any target and ends the scan.
        if (obstacleBumpId == 0)
        {
            foreach (ContactPoint contact in collision.contacts)
            {
                GameObject obj = contact.otherCollider.gameObject;
                if (obj.tag == obstacleTag)
                {
                    obstacleBumpId = obj.GetInstanceID();
                    targetBumpId = 0;
                    break;
                }
                if (obj.tag == targetTag)
                {
                    targetBumpId = obj.GetInstanceID();
                }
            }
        }
    }

    // остановить бросок
    private void stopFly()
    {
        flying = false;
    }

    // обновить позицию, если целью является объект по имени/тегу
    private void updateTargetTag()
    {
        float t = Time.time - startTime;
        transform.localPosition = calcPos(startPos, velocity, t * timeRate, g);

        // Checked in the order floor, obstacle, target, so only one of the three messages is sent.
        if (transform.position.y <= floorY)
        {
            stopFly();
            SendMessage(onFloorMessage);
			if (onFloorAction!=null) {
				onFloorAction();
			}
        }
        else if (obstacleBumpId != 0)
        {
            stopFly();
            SendMessage(onObstacleMessage);
			if (onObstacleAction!=null) {
				onObstacleAction(obstacleBumpId);
			}
        }
        else if (targetBumpId != 0)
        {
            // если была цель перемещена, то крайняя точка меняется
			Vector3 pos = findTargetCollision();
			// Snaps the object back to where the path first touched the target instead of where it
			// overshot.
			transform.position = pos;
            stopFly();
            SendMessage(onTargetMessage);
			if (onTargetAction!=null) {
				onTargetAction(targetBumpId);
			}
        }
    }

    private void Update()
    {
        if (flying)
        {
            if (target != null)
            {
                updateTargetObj();
            } else if (targetTag!=null && targetTag.Length>0)
            {
                updateTargetTag();
            }

            // Positions are recorded only while flight continues, so the stopping point is not
            // added.
            if (flying)
                posList.Add(transform.position);
        }
    }
}
