/*
 * Runs a jump game in which the player hangs on a target (a point or a rope of nested children),
 * climbs up or down that chain, and jumps a fixed distance to the right. A jump tweens the player
 * in location space while Update checks each frame for a catch; onJumpComplete checks once more
 * when the tween ends. onTarget parents the player to the caught target, then scrolls the location
 * so the player returns to its starting x, and onLocationMoved clears jumping. A miss plays a
 * fall, counts a failure and puts the player back on the last target until failCountMax is
 * reached. The jumping, climbing and falling flags gate input and catch checks.
 */
using UnityEngine;
using System.Collections.Generic;
public class GameRopeJump : Game
{
	public string playerName = "JUMPER";
	public string playerCoreName = "body";
	public float playerRadius = 50f;
	public float jumpDist = 300f;
	public string locationName = "LOCATION";
	public string targetsContainerName = "TARGETS";
	public string finishTargetName = "FINISH";
	public AnimationClip clipIdlePoint;
	public AnimationClip clipIdleRope;
	public AnimationClip clipJump;
	public AnimationClip clipClimpUp;
	public AnimationClip clipFail;

	public int failCountMax = 5;
	float finishDist;

	GameObject targetsContainer;
	GameObject lastTarget;
	GameObject finishTarget;
	Animation player;
	GameObject playerCore;
	Quaternion playerBaseRotation;
	float playerBaseX;
	List<GameObject> targets;
	GameObject location;
	int failCount;
	bool jumping;
	bool climbing;
	bool falling;

	ProgressBar progress;
	ProgressBar progressFail;

	/// <summary>
	/// Stars by failures: none gives 3, one gives 2, fewer than failCountMax gives 1, else 0; with
	/// the default of 5, four failures still earn 1 star.
	/// </summary>
	protected override int currStars(){
		if (failCount == 0){
			return 3;
		} else if (failCount == 1){
			return 2;
		} else if (failCount < failCountMax){
			return 1;
		}
		return 0;
	}
	protected override void Init(){
		player = findWithNameDeep(playerName).AddComponent<Animation>();
		playerCore = ObjBase.findWithNameDeep(player.gameObject, playerCoreName);
		playerBaseRotation = player.transform.rotation;
		// The player starts parented to a target, which becomes lastTarget and the reference point
		// for the finish distance.
		lastTarget = player.transform.parent.gameObject;
		finishTarget = findWithNameDeep(finishTargetName);
		ObjBase.PlayAnimation(player, clipIdlePoint);
		player.Play();
		location = findWithNameDeep(locationName);
		targetsContainer = ObjBase.findWithNameDeep (location, targetsContainerName);
		targets = ObjBase.GetChildsList(targetsContainer);
		Menu.attachTapAction(gameObject, "button-up", onUp);
		Menu.attachTapAction(gameObject, "button-down", onDown);
		Menu.attachTapAction(gameObject, "button-jump", onJump);
		finishDist = getFinishDist();
		progress = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progress.Init(Mathf.RoundToInt(finishDist));
		progressFail = findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
		progressFail.Init(failCountMax, failCountMax);
		interFace.InitStars(failCountMax, 2, 1);
		interFace.SetProgressCircle(failCountMax, failCountMax);
	}

	/// <summary>
	/// Remaining x distance from lastTarget to the finish, clamped at 0; for example, start at x
	/// 100 and finish at x 2100 give 2000.
	/// </summary>
	float getFinishDist(){
		var s = finishTarget.transform.position.x;
		var s0 = lastTarget.transform.position.x;
		return Mathf.Max(0, s - s0);
	}

	protected override void StartGame(){
		base.StartGame();
		// After each landing the location is shifted so the player's world x returns to this
		// value.
		playerBaseX = player.transform.position.x;
	}

	void onUp(){
		if (lastTarget != null){
			// Climbing up moves to the parent target and stops at the targets container, so the
			// top of a chain is the highest reachable point.
			GameObject upper = lastTarget.transform.parent.gameObject;
			if (upper != targetsContainer){
				onClimp(upper);
			}
		}
	}

	void onDown(){
		if (lastTarget != null && lastTarget.transform.childCount > 0){
			GameObject down = lastTarget.transform.GetChild(0).gameObject;
			// The player is itself a child of lastTarget; if it sits at index 0, the child at
			// index 1 is taken instead.
			if (down != player.gameObject){
				onClimp(down);
			} else if (lastTarget.transform.childCount > 1){
				down = lastTarget.transform.GetChild(1).gameObject;
				onClimp(down);
			}
		}
	}

	void onClimp(GameObject target){
		if (!jumping && !climbing && !finished){
			Debug.Log("target: " + target.name);
			ObjBase.PlayAnimation(player, clipClimpUp);
			player.transform.parent = target.transform;
			// Keeps only local z, so the player slides to the new target's origin; onTarget runs
			// on completion with that target.
			var v = Vector3.zero + player.transform.localPosition.z * Vector3.forward;
			iTween.MoveTo(player.gameObject, iTween.Hash("position", v, "time", clipClimpUp.length, "islocal", true, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "onTarget", "oncompleteparams", target));
			climbing = true;
		}
	}

	void onJump(){
		if (!jumping && !climbing && !finished){
			player.transform.parent = location.transform;
			player.transform.rotation = playerBaseRotation;
			// Stops the departed target being caught again; onTarget already removes the root
			// entry of each target it lands on.
			targets.Remove(lastTarget);
			ObjBase.PlayAnimation(player, clipJump);
			var v = player.transform.localPosition + jumpDist * Vector3.right;
			iTween.MoveTo(player.gameObject, iTween.Hash("position", v, "time", clipJump.length, "islocal", true, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "onJumpComplete"));
			jumping = true;
		}
	}

