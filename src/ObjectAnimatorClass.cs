/*
 * Base for animators. It holds the shared message and timing settings and declares play, pause and
 * speed operations as empty virtual defaults for subclasses.
 */
using UnityEngine;

//usefull base class
//provides some methods

public class ObjectAnimatorClass : TouchObject {
	public string	onFinishMessage;
	public string	onLoopMessage;
	public string	messageToStart;
	public float	delayAnimation;
	public bool		isLoop;
	public float	onClickPause;
	public bool		frontAndBack;

	public virtual void Play() {}
	public virtual void Stop() {}
	public virtual void Pause() {}
	public virtual void UnPause() {}
	public virtual float getLength() {return 0;}
	public virtual float getSpeed() {return 0;}
	public virtual void setSpeed(float speed) { }

	//override
	protected override void CatchMessage(string message) {
		// An empty messageToStart never matches, because the message must be non-empty.
		if (message.Length>0 && message == messageToStart) {
			activateOnTap();
		} 
		 
	}

}
