/*
 * Runs a find-the-item round game in which several draggable spot markers are brought together
 * over the item named in the task cloud. Init hooks the spot touch and release callbacks and sizes
 * the progress bar and Randomizer to the item count. Each release checks whether the spots are
 * bunched, then tests their average position against the round's target. Caught items are nulled
 * in the list, and the game is won once the catch count reaches the starting item count.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSpotSearch : Game {
	public string spotsContainer="SPOTS";
	public string itemsContainer="BOOKS";
	public float catchRadius=100;
	public float catchSpotDist=50;
	public AudioClip onCatchAudio;
	public AudioClip onWrongAudio;
	public string onCatchMessage;
	public float waitTime=-1;
	private Randomizer rnd;
	private ObjectDrag[] spots;
	private List<GameObject> items;
	private float startRoundTime=-1;
	private int countMax=-1;
	private int currN=-1;
	private ProgressBar progress;
	private int count;
	protected override void Init(){
		GameObject[] spots_objs=GetChilds(gameObject,spotsContainer);
		spots=new ObjectDrag[spots_objs.Length];
		for(int i=0;i<spots_objs.Length;i++){
			spots[i]=spots_objs[i].GetComponent<ObjectDrag>();
			// This callback receives the touched spot's instance ID, which onTouchSpot compares
			// with each spot's GameObject ID.
			spots[i].onTouchActionExternId=onTouchSpot;
			spots[i].onReleaseAction=onReleaseSpot;
		}
		items=GetChildsList(gameObject,itemsContainer);
		countMax=items.Count;
		progress=findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progress.Init(countMax);
		rnd=new Randomizer(countMax);
		MenuClass.SetText(gameObject,"txt-task","---");
	}
	protected override void StartGame(){
		base.StartGame();
		startRound();
	}
	private void startRound(){
		currN=rnd.GetRandom();
		string txt="---";
		// A caught item's slot is null, so if its index comes up again the task text stays "---"
		// and no audio plays.
		if(items[currN]!=null){
			ObjectInfo info=items[currN].GetComponent<ObjectInfo>();
			txt=info.getText();
			info.PlayAudio();
		}
		MenuClass.SetText(gameObject,"txt-task",txt);
		GameObject obj=findWithNameDeep("cloud-task");
		ObjectScale scl=obj.GetComponent<ObjectScale>();
		// The pulse component is added in the first round only, and later rounds reuse it.
		if(scl==null){
			scl=obj.AddComponent<ObjectScale>();
			scl.scaleTo=1.1f;
			scl.scaleTime=1;
			scl.number=3;
		}
		scl.Play();
		startRoundTime=Time.time;
	}
	private void onTouchSpot(int id){
		// Disabling the other spots' colliders keeps a second spot from being grabbed during a
		// drag, and onReleaseSpot re-enables all of them.
		foreach(ObjectDrag spot in spots){
			if(spot.gameObject.GetInstanceID()!=id){
				spot.GetComponent<Collider>().enabled=false;
			}
		}
	}
	private void onReleaseSpot(int id){
		if(!finished){
			foreach(ObjectDrag spot in spots){
				spot.GetComponent<Collider>().enabled=true;
			}
			if(isSpotCatch()){
				Vector3 pos=Vector3.zero;
				foreach(ObjectDrag spot in spots){
					pos+=spot.transform.position;
				}
				pos/=spots.Length;
				// getNearBook returns -1 when nothing is within catchRadius; -1 never equals
				// currN, so that case plays onWrongAudio.
				int n=getNearBook(pos,catchRadius);
				if(n==currN){
					count++;
					itemFlyOut(items[n]);
					items[n]=null;
					progress.SetCount(count);
					SendMessage(onCatchMessage);
					if(count>=countMax){
						GameWin();
					}else{
						playAudio(onCatchAudio);
						startRound();
					}
				}else{
					playAudio(onWrongAudio);
				}
			}
		}
	}
	private void itemFlyOut(GameObject obj){
		stopBookAnime(obj);
		Vector3 pos=Vector3.up*384;
		// Adding Vector3.back times z zeroes z (z=5 gives 5-5=0) before the item moves to y=384
		// and shrinks to nothing over one second.
		obj.transform.position+=(Vector3.back*obj.transform.position.z);
		iTween.MoveTo(obj,pos,1);

		iTween.ScaleTo(obj,Vector3.zero,1);
	}
	private bool isSpotCatch(){
		// Only neighbours in array order are compared, on x and y alone; with catchSpotDist 50, a
		// 60-unit gap anywhere in the chain fails.
		for(int i=0;i<spots.Length-1;i++){
			if(((Vector2)(spots[i].transform.position-spots[i+1].transform.position)).magnitude>catchSpotDist){
				return false;
			}
		}
		return true;
	}
	private int getNearBook(Vector3 pos,float radius){
		// Returns the lowest-index remaining item under radius, not the closest one.
		for(int i=0;i<items.Count;i++){
			if(items[i]!=null){
				if(((Vector2)pos-(Vector2)items[i].transform.position).magnitude<radius){
					return i;
				}
			}
		}
		return -1;
	}
	private void playBookAnime(int n){
		if(n>=0 && n<items.Count){
			Animation anime=items[n].GetComponent<Animation>();
			if(anime!=null){
				anime.Play();
			}
		}
	}
	private void stopBookAnime(int n){
		if(n>=0 && n<items.Count){
			stopBookAnime(items[n]);
		}
	}
	private void stopBookAnime(GameObject obj){
		if(obj!=null){
			Animation anime=obj.GetComponent<Animation>();
			if(anime!=null){
				anime.Stop();
			}
		}
	}
	protected override void Update_This(){
		// Resetting startRoundTime makes the hint fire once per round, and a negative waitTime
		// turns it off.
		if(startRoundTime>=0 && waitTime>=0 && (Time.time-startRoundTime)>=waitTime){
			startRoundTime=-1;
			playBookAnime(currN);
		}
	}
}
