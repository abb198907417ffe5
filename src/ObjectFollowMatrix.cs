using UnityEngine;

// объект, который следует за другим объектом:
// смещение ведущего объекта пересчитывается через матрицу
public class ObjectFollowMatrix : ObjBase
{
    public string objectName;       // следовать за объектом с этим именем


    public float rotationRate = 1;   // вещи вращаются вместе
    public Matrix4x4 moveMatrix=new Matrix4x4(); // вещи двигаются вместе
    public Vector3 fadeRate = Vector3.zero; // исчезание в зависимости от смещения

    private Vector3 basePos = Vector3.zero;
    private Vector3 basePosFollow = Vector3.zero;
    private GameObject objFolowTo;

    void Start()
    {
        objFolowTo = GameObject.Find(objectName);
        // Both offsets are taken at Start. Later moves are deltas from these bases.
        basePosFollow = objFolowTo.transform.localPosition;

        basePos = transform.localPosition;
   }

    void Update()
    {
        if (objFolowTo!= null)
        {
            Vector3 d = objFolowTo.transform.localPosition -basePosFollow;

            // Only the upper-left 3x3 of the matrix is used, so translation terms are ignored.
            Vector4 r1 = moveMatrix.GetRow(0);
            Vector4 r2 = moveMatrix.GetRow(1);
            Vector4 r3 = moveMatrix.GetRow(2);

            Vector3 d1=new Vector3(
                d.x*r1.x+d.y*r1.y+d.z*r1.z,
                d.x*r2.x+d.y*r2.y+d.z*r2.z,
                d.x*r3.x+d.y*r3.y+d.z*r3.z);
    
            transform.localPosition = basePos + d1;
        }
    }
}
