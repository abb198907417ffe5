/*
 * Builds a hanging chain in Awake. Links loaded from Resources alternate between two prefab names,
 * and each one is placed chainDistance below the previous link and parented to it. The object's
 * last existing child is then set below the final link and joined to it. Awake uses initChains,
 * which links consecutive links with HingeJoints turning about z and freezes the first link's
 * position so the chain hangs from it. initChains2, setRigidBody and connectObjects form another
 * build that adds FixedJoints; Awake does not call it.
 */
using UnityEngine;
using System.Collections;

public class ObjectChains : ObjBase {
    public int chainsNumber = 3;
    public float chainMass = 0.01f;
    public float chainDistance = 10;
    public string chainName1 = "chain1";
    public string chainName2 = "chain2";

    private GameObject coreObject;
    private GameObject chainLast;
    private ArrayList chains = new ArrayList();

    // вариант 1. без жесткой связи (низкая жесткость конструкции)
    private void initChains()
    {
        // Starting from this object, the first link joins this object's HingeJoint if it has one.
        chainLast = gameObject;
        for (int i = 0; i < chainsNumber; i++)
        {
            Vector3 pos = chainLast.transform.position; // куда
            int dir = -1;                               // вниз
            // Each link sits lower in world y than the one before: three links from y 0 with
            // distance 10 land at -10, -20 and -30.
            pos.y += dir * chainDistance;
            Quaternion rot = chainLast.transform.rotation;
            string name = chainName2;                   // нечетные начинаются со второго
            // i/2 is integer division, so i - 2*(i/2) is 0 for even i: links 0 and 2 use
            // chainName1, and links 1 and 3 use chainName2.
            if (i - 2 * Mathf.Floor(i / 2) == 0)        // четные начинаются с первого 
                name = chainName1;
            GameObject obj = Instantiate(Resources.Load(name), pos, rot) as GameObject;
            // Nesting each link under the previous one makes every link a deeper child.
            obj.transform.parent = chainLast.transform;
            // The hinge is added now so the next link, or the core object, can be connected to it.
            obj.gameObject.AddComponent<HingeJoint>();
            // The prefab must carry a Rigidbody, since one is fetched here but not added. Links
            // may only turn about z and stay in their plane.
            obj.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX |
                                                         RigidbodyConstraints.FreezeRotationY |
                                                         RigidbodyConstraints.FreezePositionZ;
            // The first link is fixed in position and becomes the anchor, but it can still turn
            // about z.
            if (i == 0)
                obj.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX |
                                                             RigidbodyConstraints.FreezePositionY |
                                                             RigidbodyConstraints.FreezeRotationX |
                                                             RigidbodyConstraints.FreezeRotationY |
                                                             RigidbodyConstraints.FreezePositionZ;
            obj.GetComponent<Rigidbody>().mass = chainMass;
            obj.GetComponent<Rigidbody>().useGravity = true;
            // The previous link's hinge is connected to this link's body, anchored at this link's
            // position relative to the previous link, and turns about z.
            if (chainLast.GetComponent<HingeJoint>() != null)
            {
                HingeJoint hj = chainLast.GetComponent<HingeJoint>();
                hj.connectedBody = obj.GetComponent<Rigidbody>();
                pos = obj.transform.localPosition;
                hj.anchor = obj.transform.localPosition;
                hj.axis = new Vector3(0, 0, 1);
            }
            chainLast = obj;
            chains.Add(obj);
        }
    }

    // вариант 2. высокая жесткость конструкции. вначале идет визуальная версия квадратиков без физики. жесткие связи ставятся
    // между всеми тремя компонентами, что ввиду деления на разные части ведет к обнуляющему: чем больше звеньев, тем больше
    // изгибается конструкция, аналогично добавлению воздуха. более эффективный бы сделать усиленные звенья (обычные - хрупковаты
    // на анимации падения), которые являлись бы опорой нескольким звеньям
    private void initChains2() {
        chainLast = gameObject;
        for (int i = 0; i < chainsNumber; i++)
        {
            Vector3 pos = chainLast.transform.position;
            pos.y -= chainDistance;
            Quaternion rot = chainLast.transform.rotation;
            string name = chainName2;
            if (i - 2 * Mathf.Floor(i / 2) == 0)
                name = chainName1;
            GameObject obj = Instantiate(Resources.Load(name), pos, rot) as GameObject;
            obj.transform.parent = chainLast.transform;
            obj.gameObject.AddComponent<FixedJoint>();
            setRigidBody(obj, chainMass, i);
            connectObjects(chainLast, obj);
            chainLast = obj;
            chains.Add(obj);
        }
    }

