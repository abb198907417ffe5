/*
 * Fades the material alpha of the Renderer between alphaFrom and alphaTo. da is the signed fade
 * rate: Play, fadeUp and taps make it positive, fadeDown makes it negative, and Stop sets it to
 * zero. Each Update_This moves alpha by da*deltaTime/fadeTime, clamped to the range. At each end
 * the fade reverses, loops or stops and sends the configured message. Pause freezes progress
 * without clearing da.
 */
using UnityEngine;

public class ObjectAnimatorFade : ObjectAnimatorClass {
	public float	alphaFrom;
	public float	fadeTime = 1.0f;
	public float	alphaTo = 1.0f;
	public bool		playOnAwake;
	
	private float	fadeSpeed = 1.0f;
	private float	da;

	private bool	pause;

	private void Awake() {
	}

	private void Start() {
		// Start forces alpha to the low end, so the first fade starts from alphaFrom.
		setAlpha(alphaFrom);
		if (playOnAwake) {
			activateOnTap();
		}
	}

	protected override void Update_This () {
		if (!pause && da!=0) {
			Color color = GetComponent<Renderer>().material.color;
			// With fadeSpeed 1 and fadeTime 2, alpha gains 0.5 per second, so 0 to 1 takes two
			// seconds. Clamping lets the exact equality tests below hit the ends.
			color.a = Mathf.Min(alphaTo, Mathf.Max(alphaFrom, color.a+da*Time.deltaTime/fadeTime));
			GetComponent<Renderer>().material.color = color;
			// Reaching alphaTo while fading in either turns into a fade out (frontAndBack) or
			// stops and reports the finish.
			if (color.a==alphaTo && da>0) {
				// закончено проявление
				if (frontAndBack) {
					da = -da;
				} else {
					da = 0;
					if (onFinishMessage!=null && onFinishMessage.Length>0) {
						SendMessage(onFinishMessage);
					}
				}
			}
			// Reaching alphaFrom while fading out either fades back in and reports a loop (isLoop)
			// or stops and reports the finish.
			if (color.a==alphaFrom && da<0) {
				// закончено скрытие
				if (isLoop) {
					if (onLoopMessage!=null && onLoopMessage.Length>0) {
						SendMessage(onLoopMessage);
					}
					da = -da;
				} else {
					if (onFinishMessage!=null && onFinishMessage.Length>0) {
						SendMessage(onFinishMessage);
					}
					da = 0;
				}
			}
		}
	}
	
	public void fadeDown() {
		da = -fadeSpeed;
	}

	public void fadeUp() {
		da = fadeSpeed;
	}
	
	public void setAlpha(float a) {
		Color color = GetComponent<Renderer>().material.color;
		color.a = a;
		GetComponent<Renderer>().material.color = color;
	}
	
	public float getAlpha() {
		return GetComponent<Renderer>().material.color.a;
	}

	/* new */

	public override void Play() {
		da = fadeSpeed;
	}

	public override void Pause() {
		pause = true;
	}

	public override void Stop() {
		da = 0;
	}

	public override void UnPause() {
		pause = false;
	}

	public override float getLength() {
		return fadeTime;
	}

	public override float getSpeed() {
		return fadeSpeed;
	}

	public override void setSpeed(float speed) {
		fadeSpeed = speed;
	}

	/// <summary>
	/// A tap only starts a fade when none is running; taps during a fade are ignored.
	/// </summary>
	protected override void onTapAction() {
		if (da == 0) {
			da = fadeSpeed;
		}
	}
}
