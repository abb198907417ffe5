/*
 * Fades this object, or the nearest descendants that have renderers, between alphaMin and alphaMax
 * with iTween FadeTo. StartFade resets the counters, and startFade picks whichever end is farther
 * from the current alpha. Every finished tween calls fadeComplete, which turns the fade around,
 * stops it or loops it, and flips isBack. One out-and-back trip counts as one fade, and after
 * fadeCountMax trips the fade stops unless loop is set. Messages can start or stop it.
 */
using UnityEngine;


/** Объект. Затухает с использование библиотеки iTween*/
public class ObjectFadeITween : TouchObject
{
	public bool startOnAwake=false;
	/** зацикленное затухание и появление*/
	public bool loop = false;
	/** посылка и получение сообщений*/
	public string messageToStart;
	/** сообщение для остановки анимации*/
	public string messageToStop;
	/** сообщение при выключении объекта*/
	public string messageFadeFinish;
	/** сообщение при включении объекта*/
	public string messageRiseFinish;
	public bool fadeChilds=true;
	/** время затухания */
	public float fadeTime=1;
	/// <summary>
	/// A negative value is replaced by the current alpha on the first startFade.
	/// </summary>
	public float alphaMin=0;
	public float alphaMax=1;
	public bool fadeUpFirst=false;
	//команда не прерываться при повторном получении сообщения
	public bool oneWay=false;
	private bool started;
	private bool isBack;
	public bool blockTapAction;
	public bool randomStartPhase;
	public bool disableColliderOnTransparent;
	/// <summary>
	/// Number of out-and-back trips before a non-looping fade stops.
	/// </summary>
	public int fadeCountMax = 1;
	private int fadeCount;
	private float currAlpha=-1;
	private bool firstStep;
	// роверяет - было ли событие в прошлом кадре
	private float lastCompleteTime=-1;

	// Use this for initialization
	void Start () 
	{
		if (fadeUpFirst && alphaMin >=0) {
			SetAlpha(alphaMin);
		}
		if (startOnAwake) {
			StartFade();
		}
	}
	
	/** получить прозрачность */
	private float getAlpha() 
	{
		// The helper returns -1 when no renderer is found, and that case is treated as fully
		// opaque.
		float a = getAlpha(this.gameObject);
		if (a<0) {
			return 1;
		}
		return a;
	}
	
	/// <summary>
	/// Searches depth first and returns the first renderer's alpha.
	/// </summary>
	private float getAlpha(GameObject obj)
	{
		if (obj.GetComponent<Renderer>()!=null && obj.GetComponent<Renderer>().material!=null) {
			return obj.GetComponent<Renderer>().material.color.a;
		} else {
			if (obj.transform.childCount > 0) {
				for(int i = 0; i < obj.transform.childCount; i++) {
					float a = getAlpha(obj.transform.GetChild(i).gameObject);
					if (a >=0) return a;
				}
			}
		}

		return -1;
	}

	public void StartFade() {
		fadeCount = 0;
		isBack = false;
		firstStep = true;
		startFade();
	}
	
	private void startFade() {
		started=true;
		currAlpha = getAlpha();
		
		if (alphaMax<0) {
			alphaMax = currAlpha;
		}
		if (alphaMin<0){
			alphaMin = currAlpha;
		}
		
		if (fadeUpFirst && firstStep && currAlpha>alphaMin) {
			SetAlpha(alphaMin);
			currAlpha = alphaMin;
		}
		firstStep = false;

		// Heads to the farther end. With min 0 and max 1, a current alpha of 0.9 goes to 0, and a
		// tie at 0.5 goes to alphaMax.
		if (Mathf.Abs(currAlpha-alphaMax)<Mathf.Abs(currAlpha-alphaMin)) {
			startFade(this.gameObject, alphaMin);
		} else {
			startFade(this.gameObject, alphaMax);
		}
		
	}
	
		
	private void startFade(GameObject obj, float a)
	{
		// A renderer ends the descent here, and every tween started calls fadeComplete.
		if (obj.GetComponent<Renderer>()!=null && obj.GetComponent<Renderer>().material!=null) {
			iTween.FadeTo(obj, iTween.Hash(
				"alpha",a, 
				"time",fadeTime, 
				"easetype", "linear",
				"oncompletetarget", this.gameObject,
				"oncomplete", "fadeComplete"));
		} else {
			if (obj.transform.childCount > 0) {
				for(int i = 0; i < obj.transform.childCount; i++) {
					startFade(obj.transform.GetChild(i).gameObject, a);
				}
			}
		}
	}
	
	private void fadeComplete() {
		if (started) {
			
			// Several tweens ending in the same frame each call fadeComplete; only the first one
			// within a frame's delta is handled.
			if (lastCompleteTime<0 || (Time.time-lastCompleteTime) > Time.deltaTime) {
				currAlpha = getAlpha();
				if (disableColliderOnTransparent) {
					if (currAlpha > 0) {
						// Needs a Collider on this object whenever disableColliderOnTransparent is
						// set.
						GetComponent<Collider>().enabled = true;
					} else {
						GetComponent<Collider>().enabled = false;
					}
				}
				if (loop) {
					startFade();
				} else {
					// On the outward leg of a two-way fade, it turns back. On the return leg, one
					// trip is counted and the fade either stops at fadeCountMax or starts another
					// trip.
					if (!oneWay && !isBack) {
						startFade();
					}
					if ( oneWay ) {
						stopFade();
					}
					if (isBack ) {
						fadeCount++;
						if (fadeCount >= fadeCountMax) {
							stopFade();
						} else {
							startFade();
						}
					}
				}
				// Flipped after every handled completion; StartFade resets it before the next run.
				isBack = !isBack;
				lastCompleteTime = Time.time;
			}
		}
	}
	
	private void stopFade() {
		Debug.Log("stop fade");
		isBack = false;
		fadeCount = 0;
		started = false;
	}

	protected override void CatchMessage(string message) 
	{
		// A start message is ignored while a fade is running, while a stop message works at any
		// time.
		if (!started && message == messageToStart) {
			StartFade();
		}
		if (message == messageToStop) {
			stopFade();
		}
	}
}
