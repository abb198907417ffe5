/*
 * Drives the level HUD. Awake wires the pause button and finds the progress circle, three star
 * marker dots and three star sprites by name. The pause menu opens only once at a time: menuPause
 * tracks it, and the menu's kill callback clears it. InitStars places each dot on a circle
 * according to its threshold, and SetStars fills the first n star sprites.
 */
using UnityEngine;
using System;

public class Interface : ObjBase {
	private ProgressBarCircle progressCircle;
	private GameObject[] starDots;
	private SpriteTextureMap2D[] sprStars;
	private Menu menuPause;

	void Awake() {
		attachButonAction ("button-pause", onPause);

		progressCircle = findWithNameDeep ("PROGRESS-CIRCLE").GetComponent<ProgressBarCircle>();
		starDots = new GameObject[3];
		for (int i=0; i<3; i++) {
			starDots [i] = findWithNameDeep ("star-dot-" + (i + 1));
		}
		sprStars = new SpriteTextureMap2D[3];
		for (int i=0; i<3; i++) {
			sprStars [i] = findWithNameDeep ("star-" + (i + 1)).GetComponent<SpriteTextureMap2D>();
		}
	}

	public ProgressBar GetProgressBar(){
		return progressCircle;
	}

	public void onPause(){
		Debug.Log ("-- pause --");
		// A second tap while the menu is open does nothing.
		if (menuPause == null) {
			menuPause = PUBLIC.OpenMenu ("MENU-PAUSE").GetComponent<Menu>();
			menuPause.SetOnKillAction(onPauseClosed);
			//attach
			menuPause.transform.parent = transform;
			//activate
			menuPause.Activate();
		}
	}

	private void onPauseClosed(){
		menuPause = null;
	}

	protected void attachButonAction(string objName, Action action){
		GameObject obj = findWithNameDeep (objName);
		if (obj != null) {
			// A null action hides the object rather than leaving a button with no handler.
			if (action != null) {
				obj.SetActive (true);
				TouchObject touchy = obj.GetComponent<TouchObject>();
				if (touchy == null){
					touchy = obj.AddComponent<TouchObject>();
				}
				touchy.onTapActionExtern = action;
			} else {
				obj.SetActive (false);
			}
		}
	}

	public void SetProgressCircle(int valMax, int val){
		progressCircle.Init(valMax, val, val.ToString());
	}

	public void SetProgressCircle(int valMax, int val, string strVal){
		progressCircle.Init(valMax, val, strVal);
	}

	public void SetProgressCircle(int val, string strVal){
		progressCircle.SetCount(val, strVal);
	}

	public void SetProgressCircle(int val){
		SetProgressCircle(val, val.ToString());
	}

	public void InitStars(float cooperVal, float silverVal, float goldVal){
		float[] vals = new float[]{cooperVal, silverVal, goldVal};
		for (int i=0; i<vals.Length; i++) {
			// The angle runs clockwise from the top in proportion to the value over cooperVal.
			// With 5, 2 and 1, the silver dot sits at π/2 − 0.8π and the gold dot at π/2 − 0.4π. A
			// cooperVal of 0 gives NaN or infinite angles.
			float angle = (float)(Math.PI/2 - vals[i]*2*Math.PI/cooperVal);
			// Only x and y set the radius, so each dot keeps its distance from the center and its
			// z.
			float mag = ((Vector2)starDots[i].transform.localPosition).magnitude;
			Vector3 v = new Vector3((float)(mag*Mathf.Cos(angle)), (float)(mag*Mathf.Sin(angle)), starDots[i].transform.localPosition.z);
			starDots[i].transform.localPosition = v;
		}
	}

	/// <summary>
	/// Stars from mistakes on a circle of maxFailCount: gold holds with none, silver with one. The
	/// marks stand at maxFailCount, 2 and 1, as in the games that pass them with this rule.
	/// </summary>
	public void InitStars(int maxFailCount){
		InitStars(maxFailCount, 2, 1);
	}

	/// <summary>
	/// For 2 stars, sprites 0 and 1 become full and sprite 2 empty; values above 3 fill all three,
	/// and 0 or less fills none.
	/// </summary>
	public void SetStars(int stars){
		for (int i=0; i<3; i++) {
			if (i+1 <= stars){
				sprStars[i].setPictureName ("star-full.png");
			}else{
				sprStars[i].setPictureName ("star-empty.png");
			}
		}
	}
}
