/*
 * Changes lanes without input. After Init supplies the callbacks, Play schedules a push at a
 * random delay between pushDelayMin and pushDelayMax, and Update calls PushBody when that time
 * arrives, which schedules the next push. Stop and StopAll cancel by setting the time to -1.
 */
using UnityEngine;

public class GameRun_AutoPilot : MonoBehaviour
{
	private Rigidbody body;
	public float pushDelayMin = 1;
	public float pushDelayMax = 5;
	public void Init(float pushImpulse
		, Rigidbody body, System.Action onUp, System.Action onDown)
	{
		this.body = body;
		this.pushImpulse = pushImpulse;
		this.onUp = onUp;
		this.onDown = onDown;
	}
	private bool started = false;
	
	private float pushImpulse = 100;
	private float nextPushTime = -1;
	
	
	
	private System.Action onUp;
	private System.Action onDown;
	
	private float generatePushTime()
	{
		return Random.Range(pushDelayMin, pushDelayMax) + Time.time;
	}
	
	public void Play()
	{
		nextPushTime = generatePushTime();
	}
	
	public void Stop()
	{
		nextPushTime = -1;
	}
	
	public void StopAll()
	{
		nextPushTime = -1;
		if(body != null)
			body.velocity = Vector3.zero;
	}
	
	public void PushBody()
	{
		// Up and down have equal odds, and a roll of exactly zero goes down.
		float rnd = Random.Range(-pushImpulse, pushImpulse);
		if(rnd > 0) 
		{
			onUp();
		} else 
		{
			onDown();
		}
		nextPushTime = generatePushTime();
	}
	
	public void PushBody(Vector3 impulse)
	{
		body.AddForce(impulse, ForceMode.Impulse);
		nextPushTime = generatePushTime();
	}
	
	void Update()
	{
		if(nextPushTime >= 0 && Time.time >= nextPushTime)
		{
			PushBody();
		}
	}
}
