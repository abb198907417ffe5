using UnityEngine;

/** Объект. Затухает 
 */
public class ObjectFade : TouchObject
{
	public bool startOnAwake=false;
	/** зацикленное затухание и появление*/
	public bool loop = false;
	/** посылка и получение сообщений*/
	public string messageToStart;
	/** сообщение при выключении объекта*/
	public string messageFadeFinish;
	/** сообщение при включении объекта*/
	public string messageRiseFinish;
	public bool fadeChilds=true;
	/** время затухания */
	public float fadeTime=1;
	public float alphaMin=0;
	public float alphaMax=1;
	public bool fadeUpFirst=false;
	//команда не прерываться при повторном получении сообщения
	public bool oneWay=false;
	public bool blockTapAction;
	public bool randomStartPhase;
	public float minColliderAplpha;
	/** время начала фазы*/
	private float startPhaseTime=-1;
	private float alpha;
	private bool stop=false;

	private bool started;

	// Use this for initialization
	void Start () 
	{
		if (fadeUpFirst) {
			setAlpha(alphaMin);
		}
		if (startOnAwake) {
			Go();
		}
	}
	
	private void Go() {
		if (randomStartPhase) {
			// Random phase moves the start back by up to one whole cycle, so several objects are
			// out of step.
			startPhaseTime=Time.time-Random.Range(0,dT());
		} else {
			startPhaseTime=Time.time;
		}
		started=true;
		stop=false;
	}
	
	// Сумма двух фаз = 1 (Sum(f+(1-f)) = 1
	private float f(float a) 
	{
		if (fadeUpFirst) {
			return Mathf.Sin(a);
		}
		return 1-Mathf.Sin(a);
	}
	
	/** установить прозрачность */
	private void setAlpha(float a) 
	{
		alpha = Mathf.Max(0,a);
		setAlpha(gameObject, alpha);
	}
	
	private void setAlpha(GameObject obj, float a)
	{
		a = Mathf.Max(0,a);
		if (obj.GetComponent<Renderer>()!=null) {
				Color col =  obj.GetComponent<Renderer>().material.color;
				col.a = a;
				obj.GetComponent<Renderer>().material.color = col;
		}
		
		// At zero the collider is left as it is; above zero it is enabled only while alpha reaches
		// the threshold.
		if (minColliderAplpha>0) {
			
			Collider col = obj.GetComponent<Collider>();
			if (col!=null) {
				if (a>=minColliderAplpha && !col.enabled) {
					col.enabled=true;
				}
				if (a<minColliderAplpha && col.enabled) {
					col.enabled=false;
				}
				
			}
		}

		if (fadeChilds && obj.transform.childCount > 0) {
			for(int i = 0; i < obj.transform.childCount; i++) {
				setAlpha(obj.transform.GetChild(i).gameObject, a);
			}
		}
		
	}
	
	/// <summary>
	/// Cycle length: oneWay stops after fadeTime, at the far end; otherwise a full 2*fadeTime round
	/// trip.
	/// </summary>
	private float dT() {
		if (oneWay) {
			return fadeTime;
		}
		return fadeTime*2;
	}
	#region методы TouchObject
	
	protected override void Update_This() 
	{
		if (!stop && started) {
			float dt = Time.time - startPhaseTime;
			
			float alpha_ = alpha;
			if (dt < dT()) {
				// E.g. fadeTime 1, dt 0.5: sin(PI/4) is about 0.71, so alpha is 71 percent of the
				// way from alphaMin to alphaMax (or 29 percent when fading down).
				alpha_ = alphaMin + f((dt)*Mathf.PI/(fadeTime*2))*(alphaMax-alphaMin);
			} else {
				
				// The end value is sampled exactly, so the equality checks below can match
				// alphaMax or alphaMin: sin(PI/2) is 1 in float, but sin(PI) is -8.7e-8, so a round
				// trip is sampled at 0, where it began.
				alpha_ = alphaMin + f(oneWay ? Mathf.PI/2 : 0)*(alphaMax-alphaMin);
				
				if (alpha_ == alphaMax) {
					SendMessage(messageRiseFinish);
				}
				if (alpha_ == alphaMin) {
					SendMessage(messageFadeFinish);
				}
				if (!loop) {
					stop=true;
				} else {
					startPhaseTime = Time.time;
				}
			}
			setAlpha(alpha_);
		}
	}
	
	protected override void onTapAction() 
	{
		if ((!started) || stop) { 
			if (!blockTapAction) {
					
				Go();
			}
		}
	}

	protected override void CatchMessage(string message) 
	{
		if (message == messageToStart) {
				
				if (!started || stop) {
					activateOnTap();
				}
		}
	}
	#endregion
}
