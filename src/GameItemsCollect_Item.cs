/*
 * Drives one collectible through a timed sequence of states. Go starts SLEEP; after sleepTime the
 * item turns READY and fades to colorOn, and once sleepTime plus lifeTime has passed it falls
 * below the screen and reports itself lost. Take is accepted in any state except SLEEP, flies the
 * item to the top of the screen and reports it collected. The owner receives each event through
 * the three actions, keyed by the object's instance ID.
 */
using UnityEngine;
using System.Collections;

public class GameItemsCollect_Item: ObjBase
{
	public Color colorOff = Color.black;
	public Color colorOn = Color.white;
	public float sleepTime = -1;
	public float lifeTime = -1;
	public float fallTime = 1;

	enum State
	{
		NONE,
		SLEEP,
		READY,
		FALL,
		COLLECTED
	}

	public System.Action<int> onFallAction;
	public System.Action<int> onLostAction;
	public System.Action<int> onCollectAction;

	State state = State.NONE;

	float startTime = -1;

	void Start()
	{
		setColor(colorOff);
	}

	void setColor(Color c, float dt = 0)
	{
		if(dt <= 0)
		{
			Color color = GetComponent<Renderer>().material.color;
			color.r = c.r;
			color.g = c.g;
			color.b = c.b;

			GetComponent<Renderer>().material.color = c;
		}
		else
		{
			Hashtable args = iTween.Hash(
				"color", c, 
				"time", dt,
				"easetype", "linear"
			);	
			iTween.ColorTo(gameObject, args);
		}
	}

	float pauseTime = -1;
	bool pause;
	public void Pause()
	{
		if(!pause)
		{
			if(startTime >= 0)
				pauseTime = Time.time;
		}
		pause = true;
	}

	/// <summary>
	/// Pushes startTime forward by the paused span so the timers resume where they stopped: paused
	/// at 10 s and resumed at 14 s adds 4 s.
	/// </summary>
	public void Unpause()
	{
		if(pause)
		{
			if(pauseTime >= 0)
				startTime += Time.time - pauseTime;
		}
		pause = false;
	}

	void Update()
	{
		if(pause)
			return;

		if(state == State.SLEEP)
		{
			// Both timers are measured from startTime, which Go sets.
			if(Time.time - startTime >= sleepTime)
			{
				state = State.READY;
				setColor(colorOn, 1);
			}
		}
		if(state == State.READY)
		{
			if(Time.time - startTime >= sleepTime + lifeTime)
			{
				state = State.FALL;

				Vector3 pos = transform.position;
				// The target is 100 units below the bottom edge of the screen, so the item leaves
				// view before onLost fires.
				pos.y = TouchObject.screenToWorldY(-Screen.height/2f) - 100;
				float flyDist = Mathf.Abs(pos.y - transform.position.y);
				float flyTime = fallTime * flyDist / 768;

				Hashtable args = iTween.Hash(
					"position", pos,
					"time", fallTime,
					"easetype", "linear",
					"oncomplete", "onLost"
				);		

				iTween.MoveTo(gameObject, args);

				if(onFallAction != null)
					onFallAction(gameObject.GetInstanceID());
			}
		}
	}

	public void Go()
	{
		state = State.SLEEP;
		startTime = Time.time;
	}

	public bool Ready()
	{
		if(state == State.SLEEP)
			return false;
		return true;
	}

	public void Take()
	{
		if(Ready())
		{
			state = State.COLLECTED;

			Vector3 pos = transform.position;
			pos.y = TouchObject.screenToWorldY(Screen.height/2f);

			Hashtable args = iTween.Hash(
				"position", pos,
				"time", fallTime,
				"easetype", "linear",
				"oncomplete", "onCollected"
			);		

			iTween.MoveTo(gameObject, args);
		}
	}

	void onLost()
	{
		if(onLostAction != null)
			onLostAction(gameObject.GetInstanceID());
	}

	void onCollected()
	{
		if(onCollectAction != null)
			onCollectAction(gameObject.GetInstanceID());
	}

}
