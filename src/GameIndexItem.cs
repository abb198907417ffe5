/*
 * Draws one tile of the level index. Init stores the level record and tap callback, then Redraw
 * shows the level's number, picture and earned stars, or a locked look when the record is null. A
 * level is tappable when it is the first, or when the previous level has at least one star;
 * otherwise its picture is dimmed to 30% and its collider disabled. Taps send the level id, or
 * null, to the owner's callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameIndexItem : TouchObject {

	public SpriteRenderer pic;

	public List<SpriteRenderer> starsSprites;

	RecordLevel recordLevel;

	Action<string> onTap;

	public void Init(RecordLevel recordLevel, Action<string> onTap){
		this.recordLevel = recordLevel;
		this.onTap = onTap;
		Redraw ();
	}

	void SetPicture (SpriteRenderer pic, string picName)
	{
		// Sprites are loaded from Resources under "index-items/" using the level's pic name.
		string pic_path = "index-items/" + picName;

		Sprite s = Resources.Load<Sprite> (pic_path);

		pic.sprite = s;
	}

	GameObject txtLockObj;

	public void Redraw(){
		// The lookups are cached on the first Redraw, so later redraws skip the search.
		if (txtLockObj == null) {
			txtLockObj = findWithNameDeep ("txt-locked");
		}

		if (pic == null) {
			pic 		= findWithNameDeep ("pic").GetComponent<SpriteRenderer> ();
		}

		if (recordLevel != null) {
			int index = LEVELS.GetLevelIndex (recordLevel.id);

			MenuClass.SetText (gameObject, "txt-number", (index + 1).ToString ());

			pic.gameObject.SetActive (true);

			SetPicture (pic, recordLevel.pic);

			if (txtLockObj != null) {
				txtLockObj.SetActive (false);
			}

			RecordLevel prev_level = LEVELS.GetPreviousLevel (recordLevel.id);

			// An index below 1 means the first level, which is always unlocked.
			if (index < 1 || (prev_level != null && ACCOUNT.GetStars (prev_level.id)>0)) {
				pic.color = new Color (pic.color.r, pic.color.g, pic.color.b, 1.0f);
				GetComponent<Collider>().enabled = true;
			} else {
				pic.color = new Color (pic.color.r, pic.color.g, pic.color.b, 0.30f);
				GetComponent<Collider>().enabled = false;
			}
			SetStars (ACCOUNT.GetStars (recordLevel.id));
		}
		else{
			outLockedInFree();
		}
	}
	void outLockedInFree(){

		if (pic != null) {
			pic.gameObject.SetActive(false);
		}

		if (txtLockObj != null) {
			txtLockObj.SetActive(true);
		}
		SetStars (0);
	}

	/// <summary>
	/// Shows the first `stars` sprites: 2 stars with three sprites shows sprites 0 and 1 and hides
	/// sprite 2.
	/// </summary>
	void SetStars (int stars)
	{
		for(int i=0;i<starsSprites.Count;i++){
			GameObject o = starsSprites [i].gameObject;

			if (stars < 1) {
				o.gameObject.SetActive (false);
			}
			else{
				o.SetActive (i+1<=stars);
			}
		}
	}

	protected override void onTapAction ()
	{
		if (onTap != null) {
			if(recordLevel != null){
				onTap(recordLevel.id);
			}
			else{
                onTap(null);
            }
		}
	}

}
