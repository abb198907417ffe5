/*
 * Runs a numbered slide sequence from 1 to slideCount, building each slide from a
 * SpriteTextureMap2D given the picture name slideName plus the number. The first child at Start
 * serves only as a template: its shared material is kept in mat for every generated slide, then
 * the child is destroyed. Update_This advances dTime, and updateSlide steps slideNum by dir and
 * swaps the child, with slideLastDelay on the last slide.
 */
using UnityEngine;

/// Sprite to sprite animator.
public class ObjectSliderSprite : TouchObject {
	
	public string startMessage;
	
	public bool switchOnTap;
	
	public bool autoPlay;
	public float autoPlayDelay;
	
	public bool loop;	
	/// <summary>
	/// Plays the slides forward and then back; otherwise restarts from the first slide.
	/// </summary>
	public bool frontAndBack = true;
	
	public bool randomStartSlide; 

	public string slideName = "none";
	
	/// <summary>
	/// The number of slides (named like <slideName>num)
	/// </summary>
	public int slideCount = 1;
	public float slideDelay = 0.5f;
	/// time delay after last sprite was showed and next start animation
	public float slideLastDelay = 1f;
	
	GameObject slide;
	int slideNum = 1;
	float dTime;
	bool isPlay;
	/// <summary>
	/// Shared by all generated slides; stays null if there was no child at Start.
	/// </summary>
	Material mat;
	
	int dir = 1;
	
	// Use this for initialization
	void Start () {
		if (transform.childCount>0) {
			slide = transform.GetChild(0).gameObject;
		}
		if (slide) { 
			mat = slide.GetComponent<Renderer>().sharedMaterial;
			deleteSlide(slide);
		}
		if (randomStartSlide) {
			// The integer Range yields 1 through slideCount.
			slideNum = Mathf.Min(slideCount,(int)Mathf.Round(UnityEngine.Random.Range(1,slideCount+1)));
		}
		slide = getSlide(slideNum);
	}
	
	protected override void CatchMessage(string message) {
		if (message!=null && message.Length>0 && message==startMessage) {
			startPlay();
			
			playAudio();
			if (onTapMessage!=null && onTapMessage.Length>0) SendMessage(onTapMessage);
		}
	}
	
	void startPlay() {
		dir = 1;
		isPlay = true;
		dTime = 0;
		if (slide!=null && !randomStartSlide) slideNum = 1;
	}
	
	protected override void  onTapAction ()
	{
		if (!switchOnTap) {
			if (!loop) {
				if (!isPlay) startPlay();
			} else {
				// With loop on, a tap pauses or resumes.
				isPlay = !isPlay;
			}
		} else {
			updateSlide();
			isPlay = false;
		}
	}
	
	// Update is called once per frame
	protected override void Update_This () { 
		if (isPlay) {
			dTime += Time.deltaTime;
			if (isTime(dTime)) {
				updateSlide();
				dTime = 0;
			}
		} else {
			checkAutoPlay();
		}
	}
	
	void checkAutoPlay() {
		if (autoPlay) {
			dTime += Time.deltaTime;
			if (dTime>=autoPlayDelay) {
				isPlay = true;
				slideNum = 1;
				dir = 1;
			}
		}
	}
	
	bool isTime(float dt) {
		bool r = false;
		// The last slide waits slideLastDelay, the others slideDelay.
		if (slideNum==slideCount && dt>=slideLastDelay) r=true;
		if (slideNum!=slideCount && dt>=slideDelay) r=true;
		return r;
	}
	
	void updateSlide() {
		slideNum = slideNum+dir;
		
		// Without frontAndBack the first backward step jumps to 1, so 3 slides run 1,2,3,1.
		if (!frontAndBack && dir<0) {
			slideNum = 1;
			dir = 1;
		}
		
		if (slideNum>=slideCount) if (dir>0) dir = -1;
		// Without loop, playback ends on reaching slide 1, after one full pass.
		if (slideNum<=1&&!loop) isPlay = false;
		// At the first slide the direction turns forward again.
		if (slideNum<=1) if (dir<0) dir = 1;
		
		GameObject newSlide = getSlide(slideNum);
		if (slide!=null) deleteSlide(slide);
		slide = newSlide;
	}
	
	GameObject getSlide(int n) {
		GameObject newObj = null;
		string name = slideName+n.ToString();
		
		// A temporary object gets the component, material and picture name; it is cloned as the
		// slide only when its MeshFilter reports a mesh, and the temporary is destroyed either
		// way.
		GameObject go = new GameObject();
		go.AddComponent<SpriteTextureMap2D>();
		go.GetComponent<Renderer>().sharedMaterial = mat;
		SpriteTextureMap2D stm2D = go.GetComponent<SpriteTextureMap2D>();
		stm2D.setPictureName(name);
		if (go.GetComponent<MeshFilter>().mesh!=null) {
			newObj = Instantiate(go, transform.position, transform.rotation) as GameObject;
			newObj.transform.parent = this.transform;
		}
		Destroy(go);
		return newObj;
	}
	
	void deleteSlide(GameObject obj) {
		// Removes the old slide at once rather than at the end of the frame.
		DestroyImmediate(obj);
	}
}
