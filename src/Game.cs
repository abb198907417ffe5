/*
 * Base component for a level: Awake parents it under the shared root, keeps one main camera,
 * builds the in-game interface, starts the environment sound and then calls the subclass Init.
 * Start freezes play and hands Go to PUBLIC.downDarkness; with an interface and a level record, an
 * intro menu waits for MENU_MESSAGE_START, otherwise Go starts the game itself. Each frame Update
 * resolves pausing, refreshes stars and the countdown, and fails a timed level when its copper
 * time runs out. Menu and game messages come through CatchMessage and lead to a win, a fail or a
 * close that ends in Kill, which sends onKillMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class Game : ObjBase
{
    /// <summary>
    /// When false, no interface is built, no intro menu opens and Go calls StartGame at once.
    /// </summary>
    public bool interfaceOn = true;

    /// <summary>
    /// Values that CatchMessage assigns to onKillMessage, so they are what Kill sends when the game
    /// is closed.
    /// </summary>
    public const string MESSAGE_RESTART_GAME = "MESSAGE_RESTART_GAME";
    public const string MESSAGE_NEXT_GAME = "MESSAGE_NEXT_GAME";
    public const string MESSAGE_NEXT_QUEST = "MESSAGE_NEXT_QUEST";
    public const string MESSAGE_MAIN_MENU = "MESSAGE_MAIN_MENU";
    public const string MESSAGE_INDEX_MENU = "MESSAGE_INDEX_MENU";
    public const string MESSAGE_INDEX_TETRIS = "MESSAGE_INDEX_TETRIS";
    public const string MESSAGE_INDEX_PUZZLE = "MESSAGE_INDEX_PUZZLE";
    public const string MESSAGE_INDEX_MEMORY = "MESSAGE_INDEX_MEMORY";
    public const string MESSAGE_OPEN_GAME = "MESSAGE_OPEN_GAME";
    public const string MESSAGE_BUY_MENU = "MESSAGE_BUY_MENU";
    public const string MESSAGE_OTHER_APPS = "MESSAGE_OTHER_APPS";
    public const string MESSAGE_LOCKED = "MESSAGE_LOCKED";
    
    public static int bannerRoundCount = 0;
    /// <summary>
    /// Static, so one value is shared by every Game; currGame is set in Awake, and currLevel can be
    /// set through SetCurrLevel before Awake runs.
    /// </summary>
    protected static Camera mainCam;
    protected static Game currGame;
    protected static RecordLevel currLevel;
    protected static RecordQuest currQuest;

    protected static GameObject pageIndex;
    /// <summary>
    /// Set by Kill to the id of the level being closed, or to null when there is no level.
    /// </summary>
    protected static string closedPageId;

    protected static string lastOnKillMessage;
    
    /// <summary>
    /// Sent by Go when not null, before any StartGame.
    /// </summary>
    public string onGoMessage;

    public AudioClip soundEnvironment;
    public AudioClip soundStart;
    public AudioClip soundWin;
    public AudioClip soundFail;

    /// <summary>
    /// CatchMessage compares every unhandled message with messageToWin and messageToFail.
    /// </summary>
    public string messageToStart;
    public string messageToWin;
    public string messageToFail;

    /// <summary>
    /// Sent through SendMessage: start from the intro menu, win or fail at the end, finish after
    /// either, and kill from Kill.
    /// </summary>
    public string onStartMessage;
    public string onFinishMessage;
    public string onWinMessage;
    public string onFailMessage;
    public string onKillMessage;

    /// <summary>
    /// Static counter, so Pause calls from any source add up and play resumes only after as many
    /// UnPause calls.
    /// </summary>
    public static int pauseCount = 0;

    protected Interface interFace;
    /// <summary>
    /// Stays -1 until StartGame; UpdatePause moves it forward by each paused span so elapsed time
    /// leaves pauses out.
    /// </summary>
    protected float startTime = -1;
    float pauseTime = -1;

    /// <summary>
    /// Update acts on these only once this object's AudioSource has stopped playing.
    /// </summary>
    protected bool killThis = false;
    protected bool closeThis = false;
    protected bool ready = false;
    protected bool finished = false;
    protected bool started = false;
    bool paused = false;
    bool playVideo = false;

    /// <summary>
    /// True while the start clip plays with the music lowered; Update sets the volume back to 1.0
    /// when the clip ends.
    /// </summary>
    bool soundStartPlaying = false;
    /// <summary>
    /// -1 matches no star count, so the first count is always pushed to the interface.
    /// </summary>
    int lastStars = -1;

    public bool Finished()
    {
        return this.finished;
    }

    public static RecordQuest GetCurrQuest()
    {
        return currQuest;
    }

    public static void SetCurrQuest(RecordQuest quest)
    {
        currQuest = quest;
    }

    public static RecordLevel GetCurrLevel()
    {
        return currLevel;
    }

    public static void SetCurrLevel(RecordLevel level)
    {
        currLevel = level;
    }

    public bool Ready()
    {
        return this.ready;
    }

    void Awake()
    {
        // Falls back to the level matched to the scene name only when none was set beforehand.
        if (currLevel == null)
        {
            currLevel = this.defineRecordLevel();
        }

        // The root has to exist before this transform is parented to it.
        ObjBase.initROOT();

        removeCamera();

        transform.parent = ObjBase.Root.transform;

        currGame = this;

        if (interfaceOn)
        {
            initInterface();
        }

        SoundManager.init();
        SoundManager.MANAGER.startSound(soundEnvironment);
        SoundManager.MANAGER.setVolume(1.0f);

        if (!ACCOUNT.GetMusicState())
        {
            SoundManager.MANAGER.Mute();
        }

        // Subclass setup runs after the interface is built, so overrides can use interFace.
        this.Init();

        // Set only after Init returns, so Ready is false during subclass setup.
        ready = true;
    }

    private RecordLevel defineRecordLevel()
    {
        // Application.loadedLevelName is the name of the currently loaded scene.
        string strLevel = Application.loadedLevelName;
        RecordLevel level = LEVELS.GetLevelByVisual(strLevel);

        return level;
    }

    public void Start()
    {
        // Play stays frozen until the darkness transition calls Go, which unfreezes it.
        freeze();

        PUBLIC.downDarkness(Go);

        if (interfaceOn && currLevel != null)
        {
            outMenuIntro();
        }
    }

    /// <summary>
    /// One second after the intro menu opens, it may show an interstitial (banner hidden, then
    /// brought back by the ShowBanner callback) or a rewarded video. The first branch runs when IAB
    /// is not ready, ACCOUNT.GetXK is set or the account is in ads mode; otherwise only accounts
    /// below FULL that need an interstitial get one.
    /// </summary>
    IEnumerator CheckChartboostAds()
    {
        yield return new WaitForSeconds(1.0f);
        
        if (!IAB.IsReady() || ACCOUNT.GetXK() || ACCOUNT.IsAdsMode())
        {
            if (BANNER.HasInterstitial())
            {
                BANNER.HideBanner();

                BANNER.ShowInterstitial(BANNER.ShowBanner);
            }
            else if (BANNER.HasRewardedVideo() && BANNER.RequiredRewardedVideo())
            {
                BANNER.ShowRewardedVideo(null);
            }
        }
        else
        {
            if (ACCOUNT.GetVersion() != RecordAccount.Version.FULL && BANNER.RequiredInterstitial())
            {
                BANNER.HideBanner();

                BANNER.ShowInterstitial(BANNER.ShowBanner);
            }
        }
    }

    private void ShowInterstitial()
    {
        BANNER.HideBanner();
        BANNER.ShowInterstitial(BANNER.ShowBanner);
    }

    /// <summary>
    /// Music drops to 0.3 so the start clip is heard over it.
    /// </summary>
    protected void SoundStartPlay()
    {
        if (soundStart != null)
        {
            SoundManager.MANAGER.setVolume(0.3f);

            this.playAudio(soundStart);
            soundStartPlaying = true;
        }
    }

    /// <summary>
    /// Reuses an INTERFACE object found by findWithNameDeep, otherwise instantiates the Resources
    /// prefab of that name; either way it is reparented and renamed so it can be found again.
    /// </summary>
    void initInterface()
    {
        string strInter = "INTERFACE";
        GameObject objInter = this.findWithNameDeep(strInter);
        if (objInter == null)
        {
            objInter = Instantiate(Resources.Load(strInter), transform.position, transform.rotation) as GameObject;
        }
        objInter.transform.parent = this.transform;
        objInter.name = strInter;
        interFace = objInter.GetComponent<Interface>();

        // Only timed levels, with timeCooper above zero, get the countdown and the three star
        // thresholds.
        if (currLevel != null && currLevel.timeCooper > 0)
        {
            outTime(currLevel.timeCooper);
            interFace.InitStars(currLevel.timeCooper, currLevel.timeSilver, currLevel.timeGold);
        }
    }

    /// <summary>
    /// With an interface and a level, StartGame is left to MENU_MESSAGE_START from the intro menu.
    /// </summary>
    public virtual void Go()
    {
        unfreeze();

        if (onGoMessage != null)
        {
            SendMessage(onGoMessage);
        }

        if (currLevel == null || !interfaceOn)
        {
            StartGame();
        }
    }

    protected virtual void StartGame()
    {
        // Both times are reset so elapsed time counts from this moment.
        startTime = Time.time;
        pauseTime = Time.time;
        this.started = true;
        FLURRY.levelStart(Game.currLevel);
    }
    
    void outMenuIntro()
    {
        MenuStartEndGame Menu = PUBLIC.OpenMenu("MENU-INTRO").GetComponent<MenuStartEndGame>();
        Menu.Init(currLevel.txt_title.getString(), null, currLevel.txt_intro.getString(), currLevel.audio_intro, 0);
        Menu.transform.parent = this.transform;

        // Ads are checked only for levels after the first in the level list.
        if (currLevel != null && LEVELS.GetLevelIndex(currLevel.id) > 0)
        {
            StartCoroutine(CheckChartboostAds());
        }
    }

    IEnumerator outMenuWinIE(int stars, string strResult)
    {
        // The win menu opens one second after GameWin has played the win sound and sent its
        // messages.
        yield return new WaitForSeconds(1.0f);
        outMenuWin(stars, strResult);
    }
    
    void outMenuWin(int stars, string strResult)
    {
        MenuStartEndGame Menu = PUBLIC.OpenMenu("MENU-WIN").GetComponent<MenuStartEndGame>();
        Menu.Init(null, strResult, currLevel.txt_finish.getString(), currLevel.audio_finish, stars);
        Menu.transform.parent = this.transform;
    }

    void outMenuFail()
    {
        MenuStartEndGame Menu = PUBLIC.OpenMenu("MENU-FAIL").GetComponent<MenuStartEndGame>();
        Menu.Init(null, null, currLevel.txt_fail.getString(), currLevel.audio_fail, 0);
        Menu.transform.parent = this.transform;
    }
    
    protected virtual void Init()
    {
    }
    
    /// <summary>
    /// Splits seconds into minutes and whole seconds. Digital form: 75 gives min 1, sec 15, "1:15";
    /// 65 gives "1:05" because seconds under 10 are padded; 42 gives "42". Otherwise localized
    /// words are used: 42 gives "42" plus the sec word, 75 gives "1", the min word, a space, then
    /// "15" with the sec word.
    /// </summary>
    protected string getTimeMinSec(float time, bool dig)
    {
        int min = Mathf.FloorToInt(time / 60.0f);
        int sec = Mathf.FloorToInt(time - min * 60.0f);
        string strSec = sec.ToString();

        if (!dig)
        {
            strSec = strSec + " " + RecordLocalization.getStringLoc("sec").getString();
        }

        if (min > 0)
        {
            if (sec < 10)
            {
                strSec = "0" + sec.ToString();
            }

            if (dig)
            {
                strSec = min.ToString() + ":" + strSec;
            }
            else
            {
                strSec = min.ToString() + RecordLocalization.getStringLoc("min").getString() + " " + strSec;
            }
        }

        return strSec;
    }

    void outTime (float time)
    {
        if (interFace != null)
        {
            // The circle gets the full copper time and the remaining seconds, both rounded, plus
            // an m:ss label.
            interFace.SetProgressCircle(Mathf.RoundToInt(currLevel.timeCooper), Mathf.RoundToInt(time), getTimeMinSec(time, true));
        }        
    }

    /// <summary>
    /// Elapsed seconds, rounded down, are tested from the tightest limit: gold 30, silver 60,
    /// copper 90 and 45 s elapsed give 2; past 90 give 0. Levels without a copper time give 0.
    /// </summary>
    protected virtual int currStars()
    {
        if (currLevel != null && currLevel.timeCooper > 0)
        {
            float dt = Mathf.Floor(Time.time - startTime);
            if (dt <= currLevel.timeGold)
            {
                return 3;
            }
            else if (dt <= currLevel.timeSilver)
            {
                return 2;
            }
            else if (dt <= currLevel.timeCooper)
            {
                return 1;
            }
        }

        return 0;
    }

    // Update is called once per frame
    void Update()
    {
		// Runs every frame, even while paused or closing.
		Update_This_Always();
		
        // Keys are read only while a started game is neither finished nor being killed.
        if (!finished && !killThis && startTime >= 0)
        {
            this.checkAndroidButtons();
        }

        if (soundStartPlaying && this.GetComponent<AudioSource>() != null && !this.GetComponent<AudioSource>().isPlaying)
        {
            soundStartPlaying = false;
            SoundManager.MANAGER.setVolume(1.0f);
        }

        // Pausing is resolved before this frame's game logic, so a pause that begins now already
        // skips it.
        UpdatePause();

        if (!paused)
        {
            if (!killThis && !closeThis)
            {
                Update_This();
            }

            // A close or kill waits for this object's AudioSource to stop, so a playing clip
            // finishes first.
            if ((closeThis || killThis) && (this.GetComponent<AudioSource>() == null || !this.GetComponent<AudioSource>().isPlaying))
            {
                if (killThis)
                {
                    Kill();
                }
                else if (closeThis)
                {
                    // Cleared before Close so the close runs only once while the darkness rises.
                    closeThis = false;
                    Close();
                }
            }
            else
            {
                if (this.started && startTime >= 0 && currLevel != null)
                {
                    int stars = this.currStars();
                    // The interface is updated only when the star count changes.
                    if (interFace != null && stars != this.lastStars)
                    {
                        interFace.SetStars(stars);
                        this.lastStars = stars;
                    }

                    if (currLevel.timeCooper > 0)
                    {
                        // Because startTime was moved past each pause, dt counts only unpaused
                        // time.
                        float dt = Time.time - startTime;

                        if (dt <= currLevel.timeCooper)
                        {
                            outTime(currLevel.timeCooper - dt);
                        }
                        else
                        {
                            // Time is up: the timer shows 0 and started is cleared so this branch,
                            // and GameFail, run only once.
                            outTime(0);
                            this.started = false;
                            finished = true;
                            GameFail();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each Pause has to be matched by one UnPause.
    /// </summary>
    public void Pause()
    {
        pauseCount++;
        UpdatePause();
    }

    public void UnPause()
    {
        pauseCount--;
        UpdatePause();
    }

    /// <summary>
    /// Does nothing while closing or being killed. On resume, startTime moves forward by the paused
    /// span: started at 10, paused at 20 and resumed at 25 gives startTime 15, so elapsed time at
    /// 25 is still 10.
    /// </summary>
    protected void UpdatePause()
    {
        if (killThis || closeThis)
        {
            return;
        }

        if (pauseCount > 0 && !paused)
        {
            this.paused = true;
            this.pauseTime = Time.time;
            this.onPauseStart();
        }
        else if (paused && pauseCount <= 0)
        {
            float dt = Time.time - this.pauseTime;
            this.startTime += dt;

            this.paused = false;

            this.onPauseEnd();
        }
    }

    public bool IsPaused()
    {
        return this.paused;
    }

    public float GetPauseTime()
    {
        return this.pauseTime;
    }

    protected virtual void onPauseStart()
    {
    }

    protected virtual void onPauseEnd()
    {
    }

    protected virtual void Update_This_Always()
    {
    }

    /// <summary>
    /// Runs only while not paused and not closing.
    /// </summary>
    protected virtual void Update_This()
    {
    }

    /// <summary>
    /// The level id and kill message are stored in static fields, which outlive this object.
    /// </summary>
    public void Kill()
    {
        killThis = false;

        if (currLevel != null)
        {
            closedPageId = currLevel.id;
        }
        else
        {
            closedPageId = null;
        }

        lastOnKillMessage = onKillMessage;

        // A video plays only after MENU_MESSAGE_NEXT set playVideo and only when the level has a
        // non-empty video path.
        if (playVideo && currLevel.video != null && currLevel.video.Length > 0)
        {
            Handheld.PlayFullScreenMovie(currLevel.video, Color.white, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
        }

        SendMessage(onKillMessage);

        this.Delete();
    }
    
    /// <summary>
    /// When more than one object carries the MainCamera tag, the last camera found that is not the
    /// remembered one takes over, the remembered camera's children move onto it, and every other
    /// tagged object is destroyed.
    /// </summary>
    protected void removeCamera()
    {
        if (Game.mainCam == null)
        {
            // The first call remembers Camera.main; later calls compare against it.
            Game.mainCam = Camera.main;
        }

        GameObject[] cameras = GameObject.FindGameObjectsWithTag("MainCamera");
        if (cameras != null && cameras.Length > 1)
        {
            Camera needCam = Game.mainCam;

            foreach (GameObject cam in cameras)
            {
                if (cam != null && cam.GetInstanceID() != Game.mainCam.gameObject.GetInstanceID())
                {
                    Camera needCamCh = cam.GetComponent<Camera>();
                    if (needCamCh != null)
                    {
                        needCam = needCamCh;
                    }
                }
            }

            if (needCam != Game.mainCam && Game.mainCam.transform.childCount > 0)
            {
                // Always takes child 0, because SetParent removes it from the old camera's list.
                while (Game.mainCam.transform.childCount > 0)
                {
                    GameObject child = Game.mainCam.transform.GetChild(0).gameObject;

                    child.transform.SetParent(needCam.transform);
                }
            }

            Game.mainCam = needCam;

            foreach (GameObject cam in cameras)
            {
                if (cam.GetInstanceID() != Game.mainCam.gameObject.GetInstanceID())
                {
                    // DestroyImmediate removes the extra cameras at once rather than at the end of
                    // the frame.
                    DestroyImmediate(cam);
                }
            }
        }
    }

    protected void setAnimation (GameObject obj, AnimationClip clip)
    {
        setAnimation(obj, clip, 1.0f);
    }

    /// <summary>
    /// Adds an Animation component and registers the clip under its own name when missing; a
    /// negative speed starts at the clip end so it plays backwards.
    /// </summary>
    protected void setAnimation(GameObject obj, AnimationClip clip, float speed)
    {
        Animation anim = obj.GetComponent<Animation>();
        if (anim == null)
        {
            anim = obj.AddComponent<Animation>();
        }
        if (anim.GetClip(clip.name) == null)
        {
            anim.AddClip(clip, clip.name);
        }
        anim.clip = clip;

        AnimationState state = anim[clip.name];
        state.speed = speed;

        if (speed >= 0)
        {
            state.time = 0;
        }
        else
        {
            state.time = state.length;
        }

        anim.Play();
    }

    /// <summary>
    /// Gives at least 1 star; for timed levels a strict less-than is used on unrounded time, so
    /// with gold 30 and silver 60, 29.5 s gives 3 and exactly 30.0 s gives 2.
    /// </summary>
    protected void GameWin()
    {
        int stars = 1;
        string strRes = null;

        float dt = Time.time - startTime;
        if (currLevel != null && currLevel.timeCooper > 0)
        {
            if (dt < currLevel.timeGold)
            {
                stars = 3;
            }
            else if (dt < currLevel.timeSilver)
            {
                stars = 2;
            }

            strRes = RecordLocalization.getStringLoc("time").getString() + ": " + getTimeMinSec(dt, false);
        }

        GameWin(stars, dt, strRes);
    }

    protected void GameWin(int stars, float dt)
    {
        string strRes = RecordLocalization.getStringLoc("time").getString() + ": " + getTimeMinSec(dt, false);
        GameWin(stars, dt, strRes);
    }

    /// <summary>
    /// Zero shows the localized "no" word instead of 0: key "mistakes" with 2 gives the mistakes
    /// text, ": " and "2".
    /// </summary>
    protected void GameWin(int stars, string strLocKey, int val)
    {
        string strVal = val.ToString();

        if (val == 0)
        {
            strVal = RecordLocalization.getStringLoc("no").getString();
        }

        string strRes = RecordLocalization.getStringLoc(strLocKey).getString() + ": " + strVal;
        GameWin(stars, Time.time - startTime, strRes);
    }

    protected void GameWin(int stars, string strRes)
    {
        GameWin(stars, Time.time - startTime, strRes);
    }
    
    /// <summary>
    /// Clears started so Update stops the timer, stores the stars for the level, plays the win
    /// clip, sends the win then the finish message, and opens the win menu one second later.
    /// </summary>
    protected void GameWin(int stars, float time, string strRes)
    {
        this.started = false;

        FLURRY.levelComplete(currLevel.id, stars, time);
        ACCOUNT.AddResults(currLevel.id, stars);

        this.playAudio(this.soundWin);

        SendMessage(this.onWinMessage);
        SendMessage(this.onFinishMessage);

        StartCoroutine(outMenuWinIE(stars, strRes));
    }

    /// <summary>
    /// Stores zero stars for the level; unlike a win, the fail menu opens at once, before the fail
    /// and finish messages are sent.
    /// </summary>
    protected void GameFail()
    {
        this.started = false;

        FLURRY.levelFailed(currLevel.id);
        ACCOUNT.AddResults(currLevel.id, 0);

        this.playAudio(this.soundFail);

        outMenuFail();

        SendMessage(this.onFailMessage);
        SendMessage(this.onFinishMessage);
    }

    public void Close(string onKillMessage)
    {
        this.onKillMessage = onKillMessage;
        this.Close();
    }

    /// <summary>
    /// onClose runs first; Kill runs when the rising darkness finishes.
    /// </summary>
    public void Close()
    {
        onClose();
        PUBLIC.riseDarkness(Kill);
    }

    protected virtual void onClose()
    {
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Menu buttons arrive as MENU_MESSAGE_ names; any other message is tested against the win and
    /// fail triggers, and only the first of them counts because finished is set. Every message,
    /// menu ones included, is then passed to CatchMessage_This.
    /// </summary>
    protected override void CatchMessage (string message)
    {
        switch(message)
        {
		case "MENU_MESSAGE_START":
			SendMessage(onStartMessage);
			SoundStartPlay();
			StartGame();
			break;
				
		case "MENU_MESSAGE_NEXT":
            this.onKillMessage = Game.MESSAGE_NEXT_GAME;
            // Makes Kill play the level video, if it has one.
            this.playVideo = true;
            this.Close();
			break;

		case "MENU_MESSAGE_REPLAY":
			this.onKillMessage = Game.MESSAGE_RESTART_GAME;
			this.Close();
			break;
			
		case "MENU_MESSAGE_MAIN":
            // An abort is reported only if play had started.
            if (this.started)
            {
                FLURRY.levelAbort(currLevel);
            }

            this.onKillMessage = Game.MESSAGE_INDEX_MENU;
            this.Close();
            break;

		default:
			if (message == messageToWin && !finished)
			{
				finished = true;
				this.GameWin();
			}
			
			if (message == messageToFail && !finished)
			{
				finished = true;
				this.GameFail();
			}
			break;
		}
		
		this.CatchMessage_This(message);
    }

    protected virtual void CatchMessage_This (string message)
    {
    }

    public static Game GetPage()
    {
        return currGame;
    }

    protected int getStars()
    {
        return -1;
    }

    protected void saveStars(int stars)
    {
    }

    public static bool isAvailable(int pageNumber)
    {
        return false;
    }

    protected float simpleRate()
    {
        return simpleRate(5);
    }

    /// <summary>
    /// Fraction of failsMax reached by the level's fails in a row, capped at 1: 2 of 5 gives 0.4, 7
    /// gives 1. Without a level it gives 0.
    /// </summary>
    protected float simpleRate(int failsMax)
    {
        if (currLevel != null)
        {
            int fails = ACCOUNT.GetFailsInRow(currLevel.id);
            return Mathf.Min(1.0f, (float)fails/(float)failsMax);
        }

        return 0.0f;
    }

    /// <summary>
    /// Falls from 1 at zero stars to 0 at three stars; 1 star gives about 0.67. Without a level it
    /// gives 1.
    /// </summary>
    protected float simpleRateStars()
    {
        if (currLevel == null)
        {
            return 1.0f;
        }

        int stars = ACCOUNT.GetStars(currLevel.id);

        return ((float)3 - (float)stars) / 3.0f;
    }

    protected virtual void onAndroidHome()
    {
        Debug.Log("onAndroidHome");
    }

    protected virtual void onAndroidEscape()
    {
        Debug.Log("onAndroidEscape");

        if (interFace != null)
        {
            // Escape opens the interface's pause handling.
            interFace.onPause();
        }
    }

    protected virtual void onAndroidMenu()
    {
        Debug.Log("onAndroidMenu");
    }

    protected virtual void onKeyboardLeft()
    {
        Debug.Log("onKeyboardLeft");
    }

    protected virtual void onKeyboardRight()
    {
        Debug.Log("onKeyboardRight");
    }

    protected virtual void onKeyboardUp()
    {
        Debug.Log("onKeyboardUp");
    }

    protected virtual void onKeyboardDown()
    {
        Debug.Log("onKeyboardDown");
    }

    protected virtual void onKeyboardEnter()
    {
        Debug.Log("onKeyboardEnter");
    }

    /// <summary>
    /// Each key is tested on its own, so several handlers can fire in one frame; both Enter keys
    /// lead to onKeyboardEnter.
    /// </summary>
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
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            onKeyboardLeft();
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            onKeyboardRight();
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            onKeyboardUp();
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            onKeyboardDown();
        }
        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
        {
            onKeyboardEnter();
        }
    }
}
