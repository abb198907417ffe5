/*
 * Supplies a shared base component and static helpers for scene objects. These cover messaging
 * through a lazily created Root object or up the parent chain, audio playback throttled by a
 * static list of recently started clips, and freezing that cascades down the hierarchy. They also
 * cover name and instance-id searches, alpha and sprite redraw over whole subtrees, animation clip
 * registration and playback, and recursive deletion. The playAudio overloads end in the
 * parameterless playAudio, which reads and extends the static audioList, so every ObjBase in the
 * scene shares one throttle. Derived classes hook in through the empty virtual methods
 * CatchMessage, OnPause, onFreeze and onUnfreeze.
 */
using UnityEngine;
using System.Collections;

public class ObjBase : MonoBehaviour {

    /// <summary>
    /// Static switch checked by the playAudio overloads; while true none of them starts a sound.
    /// </summary>
    public static bool mute = false;

	/// <summary>
	/// Created on first need by initROOT and shared by all instances; SendMessageDown and
	/// SendMessageUp call initROOT themselves, so callers need no set-up order.
	/// </summary>
	public static GameObject Root;

    public static void initROOT(){
        if (Root == null) {
            Root = new GameObject("Root");
            Root.AddComponent<ROOT>();
        }
    }

    /// <summary>
    /// Null or empty messages are dropped before Root is created; otherwise the message is handed
    /// to the ROOT component's SendMessageDown.
    /// </summary>
    public static void SendMessageDown(string message){
        if (message != null && message.Length > 0) {
            if (Root == null) {
                initROOT();
            }

            ROOT rootScript = Root.GetComponent<ROOT>();
            rootScript.SendMessageDown(message);
        }            
    }    

    /// <summary>
    /// Same guard and lazy Root creation as SendMessageDown, but the message goes to ROOT's
    /// MessageManager instead.
    /// </summary>
    public static void SendMessageUp(string message){
        if (message != null && message.Length > 0) {
            if (Root == null) {
                initROOT();
            }

            ROOT rootScript = Root.GetComponent<ROOT>();
            rootScript.MessageManager(message);
        }            
    }    

    
    /// <summary>
    /// Shared throttle list: each entry records a clip and the Time.time it started; null when
    /// empty.
    /// </summary>
    private static AudioData[] audioList = null;

    /// <summary>
    /// Rebuilds audioList keeping only entries started at most 0.25 s ago, and sets it to null when
    /// none remain, so it only holds what was played in the last quarter second. Example: at
    /// Time.time 10.3 an entry started at 10.0 is dropped and one started at 10.1 stays.
    /// </summary>
    private static void CheckAudioList() {
        if (audioList != null) {
            System.Collections.ArrayList newList = new System.Collections.ArrayList();
            foreach (AudioData data in audioList) {
                if (Time.time - data.startTime <= 0.25f) {
                    newList.Add(data);
                }
            }
            if (newList.Count > 0) {
                audioList = new AudioData[newList.Count];
                for (int i = 0; i < newList.Count; i++) {
                    audioList[i] = (AudioData)newList[i];
                }
            } else {
                audioList = null;
            }
        }
    }

