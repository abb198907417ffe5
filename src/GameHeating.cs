/*
 * Runs a heating minigame in which each switch toggles a matching heater and a GameHeatingDevice
 * gauge, all aligned by sorted index. The gauges rise while on and fall while off. Every frame,
 * the share of gauges inside their heating band fills a shared heat meter, which wins at heatMax,
 * while overheated or cold gauges make their heater or switch pulse as a cue.
 */
using UnityEngine;

public class GameHeating : Game
{
	public string heatersContainer = "HEATERS";
	public string switchersContainer = "SWITCHERS";
	public string devicesContainer = "DEVICES";
	public float heatZone = 90;
	public float overheatZone = 270;
	public float maxZone = 350;

	/// <summary>
	/// Heat meter ceiling; with every gauge in its band the meter fills in heatTime seconds.
	/// </summary>
	const int heatMax = 1000;

	GameObject[] heaters;
	ObjectButtonSprite[] switchers;
	GameHeatingDevice[] devices;

	float heatTime = -1;
	float heat;
	int heatCount = 5;

	ProgressBar progress;

	void correctParams(){
		// After two or more consecutive fails on this level, two fewer heat cycles are used
		// (minimum 1), e.g. 5 becomes 3, which lengthens each gauge's sweep.
		if (ACCOUNT.GetFailsInRow (Game.currLevel.id) >= 2) {
			heatCount = Mathf.Max (1, heatCount - 2);
		}
	}

	protected override void Init(){
		correctParams ();
		// The target fill time is the gold time minus 10 seconds.
		heatTime = currLevel.timeGold - 10;

		heaters = PUBLIC.SortByIndex (GetChilds (gameObject, heatersContainer));
		foreach (GameObject go in heaters) {
			go.transform.GetChild (0).gameObject.SetActive (false);
		}

		GameObject[] ss = PUBLIC.SortByIndex (GetChilds (gameObject, switchersContainer));
		switchers = new ObjectButtonSprite[ss.Length];
		for(int i = 0; i < ss.Length; i++){
			switchers [i] = ss [i].GetComponent<ObjectButtonSprite> ();
			// Switch, heater and device arrays share an index, so onSwitch can map a switch
			// position directly to the other two.
			switchers [i].onTapActionExternId = onSwitch;
		}

		// Base sweep time for a gauge, e.g. heatTime 30, heatCount 5, zones 90/270/350:
		// 30*350/(1350-360) ≈ 10.6 s, then each device gets 60–90% of it.
		float dtx = heatTime*maxZone/(heatCount*overheatZone-(heatCount-1)*heatZone);
		GameObject[] tt = PUBLIC.SortByIndex (GetChilds (gameObject, devicesContainer));
		devices = new GameHeatingDevice[tt.Length];
		for(int i = 0; i < tt.Length; i++){
			devices [i] = tt [i].AddComponent<GameHeatingDevice> ();
			devices [i].heatAngle = heatZone;
			devices [i].overheatAngle = overheatZone;
			devices [i].maxAngle = maxZone;
			devices [i].heatTime = Random.Range(0.6F,0.9f)*dtx;
		}

		progress = findWithNameDeep ("PROGRESS").GetComponent<ProgressBar> ();
		progress.Init (heatMax);
	}

	protected override void StartGame(){
		base.StartGame ();
	}

	int getSwitcherIndex(int id){
		for (int i = 0; i < switchers.Length; i++) {
			// Switch taps report the instance id of the switch object, so it is matched against
			// each switcher's GameObject.
			if (switchers [i].gameObject.GetInstanceID () == id) {
				return i;
			}
		}
		return -1;
	}

	void onSwitch(int id){
		int i = getSwitcherIndex (id);
		if (i >= 0) {
			heaters [i].transform.GetChild (0).gameObject.SetActive (switchers [i].isPressed ());
			devices [i].SetOn (switchers [i].isPressed ());
		}
	}

	protected override void Update_This(){
		if (started && !finished) {
			int cnt = 0;
			for (int i = 0; i < devices.Length; i++) {
				bool b = false;
				if (devices [i].IsHeating ()) {
					b = true;
					cnt ++;
				} else {
					b = false;
				}
				{
					GameObject go = heaters [i].gameObject;
					ObjectScale s = go.GetComponent<ObjectScale> ();
					// An overheated gauge that is still on makes its heater pulse larger.
					if (devices [i].IsOn () && devices [i].IsOverheat ()) {
						if (s == null) {
							s = go.AddComponent<ObjectScale> ();
						}
						s.scaleTime = 0.3f;
						s.scaleTo = 1.1f;
						s.Play ();
					} else {
						if (s != null) {
							s.Stop ();
						}
					}
					heaters [i].transform.GetChild (0).gameObject.SetActive (b);
				}
				{
					ObjectScale s = switchers [i].GetComponent<ObjectScale> ();
					// A switch pulses smaller when its gauge is overheating while on, or cold
					// while off, cueing the player to toggle it.
					if (devices [i].IsOn () && devices [i].IsOverheat () || devices [i].IsCold () && !devices [i].IsOn ()) {
						if (s == null) {
							s = switchers [i].gameObject.AddComponent<ObjectScale> ();
						}
						s.scaleTime = 0.3f;
						s.scaleTo = 0.9f;
						s.Play ();
					} else {
						if (s != null) {
							s.Stop ();
						}
					}
				}
			}
			// The fill rate is proportional to the fraction of gauges in their band, e.g. 2 of 4
			// heating fills the meter at half speed.
			float k = (float)cnt / (float)devices.Length;
			heat += Time.deltaTime * k * heatMax / heatTime;
			progress.SetCount (heat);
			if (heat >= heatMax) {
				GameWin ();
				// Setting finished stops further updates, so GameWin fires once.
				finished = true;
			}
		}
	}
}