    // для указанного объекта создает физическое тело. разные виды используются
    private void setRigidBody(GameObject obj, float mass, int zeroIndex)
    {
        // A Rigidbody is added only when the object has none.
        if(obj.GetComponent<Rigidbody>()==null)
            obj.AddComponent<Rigidbody>();
        Rigidbody body = obj.GetComponent<Rigidbody>();
        body.constraints = RigidbodyConstraints.FreezeRotationX |
                            RigidbodyConstraints.FreezeRotationY |
                            RigidbodyConstraints.FreezePositionZ;
        // Index 0 freezes everything and makes an anchor; AttachCoreObject passes 1 so the core
        // can swing.
        if (zeroIndex == 0)
            body.constraints = RigidbodyConstraints.FreezePositionX |
                                RigidbodyConstraints.FreezePositionY |
                                RigidbodyConstraints.FreezeRotationX |
                                RigidbodyConstraints.FreezeRotationY |
                                RigidbodyConstraints.FreezeRotationZ |
                                RigidbodyConstraints.FreezePositionZ;
        body.mass = mass;
        body.useGravity = true;
    }

    // устанавливает жесткую связь между указанными объектами
    // mainObj (с телом) body - составная часть
    private void connectObjects(GameObject mainObj, GameObject slaveObj)
    {
        // Only a HingeJoint gets connected; an object with any other joint is left unconnected.
        if (mainObj.GetComponent<HingeJoint>() != null)
        {
            HingeJoint hj = mainObj.GetComponent<HingeJoint>();
            hj.connectedBody = slaveObj.GetComponent<Rigidbody>();
            hj.anchor = slaveObj.transform.localPosition;
            hj.axis = new Vector3(0, 0, 1);
        }
    }

    // helper: ставит координаты
    private void AttachCoreObject()
    {
        // Needs at least one link; with chainsNumber 0 the index is -1 and the lookup throws.
        GameObject obj = (GameObject)chains[chains.Count - 1];
        Vector3 pos = obj.transform.position;
        // Places the core one link size below the last link: a link at y -30 with height 10 puts
        // the core at y -40.
        coreObject.transform.position = new Vector3(pos.x, pos.y - getObjSize(obj).y, pos.z);
        if(coreObject.GetComponent<Rigidbody>()==null)
            setRigidBody(coreObject, chainMass, 1);
        // Uses the hinge that initChains added to the last link.
        obj.GetComponent<HingeJoint>().connectedBody = coreObject.GetComponent<Rigidbody>();
    }

    // поучение последнего объекта в цепи
    private GameObject getCoreObject()
    {
        // Needs at least one child. Whichever child is last at the time of the call is taken.
        return transform.GetChild(transform.childCount-1).gameObject;
    }

    // helper: для объекта получает его размер в единицах uGUI
    private Vector2 getObjSize(GameObject obj)
    {
        // Falls back to the scale when the object has no Sprite2D.
        Vector3 scale = obj.transform.localScale;
        Vector2 size = new Vector2(scale.x, scale.y);
        Sprite2D spr = obj.GetComponent<Sprite2D>();
        if (spr != null)
        {
            size = spr.Size;
        }
        return size;
    }

	void Awake() {
        // Must run before initChains, because the first new link becomes a child of this object
        // and would then be taken as the core.
        coreObject = getCoreObject();
        print(coreObject.ToString());
        initChains();
        AttachCoreObject();

	
	}
	
	void Update() {
		
	}
}
