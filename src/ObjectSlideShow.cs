using UnityEngine;

/// Controls slideshow of prefabs.
public class ObjectSlideShow : TouchObject {
	
	public string startMessage;
	
	public bool playOnAwake;
	public bool autoPlay;
	public bool loop;	
	
	public string[] slideNames;
	
	/// Current slide.
	GameObject slide;
	/// Current slide number.
	int slideNum;	
	/// Delay between removing current slide and launching new one.
	public float slideDelay = 0.2f;
	/// Time of creating of current slide.
	float lastTime;
	/// First start.
	bool firstPlay = true;
	
	/// Play is activated.
	bool playStarted;
	
	// Use this for initialization
	void Start () {
		if (transform.childCount>0) {
			// A child placed in the editor is removed and replaced by the first slide from
			// slideNames.
			slide = transform.GetChild(0).gameObject;
		}
		if (slide!=null) deleteSlide(slide);
		
		slide = getSlide(0);
	}
	
	/// Activates animation of current slide if it is.
	void playSlide() {
		firstPlay = false;
		if (slide.GetComponent<Animation>()!=null) {
			slide.GetComponent<Animation>().Play();
		} else {
			AnimatedSprite aSprite = slide.GetComponent<AnimatedSprite>();
			if (aSprite!=null) aSprite.Play();
		}
	}
	
	/// Checks if an object contains animation.
	bool hasAnimation(GameObject obj) {
		bool r = false;
		if (obj.GetComponent<Animation>()!=null) {
			r = true;
		} else {
			AnimatedSprite aSprite = obj.GetComponent<AnimatedSprite>();
			if (aSprite!=null) r = true;
		}
		return r;
	}
	
	/// Checks if an object contains animation which is playing now.
	bool isPlaying(GameObject obj) {
		bool r = false;
		if (obj.GetComponent<Animation>()!=null && obj.GetComponent<Animation>().isPlaying) {
			r = true;
		} else {
			AnimatedSprite aSprite = obj.GetComponent<AnimatedSprite>();
			if (aSprite!=null && aSprite.isPlaying()) r = true;
		}
		return r;
	}
	
	protected override void  onTapAction ()
	{
		print("onTapAction: "+hasAnimation(slide)+isPlaying(slide));
		activate();
	}
	
	void activate() {
		float dtime = Time.time-lastTime;
		playStarted = true;		
		// Taps closer together than slideDelay are ignored, and a slide whose animation is still
		// playing is not replaced.
		if (dtime>=slideDelay) {
				bool shouldStart = false;
				if (!hasAnimation(slide)) shouldStart = true;
				if (hasAnimation(slide) && !isPlaying(slide)) {
					shouldStart = true;
				}
				if (shouldStart) {
					print("activate");
					
					lastTime = Time.time;
					
					// if there is no animation in first slide, second will start in sliseDelay time
					if (firstPlay && hasAnimation(slide)) {
						playSlide();
					} else {
						updateSlide();
					}
				}
		}
	}
	
	protected override void  Update_This ()
	{
		bool shouldPlay = false;
		if (playOnAwake && firstPlay) shouldPlay = true;
		if (playStarted && loop) shouldPlay = true;
		// Once started, later slides advance by themselves as each animation ends.
		if (playStarted && slideNum>0) shouldPlay = true; 
		
		// Without autoPlay, playback stops at the last slide.
		if (slideNum>=slideNames.Length-1 && !autoPlay) shouldPlay = false;
		
		if (shouldPlay) activate();
	}
	
	
	/// Generates a new slide and deletes last.
	void updateSlide() {
		slideNum ++;
		// Wraps to the first slide after the last.
		if (slideNum>=slideNames.Length) slideNum = 0;
		
		GameObject newSlide = getSlide(slideNum); 
		if (slide!=null) deleteSlide(slide);
		slide = newSlide;
		
		// The new slide is moved to this object's parent, so a later Start on this object does not
		// see it as a child.
		slide.transform.parent = this.transform.parent;
		playSlide();
	}
	
	protected override void CatchMessage(string message) {
		// A null message would throw here.
		if (message.Length>0 && message == startMessage) {
			onTapAction();
		}
	}
	
	/// Creates slide by its name in slideNames[] array. Location prefab recommended to use -
	/// slides should be in Assets/Resources/
	GameObject getSlide(int n) {
		GameObject newObj = null;
		string name = slideNames[n];
		GameObject slideObjectBase = Resources.Load(name) as GameObject;
		if (slideObjectBase!=null) {
			newObj = Instantiate(slideObjectBase, transform.position, transform.rotation) as GameObject;
			newObj.transform.parent = this.transform;
		}
		return newObj;
	}
	
	void deleteSlide(GameObject obj) {
		// Clears the mesh before Destroy.
		if (obj.GetComponent<MeshFilter>()!=null && obj.GetComponent<MeshFilter>().mesh!=null) obj.GetComponent<MeshFilter>().mesh.Clear();
		Destroy(obj);
	}
}