    /// <summary>
    /// Prunes first, then matches by clip name rather than reference, so two different clip assets
    /// with the same name count as the same sound. A null clip is never found.
    /// </summary>
    private static bool HasAudio(AudioClip clip) {
        CheckAudioList();
        if (audioList != null && clip != null) {
            foreach (AudioData data in audioList) {
                if (data.clip != null && data.clip.name == clip.name) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Appends by copying into an array one longer; playAudio calls this only after HasAudio
    /// returned false, so a name appears at most once per 0.25 s window.
    /// </summary>
    private static void AddAudio(AudioClip clip) {
        AudioData data = new AudioData();
        data.clip = clip;
        data.startTime = Time.time;
        if (audioList == null) {
            audioList = new AudioData[] { data };
        } else {
            AudioData[] newList = new AudioData[audioList.Length+1];
            audioList.CopyTo(newList, 0);
            newList[newList.Length-1] = data;
            audioList = newList;
        }
    }

    public bool ignoreFreeze = false;
    protected static bool hack = false;
    protected static bool phoophell = false;
    private bool free = false;
    protected bool frozen = false;
    protected bool isFlipped = false;

    private bool isFree(){
        return this.free;
    }
    
    public void flip(){
        flip(gameObject);
    }

    public bool flipped() {
        return isFlipped;
    }

    /// <summary>
    /// Mirrors by negating the local z scale and turning 180 degrees around the object's own up
    /// axis; calling it twice restores both, and isFlipped toggles in step.
    /// </summary>
    protected void flip(GameObject obj){
        Vector3 currentScale = obj.transform.localScale;

        obj.transform.localScale = new Vector3(currentScale.x, currentScale.y, -currentScale.z);
        obj.transform.Rotate(Vector3.up, 180f);

        isFlipped = !isFlipped;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so any element of clips can be
    /// chosen.
    /// </summary>
    public void playAudio(AudioClip[] clips){
        playAudio(clips[Random.Range(0,clips.Length)]);
    }

    public void playAudio(string clipName) {
        // Loads by path from a Resources folder; a missing or non-audio asset yields null and
        // nothing plays.
        AudioClip clip = Resources.Load(clipName) as AudioClip;
        if (clip != null) {
            playAudio(clip);
        }
    }

    protected AudioSource fx = null;

    /// <summary>
    /// Caches the AudioSource; if the object has none, one is added with playOnAwake off so it
    /// stays silent until Play is called.
    /// </summary>
    protected AudioSource GetAudioSource() {
        if (fx == null) {
            fx = GetComponent<AudioSource>();
        }
        if (fx == null) {
            fx = gameObject.AddComponent<AudioSource>();
            fx.playOnAwake = false;
        }
        return fx;
    }

    public void playAudio(AudioClip clip){
        if (clip != null && !mute) {
            // The clip is assigned to the source even when the throttle in playAudio() then skips
            // playback.
            GetAudioSource().clip = clip;
            playAudio();
        }
    }

    public void playAudio(){
        // Skips play when a clip of the same name was started by any ObjBase within the last 0.25
        // s. Otherwise it records the clip, turns doppler off and sets linear rolloff with a huge
        // max distance, so distance barely lowers the volume.
        if (GetAudioSource() != null && !mute && !HasAudio(GetAudioSource().clip)) {
            AddAudio(GetAudioSource().clip);
            GetAudioSource().dopplerLevel = 0f;
            GetAudioSource().rolloffMode = AudioRolloffMode.Linear;
            GetAudioSource().maxDistance = 1e+10f;
            GetAudioSource().Play();
        }
    }



    public static void PlayAudio(GameObject obj, AudioClip clip)
    {
        // Adds an ObjBase to obj when it has none, so any GameObject can play through the shared
        // throttle.
        ObjBase ob = obj.GetComponent<ObjBase>();
        if (ob == null)
        {
            ob = obj.AddComponent<ObjBase>();
        }
        ob.playAudio(clip);
    }

    /// <summary>
    /// Has the same signature as Component.SendMessage, which it hides: the string becomes the
    /// argument of MessageManager on this object and each ancestor, not a method name, and no error
    /// is raised when nothing receives it.
    /// </summary>
    public void SendMessage(string message){
        if (message != null && message.Length > 0) {
            SendMessageUpwards("MessageManager", message, SendMessageOptions.DontRequireReceiver);
        }
    }

    public GameObject[] findWithNameDeepSet(string findName){
        return findWithNameDeepSet(this.gameObject, findName);
    }

    /// <summary>
    /// Returns null rather than an empty array when nothing matches.
    /// </summary>
    public static GameObject[] findWithNameDeepSet(GameObject objParent, string findName){
        GameObject[] retvalue = null;
        System.Collections.ArrayList arr = findWithNameDeepArray(objParent, findName);
        if (arr != null && arr.Count > 0) {
            retvalue = new GameObject[arr.Count];
            for (int i = 0; i < arr.Count; i++) {
                retvalue[i] = (GameObject)arr[i];
            }
        }
        return retvalue;
    }

    /// <summary>
    /// Depth-first over children only; objParent itself is never tested. A matching child is added
    /// but not searched inside, so a match nested under another match is not returned.
    /// </summary>
    private static System.Collections.ArrayList findWithNameDeepArray(GameObject objParent, string findName){
        System.Collections.ArrayList retvalue = new System.Collections.ArrayList();
        for(int i=0;i<objParent.transform.childCount;i++){
            GameObject child = objParent.transform.GetChild(i).gameObject;
            if(child.name == findName){
                retvalue.Add(child);
            }else{
                System.Collections.ArrayList arr = findWithNameDeepArray(child, findName);
                if (arr != null && arr.Count > 0) {
                    for(int j=0;j<arr.Count;j++){
                        retvalue.Add(arr[j]);
                    }
                }
            }
        }
        return retvalue;
    }

    public GameObject findWithNameDeep(string findName){
        return findWithNameDeep(this.gameObject, findName);
    }

    /// <summary>
    /// Returns the first match in depth-first order; the loop condition stops once a branch returns
    /// non-null. objParent's own name is not compared.
    /// </summary>
    public static GameObject findWithNameDeep(GameObject objParent, string findName){
        GameObject retvalue = null;
        for(int i=0;i<objParent.transform.childCount && retvalue==null;i++){
            GameObject child = objParent.transform.GetChild(i).gameObject;
            if(child.name == findName){
                retvalue = child;
            }else{
                retvalue = findWithNameDeep(child, findName);
            }
        }
        return retvalue;
    }

    protected virtual void OnPause(bool pause){

    }

    protected virtual void CatchMessage(string message){

    }

    protected virtual void onFreeze(){

    }

    protected virtual void onUnfreeze(){

    }

    /// <summary>
    /// With ignoreFreeze set, this object does nothing, so descendants reached only through it stay
    /// unfrozen. Otherwise the flag and hook run before the children, and each ObjBase on each
    /// direct child freezes its own children in turn, so the cascade stops at a child with no
    /// ObjBase.
    /// </summary>
    public void freeze(){
        if (!ignoreFreeze) {
            frozen = true;
            onFreeze();
            if (transform.childCount > 0) {
                for (int i = 0; i < transform.childCount; i++) {
                    GameObject obj = transform.GetChild(i).gameObject;
                    if (obj != null) {
                        ObjBase[] obList = obj.GetComponents<ObjBase>();
                        if (obList != null && obList.Length > 0) {
                            foreach (ObjBase ob in obList) {
                                ob.freeze();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirror of freeze: same ignoreFreeze gate and cascade, with onUnfreeze run before the
    /// children.
    /// </summary>
    public void unfreeze(){
        if (!ignoreFreeze) {
            frozen = false;
            onUnfreeze();
            if (transform.childCount > 0) {
                for (int i = 0; i < transform.childCount; i++) {
                    GameObject obj = transform.GetChild(i).gameObject;
                    ObjBase[] obList = obj.GetComponents<ObjBase>();
                    if (obList != null && obList.Length > 0) {
                        foreach (ObjBase ob in obList) {
                            ob.unfreeze();
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Pairs arguments as key, value, key, value; Hash("x", 1, "y", 2) gives two entries. An odd
    /// count logs an error and returns null, and a repeated key makes Hashtable.Add throw.
    /// </summary>
    public static Hashtable Hash(params object[] args){
      Hashtable hashTable = new Hashtable(args.Length/2);
      if (args.Length %2 != 0) {
        Debug.LogError("Error: Hash requires an even number of arguments!");
        return null;
      }else {
        for (int i = 0; i < args.Length-1; i+=2) {
          hashTable.Add(args[i], args[i+1]);
        }
        return hashTable;
      }
    }

    /// <summary>
    /// Reverses the characters by repeated string concatenation.
    /// </summary>
    private static string invertString(string str){
        string retvalue = string.Empty;
        for (int i = 0; i < str.Length; i++){
            retvalue += str[str.Length - i-1];
        }
        return retvalue;
    }

    /// <summary>
    /// Groups digits in threes from the right: it reverses, inserts a space before every index
    /// divisible by 3, and reverses back. Example: 1234567 reverses to 7654321, becomes " 765 432
    /// 1", and returns "1 234 567 " with a trailing space.
    /// </summary>
    public static string intToString(int n){
        string retvalue = null;
        string str = n.ToString();
        str = invertString(str);

        for (int i = 0; i < str.Length; i++){

            if (i - Mathf.FloorToInt((i / 3)) * 3 == 0) {
                retvalue += " ";
            }
            retvalue += str[i];
        }

        retvalue = invertString(retvalue);

        return retvalue;

    }
    
    /// <summary>
    /// With a BoxCollider, only x and y of pos are tested against the collider centre and half
    /// size, used as world offsets without rotation, scale or z. Example: centre at origin and size
    /// (2,4) puts (0.9, 1.9) inside and (1.1, 0) outside. Without a collider, a ray from
    /// Camera.main through pos's screen point must hit this object first.
    /// </summary>
    public bool PointInRange(Vector3 pos){
        BoxCollider bc = GetComponent<BoxCollider>();
        if(bc != null){
            Vector3 point = transform.position + bc.center;
            if(Mathf.Abs(pos.x - point.x) <= bc.size.x / 2f && Mathf.Abs(pos.y - point.y) <= bc.size.y / 2f){
                return true;
            }
            return false;
        }
        
        Ray ray1 = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(pos));
        RaycastHit hit1;
        Physics.Raycast(ray1, out hit1);
        if(hit1.collider != null && hit1.collider.gameObject.GetInstanceID() == this.gameObject.GetInstanceID()){
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns this object's renderer alpha. Otherwise only the first child's branch is searched,
    /// because the loop returns on its first pass, and 1 is returned when that branch has no
    /// renderer.
    /// </summary>
    public static float GetAlpha(GameObject obj) {
        Renderer r = obj.GetComponent<Renderer>();
        if(r != null && r.material != null){
            return r.material.color.a;
        }
        if(obj.transform.childCount > 0){
            for(int i=0;i<obj.transform.childCount;i++){
                GameObject child = obj.transform.GetChild(i).gameObject;
                return GetAlpha(child);
            }
        }
        return 1f;
    }

    public float GetAlpha() {
        return GetAlpha(gameObject);
    }  

    /// <summary>
    /// Unlike GetAlpha, applies to this object and every descendant that has a renderer with a
    /// material.
    /// </summary>
    public static void SetAlpha(GameObject obj, float a) {
        Renderer r = obj.GetComponent<Renderer>();
        if(r != null && r.material != null){
            Color c = r.material.color;
            c.a = a;
            r.material.color = c;
        }
        if(obj.transform.childCount > 0){
            for(int i=0;i<obj.transform.childCount;i++){
                GameObject child = obj.transform.GetChild(i).gameObject;
                SetAlpha(child, a);
            }
        }
    }

    public void SetAlpha(float a) {
        SetAlpha(gameObject, a);
    }

    public void RedrawSprite() {
        RedrawSprite(gameObject);
    }

    /// <summary>
    /// On each object a SpriteTextureMap2D takes precedence over Sprite2D, so at most one Redraw
    /// runs per object, and the whole subtree is visited.
    /// </summary>
    public void RedrawSprite(GameObject obj) {
        SpriteTextureMap2D tm = obj.GetComponent<SpriteTextureMap2D>();
        if (tm != null) {
            tm.Redraw();
        } else {
            Sprite2D sp = obj.GetComponent<Sprite2D>();
            if (sp != null) {
                sp.Redraw();
            }
        }
        if (obj.transform.childCount > 0) {
            for (int i = 0; i < obj.transform.childCount; i++) {
                GameObject child = obj.transform.GetChild(i).gameObject;
                RedrawSprite(child);
            }
        }
    }

    /// <summary>
    /// One entry per clips array seen by playAnimation(ref), holding that array's Randomizer so its
    /// state persists between calls.
    /// </summary>
    private AnimationData[] animDataList = null;

    /// <summary>
    /// Matches by array reference, not contents, so an equal but separate array gets its own entry.
    /// </summary>
    private AnimationData getAnimData(ref AnimationClip[] clips) {
        if (animDataList != null) {
            foreach (AnimationData d in animDataList) {
                if (clips == d.clips) {
                    return d;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Looks up or creates the Randomizer for this array, appending a new entry by copying into a
    /// longer array. It then takes an index from the Randomizer and plays that clip, adding an
    /// Animation component when the object has none.
    /// </summary>
    public void playAnimation(ref AnimationClip[] clips) {
        Randomizer rnd = null;
        if (animDataList != null) {
            AnimationData data = getAnimData(ref clips);
            if (data != null) {
                rnd = data.rnd;
            } else {
                rnd = new Randomizer(clips.Length);
                data = new AnimationData();
                data.clips = clips;
                data.rnd = rnd;
                AnimationData[] newAnimDataList = new AnimationData[animDataList.Length + 1];
                animDataList.CopyTo(newAnimDataList, 0);
                newAnimDataList[newAnimDataList.Length-1] = data;
                animDataList = newAnimDataList;
            }
        } else {
            rnd = new Randomizer(clips.Length);
            animDataList = new AnimationData[] { new AnimationData() { clips = clips, rnd = rnd } };
        }
        AnimationClip clip = clips[rnd.GetRandom()];
        Animation anime = GetComponent<Animation>();
        if (anime == null) {
            anime = gameObject.AddComponent<Animation>();
        }
        PlayAnimation(anime, clip);
    }

    public void playAnimation(AnimationClip clip) {
        Animation anime = GetComponent<Animation>();
        if (anime == null) {
            anime = gameObject.AddComponent<Animation>();
        }
        PlayAnimation(anime, clip);
    }

    public int getChildCount() {
        return GetChildCount(gameObject);
    }

    /// <summary>
    /// Returns null rather than an empty list when there are no children.
    /// </summary>
    public static System.Collections.Generic.List<GameObject> GetChildsList(GameObject objParent) {
        System.Collections.Generic.List<GameObject> lst = null;
        if (objParent.transform.childCount > 0) {
            lst = new System.Collections.Generic.List<GameObject>();
            for (int i = 0; i < objParent.transform.childCount; i++) {
                lst.Add(objParent.transform.GetChild(i).gameObject);
            }
        }
        return lst;
    }

    public System.Collections.Generic.List<GameObject> GetChildsList() {
        return GetChildsList(gameObject);
    }

    public GameObject[] GetChilds() {
        System.Collections.Generic.List<GameObject> lst = GetChildsList();
        if (lst != null) {
            return lst.ToArray();
        }
        return null;
    }

    public void delete() {
        Delete(gameObject);
    }

    /// <summary>
    /// Children are destroyed first, from the last index down, so each immediate removal does not
    /// shift indices still to be visited. Both the instance mesh and the shared mesh are cleared
    /// and destroyed before the object itself.
    /// </summary>
    private static void deleteObj(GameObject gameObj) {
        for (int i = gameObj.transform.childCount - 1; i >= 0; i--) {
            GameObject child = gameObj.transform.GetChild(i).gameObject;
            deleteObj(child);
        }
        MeshFilter mesh = gameObj.GetComponent<MeshFilter>();
        if (mesh != null) {
            if (mesh.mesh != null) {
                mesh.mesh.Clear();
                DestroyImmediate(mesh.mesh);
            }
            if (mesh.sharedMesh != null) {
                mesh.sharedMesh.Clear();
                DestroyImmediate(mesh.sharedMesh);
            }
        }
        DestroyImmediate(gameObj);
        if (mesh != null) {
            DestroyImmediate(mesh);
        }
    }

    public static void Delete(GameObject obj) {
        if(obj != null){
            deleteObj(obj);
        }
    }

    protected void Delete() {
        Delete(this.gameObject);
    }

    /// <summary>
    /// Counts every descendant, not only direct children. Two children, one with three children of
    /// its own, give 2 + 3 = 5; null gives 0.
    /// </summary>
    public static int GetChildCount(GameObject obj) {
        if (obj == null) return 0;
        int n = obj.transform.childCount;
        for (int i = 0; i < obj.transform.childCount; i++) {
            n += GetChildCount(obj.transform.GetChild(i).gameObject);
        }
        return n;
    }

    /// <summary>
    /// Finds the first descendant named containerName and lists its direct children; null when it
    /// is absent or has no children.
    /// </summary>
    public static System.Collections.Generic.List<GameObject> GetChildsList(GameObject parentObj, string containerName) {
        GameObject containerObj = findWithNameDeep(parentObj, containerName);
        if (containerObj != null && containerObj.transform.childCount > 0) {
            System.Collections.Generic.List<GameObject> lst = new System.Collections.Generic.List<GameObject>();
            for (int i = 0; i < containerObj.transform.childCount; i++) {
                lst.Add(containerObj.transform.GetChild(i).gameObject);
            }
            return lst;
        }
        return null;
    }

    public static GameObject[] GetChilds(GameObject parentObj) {
        System.Collections.Generic.List<GameObject> lst = GetChildsList(parentObj);
        if (lst != null) {
            return lst.ToArray();
        }
        return null;
    }

    public static GameObject[] GetChilds(GameObject parentObj, string containerName) {
        System.Collections.Generic.List<GameObject> lst = GetChildsList(parentObj, containerName);
        if (lst != null) {
            return lst.ToArray();
        }
        return null;
    }

    /// <summary>
    /// Registers the clip under its name only if no clip of that name is on the component, then
    /// makes it the default. A different clip with an already registered name is not added, and the
    /// registered one is used.
    /// </summary>
    public static void SetAnimation(Animation anime, AnimationClip clip) {
        if (anime != null && clip != null) {
            if (anime.GetClip(clip.name) == null) {
                anime.AddClip(clip, clip.name);
            }
            anime.clip = anime.GetClip(clip.name);
        }
    }

    /// <summary>
    /// A positive duration sets speed to clip length divided by duration, so a 2 s clip with
    /// duration 0.5 plays at speed 4. Zero or negative leaves the current speed.
    /// </summary>
    public static void PlayAnimation(Animation anime, AnimationClip clip, float duration) {
        if (anime != null && clip != null) {
            if (anime.GetClip(clip.name) == null) {
                anime.AddClip(clip, clip.name);
            }
            anime.clip = anime.GetClip(clip.name);
            if (duration > 0f) {
                SetAnimationSpeed(anime, anime.clip.length / duration);
            }
            anime.Play();
        }
    }

    public static void PlayAnimation(Animation anime, AnimationClip clip) {
        PlayAnimation(anime, clip, -1f);
    }

    /// <summary>
    /// Changes only the AnimationState of the component's default clip.
    /// </summary>
    public static void SetAnimationSpeed(Animation anime, float speed) {
        if (anime != null && anime.clip != null) {
            AnimationState curAnimLayer = anime[anime.clip.name];
            if (curAnimLayer != null) {
                curAnimLayer.speed = speed;
            }
        }
    }

    /// <summary>
    /// Tests objParent first, then its children depth-first, stopping at the first match.
    /// </summary>
    public static GameObject findObjectById(GameObject objParent, int id){
        if (objParent.GetInstanceID() == id) {
            return objParent;
        }
        GameObject retvalue = null;
        if (objParent.transform.childCount > 0){
            for(int i=0;i<objParent.transform.childCount && retvalue==null;i++){
                retvalue = findObjectById(objParent.transform.GetChild(i).gameObject, id);
            }
        }
        return retvalue;
    }

    public static GameObject findObjectById(GameObject[] objs, int id){
        if (objs != null) {
            foreach (GameObject obj in objs) {
                if (obj != null && obj.GetInstanceID() == id) {
                    return obj;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Each element is cast to GameObject, so an element of another type throws
    /// InvalidCastException.
    /// </summary>
    public static GameObject findObjectById(System.Collections.ArrayList objs, int id){
        if (objs != null && objs.Count > 0)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                GameObject obj = (GameObject)objs[i];
                if (obj != null && obj.GetInstanceID() == id)
                {
                    return obj;
                }
            }
        }
        return null;
    }
    
}
