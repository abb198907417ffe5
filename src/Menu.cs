/*
 * Base behaviour of a popup menu that slides in, waits for a button, and slides out before running
 * what the button chose. Activate drops the CONTENT child from 1000 units above and fades in bg;
 * when the slide ends, GoMenu wires the standard buttons and calls Go. A button handler only
 * records a message or action and sets toKill. The next Update calls Close, whose fade ends in
 * Kill, which sends the message, runs the action, reopens onKillUnhide and then hides or deletes
 * the menu. Subclasses extend it through init, onActivate, Go, Update_This and CatchMessage_This.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Xml.Serialization;


public class Menu : MenuClass {
	public const string MESSAGE_OPEN="MENU_MESSAGE_OPEN";
	public const string MESSAGE_START="MENU_MESSAGE_START";
	public const string MESSAGE_REPLAY="MENU_MESSAGE_REPLAY";
	public const string MESSAGE_NEXT="MENU_MESSAGE_NEXT";
	public const string MESSAGE_EXIT="MENU_MESSAGE_EXIT";
	public const string MESSAGE_MAIN="MENU_MESSAGE_MAIN";

	public AudioClip onOpenSound;
	public AudioClip onCloseSound;
	/// <summary>
	/// When true, Kill only deactivates the menu so it can be activated again; otherwise it is
	/// deleted.
	/// </summary>
	public bool hideble=false;
	/// <summary>
	/// Menu to activate once this one finishes closing.
	/// </summary>
	public GameObject onKillUnhide=null;
    /// <summary>
    /// Messages that make this menu close when CatchMessage receives them.
    /// </summary>
    protected System.Collections.ArrayList messagesToClose = new System.Collections.ArrayList();


    /// <summary>
    /// Set by button handlers; Update turns it into a single Close call.
    /// </summary>
    protected bool toKill=false;
    protected string onKillMessage = null;
    protected System.Action onKillAction = null;
    GameObject content=null;
    GameObject bg = null;
	Sprite2D bgSprite=null;
    /// <summary>
    /// Alpha of bg as laid out in the scene, restored by the fade-in after Activate sets it to
    /// zero.
    /// </summary>
    float bgAlfa = 1.0f;
	AudioSource audioSource=null;
	public float moveTime=1.0f;

    /// <summary>
    /// Queue of clips from PlayAudioSet, played one after another from Update.
    /// </summary>
    AudioSource clipPlaySource = null;
    AudioClip[] clipPlaySet = null;
       

    /// <summary>
    /// Requires CONTENT and bg children and a Sprite2D on bg. The alpha is cached here, before any
    /// fade changes it.
    /// </summary>
    void Awake()
    {                 
		content = findWithNameDeep ("CONTENT");
		bg = findWithNameDeep ("bg");
		bgSprite = bg.GetComponent<Sprite2D> ();
		bgAlfa = bgSprite.getAlfa ();
		audioSource = GetComponent<AudioSource> ();
    }

	protected virtual void init()
	{
	}
	protected virtual void onActivate()
	{
	}

    void Start()
    {
		init ();
		// Close buttons are wired here at Start, so they work during the slide-in, unlike the
		// buttons wired in GoMenu.
		GameObject[] buttonsClose = findWithNameDeepSet ("button-close");
		if (buttonsClose != null) {
			foreach (GameObject buttonClose in buttonsClose) {
				TouchObject to = buttonClose.GetComponent<TouchObject> ();
				to.onTapActionExtern = onClose;    
			}
		}
            
    }

	bool pauseHeld=false;
	/// <summary>
	/// Every open menu holds one pause count, released only once even when Kill releases it
	/// before deleting.
	/// </summary>
	void OnEnable()
	{
		Game.pauseCount++;
		pauseHeld = true;
	}
	void OnDisable()
	{
		if (pauseHeld)
			Game.pauseCount  = Mathf.Max(0, Game.pauseCount-1);
		pauseHeld = false;
	}

	public void SetOnKillAction(Action onKillAction)
	{
		this.onKillAction = onKillAction;
	}

    public void Activate()
    {
        gameObject.SetActive(true);


        // Starts 1000 units above and tweens to the local origin; GoMenu runs when the tween
        // completes.
        content.transform.localPosition = Vector3.up * 1000.0f;
        Hashtable args = iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.7f*moveTime, "easetype", "linear",
            "oncompletetarget", gameObject, "oncomplete", "GoMenu");
        iTween.MoveTo(content, args);
		bgSprite.setAlfa(0.0f);
		iTween.FadeTo(bg, bgAlfa, 0.3f * moveTime);

		playAudio (onOpenSound);

		onActivate ();

    }
	/// <summary>
	/// Runs after the slide-in, so these buttons act only once the menu is in place. Each Activate
	/// assigns the actions again, replacing rather than adding handlers.
	/// </summary>
	void GoMenu()
	{
		attachTapAction ("button-replay", onReplay);
		attachTapAction ("button-exit", onExit);
		attachTapAction ("button-back", onBack);
		attachTapAction ("button-next", onNext);
		attachTapAction ("button-menu", onMain);
		attachTapAction ("button-start", onStart);
		Go ();
	}
	protected virtual void Go()
	{
	}

    /// <summary>
    /// Only stores the queue. Update starts each clip once this menu's own sound and the previous
    /// clip have stopped.
    /// </summary>
    public void PlayAudioSet(AudioSource audioSource, AudioClip[] clips)
    {
        clipPlaySource = audioSource;
        clipPlaySet = clips;
    }
	/// <summary>
	/// Plays the head of the queue and keeps the rest: [a, b, c] plays a and leaves [b, c]. After
	/// the last clip, both queue and source are cleared, which stops Update from calling this
	/// again.
	/// </summary>
	private void playClipPlaySet()
    {
        if (clipPlaySet != null && clipPlaySource != null)
        {
            clipPlaySource.clip = clipPlaySet[0];
            clipPlaySource.Play();
            Debug.Log("playClipPlaySet " + clipPlaySource.clip.name);


            if (clipPlaySet.Length > 1)
            {
                AudioClip[] sa = new AudioClip[clipPlaySet.Length - 1];
                for (int k = 0; k < sa.Length; k++)
                    sa[k] = clipPlaySet[k + 1];
                clipPlaySet = sa;
            }
            else
            {
                clipPlaySet = null;
                clipPlaySource = null;
            }
        }


    }

    public void Close()
    {
        // Cleared first so that Update, which calls Close while toKill is set, does not restart
        // the close tweens on every frame.
        toKill = false; 
        Hashtable args = iTween.Hash("position", Vector3.up * 1000.0f, "islocal", true, "time", .5f * moveTime, "easetype", "linear");
        iTween.MoveTo(content, args);
        // The bg fade is the longer tween (0.7 against 0.5 of moveTime), so Kill runs only after
        // the content has also left.
        iTween.FadeTo(bg, iTween.Hash("amount", 0, "time",0.7f*moveTime,"easetype", "linear",
            "oncompletetarget", gameObject, "oncomplete", "Kill"));
		playAudio (onCloseSound);
    }

    void Kill()
    {        
        toKill = false;

        // The message is sent before the action runs. Both are cleared afterwards so a hideable
        // menu that is reused does not repeat them.
        if (onKillMessage != null)
            SendMessage(onKillMessage);
		if (onKillAction != null)
			onKillAction ();
		onKillMessage = null;
		onKillAction = null;

		// The chained menu is activated before this one is hidden or deleted, then cleared so it
		// opens only once.
		if (onKillUnhide != null)
			onKillUnhide.GetComponent<Menu> ().Activate ();
		onKillUnhide = null;

		if (hideble)
			gameObject.SetActive (false);
		else {
			// Delete is called directly, so the pause count is released here first; the OnDisable
			// that follows does not release it again.
			OnDisable ();
			Delete ();
		}
    }

    protected virtual void Update_This()
    {
    }
	
	// Update is called once per frame
	void Update () {
		
		if (toKill == true) {

			Close ();

		} else {
			checkAndroidButtons ();
			// Queued clips wait while this menu's own AudioSource is playing.
			if (audioSource == null || !audioSource.isPlaying)
            {
                if (clipPlaySource != null && !clipPlaySource.isPlaying)
                    playClipPlaySet();
            }

            Update_This();
		}
	}

    public static GameObject[] attachTapAction(GameObject objParent, string objName, Action action)
    {
        GameObject[] objs = ObjBase.findWithNameDeepSet(objParent, objName);
        if (objs != null)
        {
            foreach (GameObject obj in objs)
                attachTapAction(obj, action);
        }
        return objs;
    }

    /// <summary>
    /// Unlike the protected overload, this sets the action only when a TouchObject is already
    /// present. It still adds a BoxCollider when there is no collider.
    /// </summary>
    public static void attachTapAction(GameObject obj, Action action)
    {
        if (obj != null)
        {
            TouchObject to = obj.GetComponent<TouchObject>();
            if (to != null)
                to.onTapActionExtern = action;
            if (obj.GetComponent<Collider>()==null)
            obj.AddComponent<BoxCollider>();
        }
    }

    /// <summary>
    /// Adds a TouchObject and a BoxCollider where missing, so every matching child becomes
    /// tappable.
    /// </summary>
    protected GameObject[] attachTapAction(string objName, Action action)
    {
        GameObject[] objs = findWithNameDeepSet(objName);
        if (objs != null)
        {
            foreach (GameObject obj in objs)
            {
                TouchObject to = obj.GetComponent<TouchObject>();
                if (to == null)
                    to = obj.AddComponent<TouchObject>();


                if (obj.GetComponent<Collider>() == null)
                    obj.AddComponent<BoxCollider>();

                to.onTapActionExtern = action;
            }
        }
        return objs;
    }

    protected GameObject[] attachTouchAction(string objName, Action action)
    {
        return AttachTouchAction(gameObject, objName, action);
    }

    public static GameObject AttachTouchAction(GameObject obj, Action action)
    {
        TouchObject to = obj.GetComponent<TouchObject>();
		if (to != null)
		    {
			to.onTouchActionExtern = action;
		    }
		return obj;
    }

    public static GameObject[] AttachTouchAction(GameObject objParent, string objName, Action action)
    {
        GameObject[] objs = ObjBase.findWithNameDeepSet(objParent, objName);
        if (objs != null)
        {
            foreach (GameObject obj in objs)
                AttachTouchAction(obj, action);
        }
        return objs;
    }

    /// <summary>
    /// Button handlers only set toKill and a message or action; the closing itself happens in the
    /// next Update.
    /// </summary>
    protected virtual void onClose()
    {
        toKill=true;
    }
    void openBuyMenu()
    {
    }
    void openBankMenu()
    {
    }
    void openSettings()
    {
    }
    protected virtual void onMain()
    {
		onKillMessage = MESSAGE_MAIN;
		toKill = true;
    }
    protected virtual void onReplay()
    {
        onKillMessage = MESSAGE_REPLAY;
        toKill = true;
    }
    protected virtual void onStart()
    {
        onKillMessage = MESSAGE_START;
        toKill = true;
    }
    protected virtual void onExit()
    {
        onKillMessage = MESSAGE_EXIT;
        toKill = true;
    }
    /// <summary>
    /// Closes without a message or action of its own, so only onKillUnhide and any action already
    /// set run.
    /// </summary>
    protected virtual void onBack()
    {
        toKill = true;
    }

    protected virtual void onNext()
    {
        onKillMessage = MESSAGE_NEXT;
        toKill = true;
    }
    void onBank()
    {
        onKillAction = openBankMenu;
        toKill = true;
    }
    void onSettings()
    {
        onKillAction = openSettings;
        toKill = true;
    }
    void OnDestroy()
    {
    }

    protected virtual void onAndroidHome()
    {
        Debug.Log("Menu.onAndroidHome");
    }
    /// <summary>
    /// By default the Escape key behaves like the main-menu button.
    /// </summary>
    protected virtual void onAndroidEscape()
    {
        Debug.Log("Menu.onAndroidEscape");
        onMain();
    }
    protected virtual void onAndroidMenu()
    {
        Debug.Log("Menu.onAndroidMenu");
    }

    void checkAndroidButtons()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            onAndroidEscape();
        }
        if (Input.GetKeyDown(KeyCode.Home))
        {
            onAndroidHome();
        }
        if (Input.GetKeyDown(KeyCode.Menu))
        {
            onAndroidMenu();            
        }
    }



    protected virtual void CatchMessage_This(string message)
    {
    }

    /// <summary>
    /// Every entry equal to the message sets toKill. The subclass hook then gets the message
    /// whether or not it matched.
    /// </summary>
    protected override void CatchMessage(string message)
    {
        for (int k = 0; k < messagesToClose.Count; k++)
        {
            if (message == (string)messagesToClose[k])
            {
                toKill = true;
            }
        }
        CatchMessage_This(message);
    }

}