	GameObject getTargetRoot(GameObject target){
		return getTargetRoot (target, findWithNameDeep(targetsContainerName));
	}

	/// <summary>
	/// Walks up parents to the direct child of the container, or returns null if the chain ends
	/// first; the recursive call goes through the one-argument overload, which finds the container
	/// by name again.
	/// </summary>
	GameObject getTargetRoot(GameObject target, GameObject targetsContainer){
		if (target.transform.parent == null){
			Debug.Log(target.name + " has no parent!");
			return null;
		}
		if (target.transform.parent.gameObject == targetsContainer){
			return target;
		}
		return getTargetRoot(target.transform.parent.gameObject);
	}

	void onJumpComplete(){
		var t = getNearTarget();
		onTarget(t);
	}

	void onTarget(GameObject target){
		iTween.Stop(player.gameObject);
		if (target != null){
			Debug.Log("onJumpComplete: " + target.name);
			lastTarget = target;
			var root = getTargetRoot(target);
			// Removing the root means no part of this chain can be caught on later jumps.
			targets.Remove(root);
			
			player.transform.parent = target.transform;
			player.transform.localRotation = playerBaseRotation;
			if (target.tag == "POINT"){
				ObjBase.PlayAnimation(player, clipIdlePoint);
			} else {
				ObjBase.PlayAnimation(player, clipIdleRope);
			}
			player.transform.localPosition = Vector3.forward * player.transform.localPosition.z;
			if (lastTarget == finishTarget){
				GameWin(currStars (), "mistakes", failCount);
				finished = true;
			} else if (jumping){
				float d = playerBaseX - player.transform.position.x;
				var v = location.transform.position + Vector3.right * d;
				iTween.MoveTo(location, iTween.Hash("position", v, "time", 0.5f, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "onLocationMoved"));
			} else {
				// Climbs and returns after a fall end here, because onFailComplete clears jumping
				// before calling onTarget.
				climbing = false;
			}
		} else {
			Debug.Log("fail");
			onFail();
		}
		// Shows distance covered: the starting gap minus the gap from the current lastTarget to
		// the finish.
		progress.SetCount(finishDist - getFinishDist());
	}

	void onLocationMoved(){
		jumping = false;
	}

	void onFail(){
		falling = true;
		ObjBase.PlayAnimation(player, clipFail);
		var v = player.transform.localPosition;
		v.y = -1000;
		// Drops to local y -1000 over twice the fail clip length; falling keeps Update from
		// catching anything on the way down.
		iTween.MoveTo(player.gameObject, iTween.Hash("position", v, "time", 2 * clipFail.length, "islocal", true, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "onFailComplete"));
	}

	void onFailComplete(){
		falling = false;
		failCount++;
		progressFail.SetCount(failCountMax - failCount);
		interFace.SetProgressCircle(failCountMax - failCount);
		jumping = false;
		if (failCount >= failCountMax){
			GameFail();
		} else {
			// Below the limit the player is put back on lastTarget without a scroll, since jumping
			// is already false.
			onTarget(lastTarget);
		}
	}

	/// <summary>
	/// Returns the first catchable target in list order, not the closest one.
	/// </summary>
	GameObject getNearTarget(){
		GameObject t = null;
		for (int i = 0; i < targets.Count; i++){
			t = getNear(targets[i]);
			if (t != null){
				return t;
			}
		}
		return null;
	}

	/// <summary>
	/// Distances use x and y only. The player catches an object within playerRadius of its
	/// position; failing that, if the object has a BoxCollider and is near enough, the player's
	/// point in its local space is tested against the box enlarged by playerRadius on each side.
	/// Children are searched recursively after that.
	/// </summary>
	GameObject getNear(GameObject obj){
		Vector3 objCore = obj.transform.position;
		Vector3 pos = playerCore.transform.position;
		var col = obj.GetComponent<BoxCollider>();
		if (col != null){
			objCore = obj.transform.TransformPoint (col.center);
		}
		objCore = obj.transform.position;
		float dist = ((Vector2)(pos - objCore)).magnitude;
		if (dist <= playerRadius){
			return obj;
		} else if (col != null){
			if (dist < 2*playerRadius || dist < col.size.magnitude){
				var q = obj.transform.InverseTransformPoint(pos);
				// For example, with center x 0, size x 100 and radius 50, q.x must lie between
				// -100 and 100.
				if (q.x >= col.center.x - col.size.x/2 - playerRadius && q.x <= col.center.x + col.size.x/2 + playerRadius){
					if (q.y >= col.center.y - col.size.y/2 - playerRadius && q.y <= col.center.y + col.size.y/2 + playerRadius){
						return obj;
					}
				}
			}
		}
		if (obj.transform.childCount > 0){
			for (int i = 0; i < obj.transform.childCount; i++){
				var t = getNear(obj.transform.GetChild(i).gameObject);
				if (t != null){
					return t;
				}
			}
		}
		return null;
	}

	Vector3 getObjectCore(GameObject obj){
		var col = obj.GetComponent<BoxCollider>();
		if (col != null){
			return obj.transform.TransformPoint (col.center);
		}
		return obj.transform.position;
	}

	void Update(){
		// While jumping, every frame checks for a catch, so the player can grab a target in
		// mid-flight before the tween ends. A fall after a miss catches nothing.
		if (started && jumping && !falling){
			var t = getNearTarget();
			if (t != null){
				Debug.Log("target catched: " + t.name);
				onTarget(t);
			}
		}
	}
}
