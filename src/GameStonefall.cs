/*
 * Runs a dodge game in which items fall one at a time from a source point to the place point with
 * the same index. The walker meanwhile moves between place points with the left and right
 * controls. Each landing fires the paired explosion, and one closer to the walker than half the
 * smallest place spacing costs a life. Play continues until countMax landings (a win) or
 * failCountMax hits (a loss), and fall time shrinks as rounds pass.
 */
using UnityEngine;

//***************************************************************
public class GameStonefall : Game {
	public string walkerName="WALKER";
	public float walkerMoveTime=0.5f;
	public float walkerAnimationRate=1;
	public string itemsContainer="ITEMS";
	public string explosionsContainer="EXPLOSIONS";
	public string onWrongMessage;
	public Vector2[] sourcePoints;
	public Vector2[] placePoints;
	public float itemFlyTimeMin=1.0f;
	public float itemFlyTimeMax=3.0f;
	public float scaleFrom=1.0f;
	public int countMax=20;
	public int failCountMax=5;

	private Animation walker;
	private GameObject[] items;
	private ObjectExplosion[] explosions;
	private Randomizer rndPoints;
	private Randomizer rndItems;
	private int countRound;
	private int failCount;
	private int walkerPlaceIndex;
	private ProgressBar progressBar;
	private ProgressBar progressFail;

	private bool walkerIsMove;

	/// <summary>
	/// With failCountMax 5, 0 hits give 3 stars, 1 gives 2, 2 to 4 give 1 and 5 give 0.
	/// </summary>
	protected override int currStars(){
		if(failCount==0){
			return 3;
		}else{
			if(failCount==1){
				return 2;
			}else{
				if(failCount<failCountMax){
					return 1;
				}else{
					return 0;
				}
			}
		}
	}


	protected override void Init(){
		walker=findWithNameDeep(walkerName).GetComponent<Animation>();
		// Scales the default clip's speed by walkerAnimationRate.
		SetAnimationSpeed(walker,walker[walker.clip.name].speed*walkerAnimationRate);
		// A dt of 0 places the walker on the middle place at once, for example index 2 of 5
		// points.
		moveWalkerTo(placePoints.Length/2,0);
		items=PUBLIC.SortByIndex(GetChilds(gameObject,itemsContainer));
		rndPoints=new Randomizer(sourcePoints.Length);
		rndItems=new Randomizer(items.Length);
		GameObject[] explosions_objs=PUBLIC.SortByIndex(GetChilds(gameObject,explosionsContainer));
		explosions=new ObjectExplosion[explosions_objs.Length];
		for(int i=0;i<explosions.Length;i++){
			explosions[i]=explosions_objs[i].GetComponent<ObjectExplosion>();
		}
		// explosionSize becomes the smallest gap between neighbouring place points; with fewer
		// than two points it stays -1, and no landing ever counts as a hit.
		for(int i=1;i<placePoints.Length;i++){
			float dist=(placePoints[i]-placePoints[i-1]).magnitude;
			if(i==1){
				explosionSize=dist;
			}else{
				if(explosionSize>dist){
					explosionSize=dist;
				}
			}
		}
		progressBar=findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
		progressBar.Init(countMax);
		progressFail=findWithNameDeep("PROGRESS-FAIL").GetComponent<ProgressBar>();
		progressFail.Init(failCountMax,failCountMax);
		interFace.InitStars(failCountMax,2,1);
		interFace.SetProgressCircle(failCountMax,failCountMax);
		Menu.AttachTouchAction(gameObject,"button-left",onLeft);
		Menu.AttachTouchAction(gameObject,"button-right",onRight);
	}
	protected override void StartGame(){
		base.StartGame();
		NextRound();
	}
	private float getFlyTime(){
		// With min 1, max 3 and countMax 20, round 10 gives kSpeed 0.5 and a 2-second fall; from
		// round 20 on the fall stays at 1 second.
		float kSpeed=Mathf.Min((float)countRound/(float)countMax,1.0f);
		float dt=itemFlyTimeMax-((itemFlyTimeMax-itemFlyTimeMin)*kSpeed);
		return dt;
	}
	private void NextRound(){
		int item_index=rndItems.GetRandom();
		StartFly(item_index,getFlyTime());
	}
	private void StartFly(int item_index,float dt){
		GameObject obj=items[item_index];
		obj.SetActive(true);
		int place_index=rndPoints.GetRandom();
		Vector3 pos_from=sourcePoints[place_index];
		// Source indices beyond the last place point land on the last one.
		Vector3 pos_to=placePoints[Mathf.Min(placePoints.Length-1,place_index)];

		Vector3 posObj=obj.transform.position;
		pos_from.z=pos_from.z=posObj.z;

		Vector3 scale_to=obj.transform.localScale;
		// The item grows linearly from scaleFrom times its size to its own size while the move
		// eases in exponentially, and both finish at dt.
		Vector3 scale_from=scale_to*scaleFrom;

		obj.transform.localScale=scale_from;
		iTween.ScaleTo(obj,iTween.Hash("scale",scale_to,"time",dt,"easetype","linear"));

		obj.transform.position=pos_from;
		iTween.MoveTo(obj,iTween.Hash("position",pos_to,"time",dt,"easetype","easeInExpo"
			,"oncompletetarget",gameObject,"oncomplete","StopFly","oncompleteparams",item_index));
	}
	private float explosionSize=-1;
	void StopFly(int item_index){
		// Explosion i belongs to item i, so there must be at least as many explosions as items.
		ObjectExplosion exp=explosions[item_index];
		exp.transform.position=items[item_index].transform.position;
		exp.Explode();
		Vector3 pos=sourcePoints[0];
		pos.z=items[item_index].transform.position.z;
		// The item is parked at the first source point and hidden until it is picked again.
		items[item_index].transform.position=pos;
		items[item_index].SetActive(false);
		Vector2 ds=(Vector2)exp.transform.position-(Vector2)walker.transform.position;
		if(ds.magnitude<explosionSize/2){
			onDamage();
		}
		countRound++;
		progressBar.SetCount(countRound);
		// Fail is checked before win, so the game is lost if both limits are reached on the same
		// landing.
		if(failCount>=failCountMax){
			GameFail();
		}else if(countRound>=countMax){
			GameWin(currStars(),"mistakes",failCount);
		}else{
			NextRound();
		}
	}

