/*
 * Runs a level-selection screen for one game type, laid out as horizontal pages that are pagesDX
 * units wide and hold eight items each. Init swaps each placeholder child of itemsContainer for a
 * GameIndexItem bound to the level at that position, pulses the last played or last opened level,
 * and scrolls to its page. In Update_This, dragging moves the slider directly. On release,
 * touchRelease either snaps by whole pages through moveTo, or treats a short drag as a tap and
 * opens the recorded level. moveTo freezes input until its tween ends, then moveToComplete
 * unfreezes and stores the new resting position in startPos.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameIndex : Game
{
	public GameObject itemsContainer;

	public GameIndexItem itemProto;

	public GameType gameType;

	List<GameIndexItem> items;
	GameObject slider;
	/// <summary>
	/// Stays -1 when there is no level to focus, which skips both the pulse and the initial page
	/// scroll.
	/// </summary>
	int lastLevelIndex = -1;
    /// <summary>
    /// Level id recorded when an item is touched during the current press; a page move clears it,
    /// and a short release opens it.
    /// </summary>
    string tapedID;
	public string sliderName = "NAVIGATE";

	/// <summary>
	/// Resting local position of the slider; drag distance and page moves are both measured from
	/// it.
	/// </summary>
	Vector3 startPos;

	/// <summary>
	/// Width of one page of eight items in slider local units; every snap and scroll is a multiple
	/// of it.
	/// </summary>
	public int pagesDX = 1363;

	protected override void Init()
	{
		// if prev level is gameType then find it index
		if (Game.currLevel != null) {
			// The focus index comes from the level just left, if any; it is read before currLevel
			// is cleared below.
			lastLevelIndex = LEVELS.GetLevelIndex (Game.currLevel.id);
		}
		else {
			// else calc last opened level of gameType
			lastLevelIndex = LEVELS.GetLastLevelIndex(gameType);
		}
		// curr level is null now
		Game.currLevel = null;

		// Each child is a placeholder; child i receives the i-th level of gameType and lends it
		// its parent, position and scale.
		GameObject[] containers = ObjBase.GetChilds (itemsContainer);

		items = new List<GameIndexItem> ();

		for (int i = 0; i < containers.Length; i++) {
			GameIndexItem item = Instantiate (itemProto);
			item.Init (LEVELS.GetLevel (gameType, i), onTapItem);
			item.transform.SetParent (containers [i].transform.parent);
			item.transform.localPosition = containers [i].transform.localPosition;
			item.transform.localScale = containers [i].transform.localScale;
			items.Add (item);
			// The placeholder is destroyed only after its transform values have been copied to the
			// new item.
			Destroy (containers [i]);
			// mark focused item
			if (i == lastLevelIndex) {
				// The focused item gets a looping pulse up to 105% of its scale.
				ObjectScale os = item.gameObject.AddComponent<ObjectScale> ();
				os.startOnAwake = true;
				os.loop = true;
				os.scaleTo = 1.050f;
			}
		}

		slider = findWithNameDeep (sliderName);

		startPos = slider.transform.localPosition;

		arrowLeft = getArrow ("arrow-left", onLeft);
		arrowRight = getArrow ("arrow-right", onRight);

		Menu.attachTapAction (gameObject, "button-other", onOtherApps);

		GameObject goBtnBuy = findWithNameDeep ("button-buy");

		if (ACCOUNT.IsFull()){
			goBtnBuy.SetActive(false);

		}
		else{
			goBtnBuy.AddComponent<TouchObject>().onTapActionExtern = onBuy;
		}
		// scroll to the page of the focused item
		int px = 0;
		if (lastLevelIndex >= 0) {
			// Converts the item index to a zero-based page of eight: index 9 gives ceil(10/8)-1 =
			// 1, and index 7 gives ceil(8/8)-1 = 0.
			px = Mathf.CeilToInt ((lastLevelIndex + 1) / 8f) - 1;
		} 
		moveTo (startPos + Vector3.left * px * pagesDX);
	}

    /// <summary>
    /// Static, so it is shared by every instance of this screen; only the very first Go skips the
    /// ad check.
    /// </summary>
    static bool firstStart = true;

	public override void Go()
	{
		base.Go();

        // Don't show ads at game start
		if(!firstStart){
			CheckChartboostAds();
		}
        firstStart = false;
	}

	/// <summary>
	/// Picks an ad by account state: the full version shows an interstitial only when one is
	/// required, and only after MenuEnterCode calls back ShowInterstitial. When IAB is not ready or
	/// XK or ads mode is set, any available interstitial is shown, or else a required rewarded
	/// video. Otherwise an interstitial is shown only when required. The banner is hidden for an
	/// interstitial and shown again from its callback.
	/// </summary>
	void CheckChartboostAds(){
	if (ACCOUNT.GetVersion () == RecordAccount.Version.FULL) {
            // mandatory show 
            if (BANNER.RequiredInterstitial())
            {
                MenuEnterCode.EnterCode(ShowInterstitial, null, RecordLocalization.getStringLoc("other-games").getString());
            }

    }else if (!IAB.IsReady () || ACCOUNT.GetXK() || ACCOUNT.IsAdsMode()) {
            if (BANNER.HasInterstitial()) {
                BANNER.HideBanner();
                BANNER.ShowInterstitial(BANNER.ShowBanner);
            }
            else if (BANNER.HasRewardedVideo() && BANNER.RequiredRewardedVideo())
            {
                BANNER.ShowRewardedVideo(null);
            }

        } else {
            if (BANNER.RequiredInterstitial()) {

                BANNER.HideBanner();
                BANNER.ShowInterstitial(BANNER.ShowBanner);
            }
        }
	}
	
	void ShowInterstitial(){
		BANNER.HideBanner();
		BANNER.ShowInterstitial(BANNER.ShowBanner);		
	}

	/// <summary>
	/// A disabled arrow is dimmed to 30% alpha and its collider is switched off so it cannot be
	/// tapped; a null arrow is ignored.
	/// </summary>
	void arrowEnable(TouchObject arrow, bool enabled){
		if (arrow != null) {
			if(enabled){
				ObjBase.SetAlpha(arrow.gameObject, 1.0f);
			}
			else{
				ObjBase.SetAlpha(arrow.gameObject, 0.3f);
			}
            arrow.GetComponent<Collider>().enabled = enabled;
		}
	}

	/// <summary>
	/// Returns null when the named object or its TouchObject is missing, which arrowEnable
	/// tolerates.
	/// </summary>
	TouchObject getArrow(string arrowName, Action onTap){
		GameObject o;
		TouchObject t;

		o = findWithNameDeep (arrowName);
		if (o == null) {
			return null;
		}

		t = o.GetComponent<TouchObject> ();
		if (t == null) {
			return null;
		}
		t.onTouchActionExtern = onTap;
		return t;
	}

	/// <summary>
	/// Moves one page right from the resting position, which shows the previous page; this is
	/// ignored until the game has started.
	/// </summary>
	void onLeft(){
		if (started) {
			moveTo (startPos + pagesDX * Vector3.right);
			tapedID = null;
		}
	}

	/// <summary>
	/// Moves one page left, which shows the next page; clearing tapedID keeps a pending touch from
	/// opening a level.
	/// </summary>
	void onRight(){
		if (started) {
			moveTo (startPos + pagesDX * Vector3.left);
			tapedID = null;
		}
	}

	/// <summary>
	/// Only the first activation counts: once onKillMessage is set, further taps cannot replace the
	/// chosen level before Close runs.
	/// </summary>
	void activateItem(string level_id){
		if (onKillMessage == null || onKillMessage.Length < 1) {
			onKillMessage = "MESSAGE_OPEN_GAME:" + level_id;
			Close ();
		}
	}

	/// <summary>
	/// Only records the id; the level opens on release in touchRelease, and only if the finger
	/// barely moved.
	/// </summary>
	void onTapItem(string level_id){
        if (level_id != null && started)
        {
            tapedID = level_id;
        }
	}

	void onBuy(){
		Close (MESSAGE_BUY_MENU);
	}

	protected override void StartGame(){
		base.StartGame ();
	}
	
	/// <summary>
	/// NULL_VECTOR2 marks "no touch"; comparing it with the current point detects press start, drag
	/// and release.
	/// </summary>
	Vector2 lastTouchPoint = TouchObject.NULL_VECTOR2;

	/// <summary>
	/// While a touch is held, the slider follows the horizontal world-space movement between
	/// consecutive frames. The first frame of a press records startPos, and the first frame without
	/// a touch calls touchRelease. Input is skipped while frozen during a page tween.
	/// </summary>
	protected override void Update_This(){
		if (started && !frozen) {
			Vector2 v = TouchObject.getTouchPointScreen ();

			if(v != TouchObject.NULL_VECTOR2){
				if(lastTouchPoint != TouchObject.NULL_VECTOR2){
					Vector3 dv = Camera.main.ScreenToWorldPoint(v) - Camera.main.ScreenToWorldPoint(lastTouchPoint);
					Vector3 to = slider.transform.localPosition + dv.x * Vector3.right;
					slider.transform.localPosition = to;
				}
				else{
					startPos = slider.transform.localPosition;
				}
			}
			else{
				if(lastTouchPoint != TouchObject.NULL_VECTOR2){ // up
					touchRelease();
				}
			}
			lastTouchPoint = v;
		}
	}

	/// <summary>
	/// Leftmost page offset: 20 items give ceil(20/8 - 1) = 2 pages, so 2 * 1363 = 2726; 16 items
	/// give 1 page, so 1363.
	/// </summary>
	float MaxDist(){
		return Mathf.CeilToInt (items.Count/ 8f - 1) * pagesDX;
	}

	void touchRelease(){
		Vector3 pos = slider.transform.localPosition;
		Vector3 d = pos - startPos;
		float p = d.x;
        float dist = MaxDist();
        Debug.Log(dist);
        // A drag longer than 20 units is a swipe; a shorter one counts as a tap.
        if (Mathf.Abs(p) > 20f)
        {
            // Local x of 0 is treated as the first page and -MaxDist as the last, as in moveTo;
            // releasing outside that span returns to startPos.
            if (pos.x <= 0 && Mathf.Abs(pos.x) < dist)
            {
                // Rounds the drag up to whole pages in its own direction: a drag of -300 becomes
                // ceil(300/1363) * 1363 * -1 = -1363.
                p = Mathf.Ceil(Mathf.Abs(p) / pagesDX) * pagesDX * p / Mathf.Abs(p);
            }
            else
            {
                p = 0;
            }

            moveTo (startPos + p * Vector3.right);
            tapedID = null;
		}
		else{
            if (tapedID != null)
            {
                activateItem(tapedID);
            }
            // After a tap the slider snaps back to where the press began.
            slider.transform.localPosition = startPos;
		}
	}

	/// <summary>
	/// Sets the arrows for the target position: the left end disables arrowLeft, the right end
	/// disables arrowRight, and positions in between enable both. freeze blocks drags until
	/// moveToComplete runs.
	/// </summary>
	void moveTo(Vector3 pos){
		freeze ();
		
		if(pos.x <= -MaxDist ()){
			arrowEnable(arrowLeft, true);
			arrowEnable(arrowRight, false);
		}
		else if(pos.x >= 0){
			arrowEnable(arrowLeft, false);
			arrowEnable(arrowRight, true);
		}
		else{
			arrowEnable(arrowLeft, true);
			arrowEnable(arrowRight, true);
		}

		// iTween calls moveToComplete on this object by name after 0.5 s, so renaming that method
		// would leave input frozen.
		iTween.MoveTo (slider, iTween.Hash (
			"position", pos
			, "time", 0.5f
			, "islocal", true
			, "oncompletetarget", gameObject
			, "oncomplete", "moveToComplete"
			));
	}

	void moveToComplete(){
		unfreeze ();
		startPos = slider.transform.localPosition;
	}

	/// <summary>
	/// Loads a prefab by resource name and parents it to the slider at z -5, so it scrolls with the
	/// pages.
	/// </summary>
	void addSign(Vector3 pos, string signName){
		pos.z = -5;
		GameObject o = Instantiate(Resources.Load(signName)) as GameObject;
		o.transform.parent = slider.transform;
		o.transform.localPosition = pos;
	}

	protected TouchObject arrowLeft;
	protected TouchObject arrowRight;
	
	/// <summary>
	/// Non-null while the exit menu is open; onMenuExitClose clears it so the menu can open again.
	/// </summary>
	Menu	menuExit;

	void onMenuExitClose(){
		menuExit = null;
	}

	void onOtherApps(){
		Debug.Log ("other apps");
		onKillMessage = MESSAGE_OTHER_APPS;
		Close ();
	}

	/// <summary>
	/// Keeps only one delayed-ad coroutine at a time; IEShowAds clears it once its delay ends.
	/// </summary>
	IEnumerator ieShowAds;

	/// <summary>
	/// After the delay, an interstitial is shown only for a non-full version that has one ready.
	/// </summary>
	IEnumerator IEShowAds(float delay){
		yield return new WaitForSeconds (delay);

		ieShowAds = null;

		if (ACCOUNT.GetVersion () != RecordAccount.Version.FULL && BANNER.HasInterstitial ()) {
			ShowInterstitial();
		}
	}

	public void OpenIndex(){
		onKillMessage = MESSAGE_INDEX_MENU;
		Close ();
	}

	/// <summary>
	/// Closes either way, with the index message for the game type when it is available and
	/// MESSAGE_LOCKED otherwise.
	/// </summary>
	public void OnTetris(){
		if (LEVELS.IsGameTypeAvailable (GameType.TETRIS)) {
			onKillMessage = MESSAGE_INDEX_TETRIS;
		}
		else {
			onKillMessage = MESSAGE_LOCKED;
		}
		Close ();
	}

	public void OnPuzzle(){
		if (LEVELS.IsGameTypeAvailable (GameType.PUZZLE)) {
			onKillMessage = MESSAGE_INDEX_PUZZLE;
		}
		else{
			onKillMessage = MESSAGE_LOCKED;
		}
		Close ();
	}

	public void OnMemoryGame(){
		if (LEVELS.IsGameTypeAvailable (GameType.MEMORY)) {
			onKillMessage = MESSAGE_INDEX_MEMORY;
		}
		else{
			onKillMessage = MESSAGE_LOCKED;
		}
		Close ();
	}

	public void OnExit(){
		onAndroidEscape ();
	}

	/// <summary>
	/// On the tetris index, back opens the exit menu once, parents it to this screen and schedules
	/// an ad one second later. Any other game type returns to the main index.
	/// </summary>
	protected override void onAndroidEscape ()
	{
		if (gameType == GameType.TETRIS) {
			if (menuExit == null) {
				menuExit = PUBLIC.GetMenu ("MENU-EXIT", Camera.main.transform, 10).GetComponent<MenuExit> ();
				menuExit.SetOnKillAction (onMenuExitClose);
				menuExit.Activate ();
				menuExit.transform.parent = transform;
				if (ieShowAds == null) {
					ieShowAds = IEShowAds (1f);
					StartCoroutine (ieShowAds);
				}
			}
		} else {
			OpenIndex();
		}
	}
}
