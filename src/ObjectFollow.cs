using UnityEngine;

// объект, который следует за другим объектом:
// повторяет его вращение, сдвиг и меняет прозрачность по мере его смещения
public class ObjectFollow : ObjBase
{

    public string objectName;       // следовать за объектом с этим именем

    public float rotationRate = 1;   // вещи вращаются вместе
    public Vector3 moveRate = Vector3.one; // вещи двигаются вместе
    public Vector3 fadeRate = Vector3.zero; // исчезание в зависимости от смещения
    public bool local = true; // использовать локальные координаты


    /// <summary>
    /// This is the leader's position at Start. Movement and fade use the leader's offset from it.
    /// </summary>
    private Vector3 posToBase = Vector3.zero;
    private Vector3 basePos = Vector3.zero;
    private GameObject objTo;




    void Start()
    {
        basePos = transform.localPosition;
        objTo = GameObject.Find(objectName);
        // If no object has that name, Update does nothing for good.
        if (objTo != null)
        {
            posToBase = objToPos();
        }
    }

    // позиция наводимого объекта
    private Vector3 objToPos()
    {
        if (local)
        {
            return objTo.transform.localPosition;
        }
        return objTo.transform.position;
    }

    // установить прозрачность
    private void setAlfa(float a)
    {
        Color mColor = GetComponent<Renderer>().material.color;
        mColor.a = a;
        GetComponent<Renderer>().material.color = mColor;
    }

    // обновить исчезновение
    private void updateFade()
    {
        Vector3 d = objToPos() - posToBase;
        d.x *= fadeRate.x;
        d.y *= fadeRate.y;
        d.z *= fadeRate.z;
        // Alpha falls linearly with the weighted offset. For example, with fadeRate.x 0.01 and an
        // offset of 50, alpha becomes 0.5.
        float a = Mathf.Max(0, 1f - d.magnitude);
        setAlfa(a);
    }

    // обновить двигательную часть
    private void updatePos()
    {
        Vector3 d = objToPos() - posToBase;
        transform.localPosition = basePos + d.x * moveRate.x * Vector3.right+
            d.y*moveRate.y*Vector3.up+
            d.z*moveRate.z*Vector3.forward;
    }

    // обновить объект
    void Update()
    {
        if (objTo!=null)
        {
            if (rotationRate!= 0)
                transform.rotation = objTo.transform.rotation; // если включено вращение - вращаемся вместе с объектом
            if (moveRate.magnitude>0)
                updatePos();
            if (fadeRate.magnitude > 0)
                updateFade();
        }
    }
}