	private void onDamage(){
		failCount++;
		progressFail.SetCount(failCountMax-failCount);
		interFace.SetProgressCircle(failCountMax-failCount);
		SendMessage(onWrongMessage);
	}

	private void moveWalkerTo(int place_index,float dt){
		// Presses made during a move are ignored, and the index is clamped, so at either end the
		// walker replays a move to its current place.
		if(!walkerIsMove){
			walkerIsMove=true;
			place_index=Mathf.Min(placePoints.Length-1,Mathf.Max(0,place_index));
			Debug.Log("moveWalkerTo "+place_index);
			if(dt>0){
				Vector3 pos=placePoints[place_index];
				pos.z=walker.transform.position.z;
				iTween.MoveTo(walker.gameObject,iTween.Hash("position",pos,"time",dt,"easetype","linear",
					"islocal",true,"oncompletetarget",gameObject,"oncompleteparams",place_index,"oncomplete","moveWalkerToComplete"));
				walker.Play();
			}else{
				moveWalkerToComplete(place_index);
			}
		}
	}
	void moveWalkerToComplete(int place_index){
		Debug.Log("moveWalkerToComplete");
		Vector3 pos=placePoints[place_index];
		pos.z=walker.transform.position.z;
		// Snaps to the place point, records the index that onLeft and onRight count from, and
		// releases the lock.
		walker.transform.position=pos;
		walkerPlaceIndex=place_index;
		walker.Stop();
		walkerIsMove=false;
	}
	void onLeft(){
		moveWalkerTo(walkerPlaceIndex-1,walkerMoveTime);
	}
	void onRight(){
		moveWalkerTo(walkerPlaceIndex+1,walkerMoveTime);
	}
	
	protected override void onKeyboardLeft(){
		onLeft();
	}

	protected override void onKeyboardRight(){
		onRight();
	}
}
