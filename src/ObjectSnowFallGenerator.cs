/*
 * Spawns short-lived falling items from prototypes. Start turns each child into a hidden
 * prototype. A tap, limited to once per generationDelay seconds, clones itemsNumber random
 * prototypes at random spots inside range around this object and scales each randomly. Each clone
 * is tweened with iTween along moveVector over a random duration, and the callback deletes it when
 * the tween ends. Taps are enabled by activateOnTap when messageToStart arrives.
 */
using UnityEngine;

public class ObjectSnowFallGenerator : TouchObject {

    public int itemsNumber = 5;
    public float scaleMin = 0.75f;
    public float scaleMax = 1.25f;
    public Vector3 moveVector = Vector3.zero;
    public Vector3 scaleTo = Vector3.one;
    public float moveTimeMin = 0.75f;
    public float moveTimeMax = 1.25f;
    public float generationDelay = 1;
    public Vector2 range;

    public bool startOnAwake;
    public string messageToStart;

    private GameObject[] protos;
    private float lastGenerateTime;


    void Start () {
        protos = new GameObject[transform.childCount];
        // Starting one delay in the past lets the very first tap pass the rate check immediately.
        lastGenerateTime = -generationDelay;

        for (int i = 0; i < transform.childCount; i++) {
            protos[i] = transform.GetChild(i).gameObject;
            protos[i].SetActive(false);
        }
	}

    private void generate(int count) {
        for (int i = 0; i < count; i++) {
            generate();
        }
    }

    private void generate() {
        GameObject p = protos[Random.Range(0, protos.Length)];
        // The prototype is activated only for the moment of cloning, so the clone comes out active
        // while the prototype stays hidden.
        p.SetActive(true);

        GameObject obj = (GameObject) Instantiate(p);
        obj.transform.parent = transform;  
        // Assigned in world space after parenting, so the random spot is relative to the
        // generator's world position.
        obj.transform.position = getRandomPos();
        obj.transform.localScale *= Random.Range(scaleMin, scaleMax);

        float mt = Random.Range(moveTimeMin, moveTimeMax);
        // The target is the clone's local position plus moveVector; the oncomplete hook calls
        // onMoveComplete on this generator with the clone as its argument.
        iTween.MoveTo(obj, iTween.Hash("position", obj.transform.localPosition + moveVector, "time" , mt, "easetype", "linear", "islocal", true, 
                                       "oncomplete", "onMoveComplete", "oncompletetarget", this.gameObject, "oncompleteparams", obj));
        p.SetActive(false);
    }

    private Vector3 getRandomPos() {
        // range is the full width and height of the spawn area, for example range.x 4 gives
        // offsets from -2 to 2.
        float rx = Random.Range(-range.x / 2, range.x / 2);
        float ry = Random.Range(-range.y / 2, range.y / 2);

        return transform.position + new Vector3(rx, ry, 0);
    }

    private void onMoveComplete(GameObject obj) {
        Delete(obj);
    }

    protected override void onTapAction() {
        if (Time.time - lastGenerateTime >= generationDelay) {
            generate(itemsNumber);
            lastGenerateTime = Time.time;
        }
    }

    protected override void CatchMessage(string message) {
        if (message == messageToStart) {
            activateOnTap();
        }
    }
}
