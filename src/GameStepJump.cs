/*
 * Runs a step-and-jump game in which the walker stays in place and the STEPS container slides
 * beneath it. A step or jump tweens the container by one or two stepSize. When the tween
 * completes, UpdateSteps drops passed steps and spawns new ones ahead, and FindStep looks for a
 * step under the walker. A landing adds that step's stepCount to the score up to maxCount. A miss,
 * or a step that stops being available under the walker, costs one of maxFailCount lives and
 * returns the walker to its previous step. isMoving blocks input during every tween.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//*************************************************
public class GameStepJump : Game {
	public string walkerName="WALKER";
	public AnimationClip clipIdle;
	public AnimationClip clipStep;
	public AnimationClip clipJump;
	public GameObject[] stepProtos;
	public string segsContainer="SEGS";
	public float stepSize=200;
	public float stepRadius=50;
	public AudioClip onStepAudio;
	public AudioClip onJumpAudio;
	public AudioClip onCorrectAudio;
	public AudioClip onFailAudio;
	/// <summary>
	/// The sign sets the scroll direction: with -1, new steps are placed toward lower x and the
	/// container slides toward +x.
	/// </summary>
	public float stepDir=-1;
	public int maxCount=30;
	public int maxFailCount=3;

	private Animation walker;

	private GameObject steps;
	private bool isMoving;
	private int count;
	private int failCount;
	private GameStepJump_Step currStep;
	private GameStepJump_Step prevStep;
	private Vector3 walkerBasePos=Vector3.zero;
	private ProgressBar progress;
	private ProgressBar progressFail;
	private int stepItemCount;
	/// <summary>
	/// Init raises this to the largest stepCount among the prototypes, which bounds step choice and
	/// how far past the screen UpdateSteps fills.
	/// </summary>
	private int maxStepsCount=1;

	/// <summary>
	/// With maxFailCount 3, 0 misses give 3 stars, 1 gives 2, 2 gives 1 and 3 give 0.
	/// </summary>
	protected override int currStars(){
		if(failCount==0){
			return 3;
		}else{
			if(failCount==1){
				return 2;
			}else{
				if(failCount<maxFailCount){
					return 1;
				}else{
					return 0;
				}
			}
		}
	}

	protected override void Init(){
		foreach(GameObject proto in stepProtos){
			GameStepJump_Step step=proto.GetComponent<GameStepJump_Step>();
			if(step!=null){
				maxStepsCount=Mathf.Max(maxStepsCount,step.stepCount);
			}
		}
		Menu.attachTapAction(gameObject,"button-jump",onJump);
		Menu.attachTapAction(gameObject,"button-step",onStep);
		GameObject wlk=findWithNameDeep(walkerName);
		walkerBasePos=wlk.transform.position;
		walker=wlk.GetComponent<Animation>();
		if(walker==null){
			walker=wlk.AddComponent<Animation>();
		}
		SetAnimation(walker,clipIdle);
		walker.Play();
		steps=new GameObject("STEPS");
		steps.transform.parent=transform;
		// Puts the container 5 units further along z than the walker.
		steps.transform.position=walker.transform.position+Vector3.forward*5;
		UpdateSteps();
		progress=findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progress.Init(maxCount);
		progressFail=findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
		progressFail.Init(maxFailCount,maxFailCount);
		interFace.SetProgressCircle(maxFailCount,maxFailCount);
		interFace.InitStars(maxFailCount,2,1);
	}
	private void onStep(){
		onMove(clipStep,onStepAudio,stepSize);
	}
	private void onJump(){
		onMove(clipJump,onJumpAudio,stepSize*2);
	}
	private void onMove(AnimationClip clip,AudioClip audioClip,float dx){
		if(!isMoving && !finished){
			if(currStep!=null){
				prevStep=currStep;
			}
			currStep=null;
			playAudio(audioClip);
			SetAnimation(walker,clip);
			// Unparents the walker from its step so it stays put while the container moves under
			// it.
			walker.transform.parent=this.transform;
			walker.Play();
			float dt=clip.length;
			// With stepSize 200 and stepDir -1, a jump gives left times -400, a +400 shift on x
			// over the clip's length.
			Vector3 posTo=steps.transform.position+Vector3.left*dx*stepDir;
			iTween.MoveTo(steps,iTween.Hash("position",posTo,"time",dt,"islocal",true
				,"easetype","linear","oncompletetarget",gameObject,"oncomplete","onMoveComplete"));
			isMoving=true;
		}
	}
	private void onMoveComplete(){
		UpdateSteps();
		// UpdateSteps runs first so that freshly spawned steps are searched too.
		GameStepJump_Step step=FindStep(walker.transform.position);
		PlayAnimation(walker,clipIdle);
		SetAnimationSpeed(walker,1);
		if(step!=null){
			currStep=step;
			step.Attach(walker.gameObject);
			playAudio(onCorrectAudio);
			// Every landing is scored. When the platform does not move and the walker ended more
			// than stepRadius from its base position, the container is also slid back to line the
			// walker up.
			if(step.moving || (walker.transform.position-walkerBasePos).magnitude<=stepRadius){
				isMoving=false;
			}else{
				CorrectWalkerPlace();
			}
			// A multi-slot step scores its whole stepCount, so count can pass maxCount.
			count+=step.stepCount;
			progress.SetCount(count);
			if(count>=maxCount){
				GameWin(currStars(),"mistakes",failCount);
				finished=true;
			}
		}else{
			Debug.Log("step == null");
			OnFailStep();
		}
	}
	private void OnFailStep(){
		// On the last life isMoving is never cleared, so input stays blocked until GameFail runs
		// after the fail sound.
		isMoving=true;
		failCount++;
		progressFail.SetCount(maxFailCount-failCount);
		interFace.SetProgressCircle(maxFailCount-failCount);
		playAudio(onFailAudio);
		if(failCount>=maxFailCount){
			StartCoroutine(IEGameFail(onFailAudio.length));
		}else{
			// Reattaches to the step left behind, then slides the container until the walker is
			// back over its base position.
			currStep=prevStep;
			prevStep.Attach(walker.gameObject);
			CorrectWalkerPlace();
		}
	}
	private IEnumerator IEGameFail(float delay){
		yield return new WaitForSeconds(delay);
		GameFail();
	}
	private void CorrectWalkerPlace(){
		Vector3 ds=walkerBasePos-walker.transform.position;
		Vector3 to=steps.transform.position+ds;
		// Moves at 1000 units per second, so 150 units off takes 0.15 seconds.
		float dt=ds.magnitude/1000;
		isMoving=true;
		iTween.MoveTo(steps,iTween.Hash("position",to,"time",dt,"islocal",true
			,"easetype","linear","oncompletetarget",gameObject,"oncomplete","onCorrectComplete"));
	}
	private void onCorrectComplete(){
		isMoving=false;
	}
	private GameStepJump_Step FindStep(Vector3 pos){
		List<GameObject> list=GetChildsList(steps);
		foreach(GameObject obj in list){
			GameStepJump_Step step=obj.GetComponent<GameStepJump_Step>();
			// Only the x difference is checked, and the first child within stepRadius is returned.
			Vector2 ds=(Vector2)step.GetPlace()-(Vector2)pos;
			if(Mathf.Abs(ds.x)<stepRadius){
				return step;
			}
		}
		return null;
	}
	private GameObject GetStep(bool moving,int maxSteps){
		List<GameObject> arr=new List<GameObject>();
		// Fraction of the course done (12 of 30 gives 0.4), which is matched against each
		// prototype's wayRateFrom..wayRateTo window.
		float wayRate=(float)count/(float)maxCount;
		bool isMovingGot=false;
		foreach(GameObject obj in stepProtos){
			GameStepJump_Step step=obj.GetComponent<GameStepJump_Step>();
			if(wayRate>=step.wayRateFrom && wayRate<=step.wayRateTo && step.stepCount<=maxSteps){
				arr.Add(obj);
				if(step.moving==moving){
					isMovingGot=true;
				}
			}
		}
		int n=UnityEngine.Random.Range(0,arr.Count);
		GameStepJump_Step stepResult=arr[n].GetComponent<GameStepJump_Step>();
		// When the allowed protos include one whose moving flag matches the request, picks are
		// retried until the moving flag matches; the result is a fresh active copy with a numbered name.
		if(isMovingGot && (stepResult.moving!=moving)){
			return GetStep(moving,maxSteps);
		}else{
			stepItemCount++;
			GameObject obj2=(GameObject)Instantiate(arr[n]);
			obj2.SetActive(true);
			obj2.name=arr[n].name+"-"+stepItemCount;
			return obj2;
		}
	}
	private void UpdateSteps(){
		List<GameObject> list=GetChildsList(steps);
		Vector3 posNext=steps.transform.position;
		bool moving=true;
		int maxSteps=1;
		// Visible world x range, widened by two steps on each side.
		float minX=TouchObject.screenToWorldX(-Screen.width/2f)-stepSize*2;
		float maxX=TouchObject.screenToWorldX(Screen.width/2f)+stepSize*2;
		if(list != null && list.Count>0){
			GameObject min=list[0];
			List<GameObject> listDelete=new List<GameObject>();
			foreach(GameObject obj in list){
				int stepCount=1;
				GameStepJump_Step stepObj=obj.GetComponent<GameStepJump_Step>();
				if(stepObj!=null){
					stepCount=stepObj.stepCount;
				}
				// min ends up as the leading step: the smallest x when stepDir is negative and the
				// largest when positive. Steps more than stepCount+1 steps past the trailing edge
				// are queued for deletion.
				if(stepDir<0){
					if(obj.transform.position.x>(maxX+(stepCount+1)*stepSize)){
						listDelete.Add(obj);
					}else{
						if(min.transform.position.x>obj.transform.position.x){
							min=obj;
						}
					}
				}
				if(stepDir>0){
					if(obj.transform.position.x<(minX-(stepCount+1)*stepSize)){
						listDelete.Add(obj);
					}else{
						if(min.transform.position.x<obj.transform.position.x){
							min=obj;
						}
					}
				}
			}
			int minCount=1;
			GameStepJump_Step minObj=min.GetComponent<GameStepJump_Step>();
			if(minObj!=null){
				minCount=minObj.stepCount;
				moving=minObj.moving;
				maxSteps=minObj.stepCount;
			}
			// The next free slot is one full step length past the leading step, and that step's
			// moving flag and stepCount seed the generation below.
			posNext=min.transform.position+Vector3.right*stepDir*stepSize*minCount;
			if(listDelete.Count>0){
				foreach(GameObject obj in listDelete){
					Delete(obj);
				}
			}
		}
		float ds=posNext.x-minX;
		if(stepDir>0){
			ds=maxX-posNext.x;
		}
		if(ds>0){
			bool moving2=moving;
			// With ds 650 and stepSize 200, num is 4; with maxStepsCount 2, slots are filled while
			// n stays under 8.
			int num=Mathf.CeilToInt(ds/stepSize);
			int prevStepCount=1;
			// n advances by the last placed step's stepCount, so a multi-slot step occupies that
			// many slots.
			for(int n=0;n<(num+maxStepsCount*2);n+=(prevStepCount)){
				// A moving step is requested at even odds only after a non-moving one, so two
				// moving steps are never requested in a row.
				if(!moving2 && UnityEngine.Random.Range(-1.0f,1.0f)>0){
					moving2=true;
				}else{
					moving2=false;
				}
				// After a single-slot step any length up to maxStepsCount may follow; after a
				// longer step, the next one is capped at that length.
				if(maxSteps<=1){
					maxSteps=maxStepsCount;
				}
				GameObject obj=GetStep(moving2,maxSteps);
				GameStepJump_Step step=obj.GetComponent<GameStepJump_Step>();
				int nextStepCount=1;
				if(step!=null){
					nextStepCount=Mathf.Max(prevStepCount,step.stepCount);
					prevStepCount=step.stepCount;
					maxSteps=step.stepCount;
					// Seeds prevStep so OnFailStep has a step to return to before the first
					// landing.
					if(prevStep==null){
						prevStep=step;
						Debug.Log("prevStep="+prevStep);
					}
				}else{
					prevStepCount=1;
				}
				obj.transform.position=posNext+stepDir*stepSize*n*Vector3.right;
				obj.transform.parent=steps.transform;
			}
		}
	}
	protected override void Update_This(){
		// Fails the walker when the step it rests on turns unavailable, as a hidden
		// GameStepJump_Fish does.
		if(!finished && !isMoving && currStep!=null && !currStep.IsAvailable()){
			OnFailStep();
		}
	}
	
	/// <summary>
	/// The left key jumps and the right key steps.
	/// </summary>
	protected override void onKeyboardLeft(){
		onJump();
	}

	protected override void onKeyboardRight(){
		onStep();
	}
}
