/*
 * Runs a line puzzle where each segment sprite is shifted vertically in fractions of its height,
 * and the row can optionally be cycled left or right. Init scrambles the segments without
 * animation. Tapping a segment button moves the nearest segment one step through SetStep and
 * SetStepComplete, and the side buttons cycle column order through OnMove and OnMoveComplete. A
 * shared busy flag allows only one animation at a time. After each animation, CheckFinish and
 * CheckHelp compare every segment object with its recorded start position.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamePuzzleLine : Game
{
	/// <summary>
	/// Positions in one vertical cycle: a segment at step k is raised by k*segHeight/steps, so with
	/// steps 4, step 1 sits a quarter of the sprite height up.
	/// </summary>
	public int steps = 4;
	public float stepTime = 0.3f;
	public SpriteRenderer[] segs;
	public TouchObject[] buttons;
	public int[] buttonsDir;
	public TouchObject buttonLeft;
	public TouchObject buttonRight;
	public TouchObject buttonOk;

	public AudioClip audioSegMove;
	public AudioClip audioComplete;

	float segHeight;

	Vector3[] segsBasePos;
	/// <summary>
	/// Indexed like segs (by object, not by current column) and kept by SetStep in 0..steps-1 for a
	/// positive steps.
	/// </summary>
	int[] segsStep;

	/// <summary>
	/// Segment objects in current left-to-right slot order; after each row move, slot i is snapped
	/// to the x of segsBasePos[i].
	/// </summary>
	List<GameObject> segsList;
	
	bool helpActive = false;

	bool busy;

	protected override void Init()
	{
		if (ACCOUNT.GetStars(Game.currLevel.id) < 1 || ACCOUNT.GetFailsInRow(Game.currLevel.id) > 0) helpActive = true;	
		
		if (buttonOk != null) buttonOk.gameObject.SetActive(false);
		
		segsList = new List<GameObject>();
		for (int i = 0; i < segs.Length; ++i) {
			segsList.Add(segs[i].gameObject);	
		}

		SpriteRenderer s = segs[0];
		segHeight = s.sprite.rect.height;

		segsStep = new int[segs.Length];
		segsBasePos = new Vector3[segs.Length];
		for (int i = 0; i < segsBasePos.Length; ++i) {
			segsBasePos[i] = segs[i].transform.localPosition;
			segsStep[i] = 0;

			if (buttons[i] != null) {
				buttons[i].onTapActionExternId = OnTap;
			}

			// The integer Random.Range excludes its upper bound, so each segment starts 1..steps-1
			// steps off and never level. dt 0 applies the step at once through SetStepComplete.
			int step = Random.Range(1, steps)*buttonsDir[i];
			SetStep(i, step, 0);
		}

		if (buttonLeft != null) {
			buttonLeft.onTapActionExtern = OnLeft;	
		}
		if (buttonRight != null) {
			buttonRight.onTapActionExtern = OnRight;	
		}
		if (buttonLeft != null || buttonRight != null) {
			// Scrambles column order with instant right shifts; OnMove reads segsList[1], so this
			// needs at least two segments.
			int moves = Random.Range(1, segs.Length-1);
			for (; moves > 0; moves--) {
				OnMove(1, 0);
			}
		}
	}

	protected override void StartGame() {
		base.StartGame();
		CheckHelp();	
	}

	void SetStep(int index, int step, float dt) {
		if (!busy && !finished) {
			busy = true;

			SpriteRenderer s = segs[index];
			// The tween target uses the unwrapped step: with steps 4 and step 5, the segment
			// slides to 5/4 of its height, then SetStepComplete snaps it to the wrapped 1/4.
			float h = step * segHeight / steps;
			Vector3 v = segs[index].transform.localPosition;
			v.y = segsBasePos[index].y + h;
			// This is a floored modulo, so negative steps wrap too: step -1 with steps 4 gives -1
			// - (-1)*4 = 3.
			step -= Mathf.FloorToInt((float)step / steps) * steps;
			if (Mathf.Abs(step) == Mathf.Abs(steps)) step = 0;

			segsStep[index] = step;
			
			if (dt > 0) {
				iTween.MoveTo(s.gameObject, iTween.Hash("position", v, "time", dt, "easetype", "linear", "islocal", true, 
					"oncompletetarget", gameObject, "oncomplete", "SetStepComplete", "oncompleteparams", index));
				playAudio(audioSegMove);
			}
			else {
				SetStepComplete(index);
			}		
		}
	}
	/// <summary>
	/// Called on tween completion, or directly for dt 0. It places the segment by its wrapped step,
	/// releases busy, then checks for a win and refreshes the hint.
	/// </summary>
	void SetStepComplete(int index) {
		int step = segsStep[index];
		Vector3 v = segs[index].transform.localPosition;
		float h = step * segHeight / steps;
		v.y = segsBasePos[index].y + h;
		segs[index].transform.localPosition = v;
			
		busy = false;

		CheckFinish();
		CheckHelp();	
	}
	void AddStep(int index, int dir) {
		// Only the sign of dir counts, so each tap moves one step; Mathf.Sign returns 1 for 0.
		int step = segsStep[index] + Mathf.RoundToInt(Mathf.Sign(dir));
		SetStep(index, step, stepTime);	
	}

	int GetButtonIndex(int id) {
		for (int i = 0; i < buttons.Length; ++i) {
			if (buttons[i] != null)
			if (buttons[i].gameObject.GetInstanceID() == id) {
				return i;	
			}
		}
		return -1;
	}
	/// <summary>
	/// Row moves carry segments between columns while the buttons stay put, so a tap acts on
	/// whichever segment is now closest in world x to that button.
	/// </summary>
	int SearchNearestSegIndex(int id) {
		int b = GetButtonIndex(id);
		float dIndexMin = float.MaxValue;
		int index = -1;
		for (int i = 0; i < segs.Length; ++i) {
			if (segs[i] != null) {
				float dIndex = Mathf.Abs(segs[i].transform.position.x - buttons[b].transform.position.x);
				if (dIndex < dIndexMin) {
					index = i;
					dIndexMin = dIndex;
				}
			}
		}
		return index;
	}
	void OnTap(int id) {
		int b = GetButtonIndex(id);
		int index = SearchNearestSegIndex(id);
		if (index >= 0 && b >= 0) {
			AddStep(index, buttonsDir[b]);
		}
	}

	void OnLeft() {
		OnMove(-1, stepTime);
	}
	void OnRight() {
		OnMove(1, stepTime);
	}
	void OnMove(int dir, float dt) {
		if (!busy) {
			busy = true;

			float d = Mathf.Abs(segsList[1].transform.localPosition.x - segsList[0].transform.localPosition.x);
			GameObject sp = null;
			Vector3 v;
			// With slots at x 0,1,2,3 and dir 1, the list becomes [s3,s0,s1,s2]. A copy of s3
			// enters from x -1 to 0 while every real segment slides one column right. On
			// completion, s3 is snapped from x 4 back to slot 0 and the copy is destroyed.
			if (dir < 0) {
				sp = segsList[0];
				v = segsList[segsList.Count-1].transform.localPosition;

				segsList.Add(segsList[0]);
				segsList.RemoveAt(0);
			}
			else {
				sp = segsList[segsList.Count-1];
				v = segsList[0].transform.localPosition;
				
				segsList.Insert(0, segsList[segsList.Count-1]);
				segsList.RemoveAt(segsList.Count-1);
			}

			if (dt > 0) {
				// The copy keeps the wrapping segment's vertical offset, so it looks the same
				// while entering from the other side.
				v.y = sp.transform.localPosition.y;
				GameObject sp1 = GameObject.Instantiate(sp);
				sp1.transform.SetParent(sp.transform.parent);
				sp1.transform.localPosition = v + Vector3.left*d*dir;
				
				for (int i = 0; i < segsList.Count; ++i) {
					Vector3 tv = segsList[i].transform.localPosition;
					tv.x += d*dir;
					iTween.MoveTo(segsList[i].gameObject, iTween.Hash("position", tv, "time", stepTime, "easetype", "linear", "islocal", true));
				}
				
				Vector3 v1 = sp1.transform.localPosition + Vector3.right*d*dir;
				iTween.MoveTo(sp1.gameObject, iTween.Hash("position", v1, "time", stepTime, "easetype", "linear", "islocal", true, 
					"oncompletetarget", gameObject, "oncomplete", "OnMoveComplete", "oncompleteparams", sp1));
			
				playAudio(audioSegMove);
			}
			else {
				OnMoveComplete();
			}
		}
	}
	void OnMoveComplete(GameObject segToKill = null) {
		if (segToKill != null) {
			GameObject.DestroyImmediate(segToKill);
		}
		// Only x is reset, so each segment keeps its own vertical step as it changes column.
		for (int i = 0; i < segsList.Count; ++i) {
			iTween.Stop(segsList[i].gameObject);
			Vector3 v = segsList[i].transform.localPosition;
			v.x = segsBasePos[i].x;
			segsList[i].transform.localPosition = v;
		}
		busy = false;

		CheckHelp();
		CheckFinish();
	}

	void CheckFinish() {
		if (started && !finished) {
			bool f = true;
			for (int i = 0; i < segs.Length; ++i) {
				// The puzzle is solved only when every object is within 0.1 of its own original
				// local position, so both its column and its step must be restored.
				if ((segs[i].transform.localPosition - segsBasePos[i]).magnitude > 0.1f) {
					f = false;
					break;
				}
			}
			if (f) {
				finished = true;
				GameComplete();
			}
		}
	}

	void GameComplete() {
		// With an OK button, the win waits for that tap: play pauses, all controls hide, and OnOk
		// later unpauses and calls GameWin.
		if (buttonOk != null) {
			Pause();
			foreach (TouchObject b in buttons) {
				if (b != null) b.gameObject.SetActive(false);
			}
			if (buttonLeft != null) {
				buttonLeft.gameObject.SetActive(false);
			}
			if (buttonRight != null) {
				buttonRight.gameObject.SetActive(false);
			}
			buttonOk.onTapActionExtern = OnOk;
			buttonOk.gameObject.SetActive(true);
			playAudio(audioComplete);
		}
		else GameWin();
	}

	void OnOk() {
		UnPause();
		buttonOk.gameObject.SetActive(false);
		GameWin();
	}

	void CheckHelp() {
		if (helpActive) {
			int index = -1;
			for (int i = 0; i < segs.Length; ++i) {
				// The finger shows only on the button whose index matches the first misplaced
				// segment; when none is misplaced, the fingers keep their previous state.
				if ((segs[i].transform.localPosition - segsBasePos[i]).magnitude > 0.1f) {
					index = i;
					break;
				}
			}
			if (index >= 0) {
				for (int i = 0; i < buttons.Length; ++i) {
					if (buttons[i] != null) {
						GameObject go = ObjBase.findWithNameDeep(buttons[i].gameObject, "finger");
						if (go != null) {
							go.SetActive(index == i );
						}
					}
				}
			}
		}
	}

}
