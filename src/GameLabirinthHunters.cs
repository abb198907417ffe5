/*
 * Runs a maze round in which hunter objects wander the node graph while the player's walker moves
 * between nodes, and every catch costs a life. Init_This places each hunter on a distinct random
 * node. StartGame then sends each one along its first edge with iTween, and each finished move
 * calls stopHunter, which calls startHunter again, so every hunter keeps moving until the scene
 * ends. Catches are checked in two places: in Update_This while the walker is between nodes, and
 * at the start of each hunter leg while the walker stands still. The attacked flag makes sure one
 * encounter is counted once.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLabirinthHunters:GameLabirinth{
	public Vector2 hunterSpeed = new Vector2(200,100);
	public AudioClip onCatchAudio;
	public GameObject[] hunterProtos;
	public int failCountMax = 3;

	private List<Hunter> hunters;
	private int failCount = 0;
	private ProgressBar progressFail;

	/// <summary>
	/// Maps catches to stars. For example, with failCountMax 3: no catches gives 3 stars, one gives
	/// 2, two give 1, and three give 0.
	/// </summary>
	protected override int currStars(){
		if (failCount == 0) {return 3;}
		if (failCount == 1) {return 2;}
		if (failCount < failCountMax) {return 1;}
		return 0;
	}

	protected override void Init_This(){
		progressFail = findWithNameDeep ("PROGRESS-FAIL").GetComponent<ProgressBar>();
		progressFail.Init (failCountMax, failCountMax);

		interFace.InitStars (failCountMax, 2f, 1f);
		interFace.SetProgressCircle (failCountMax, failCountMax);

		Node[] nodes = currNode.getNodeList ();
		List <Node> nodesList = new List<Node> ();
		for (int i = 0; i < nodes.Length; i++) {
			nodesList.Add (nodes [i]);
		}

		hunters = new List<Hunter> ();
		foreach (GameObject proto in hunterProtos) {
			// Hunters start away from the low-numbered nodes. Integer division sets the floor:
			// with 20 nodes, minNodeID is 4.
			int minNodeID = 1;
			if(nodesList.Count>5){
				minNodeID = Mathf.Max(1,Mathf.FloorToInt(nodesList.Count/5));
			}
			// The upper bound of the int Random.Range is exclusive, so the last node of the list
			// is never chosen. With 20 nodes, the pick falls in 4..18.
			int nodeId = Random.Range (minNodeID, nodesList.Count - 1);
			GameObject obj = (GameObject) Instantiate (proto);
			Hunter hunter = new Hunter ();
			hunter.obj = obj;
			hunter.base_scale = obj.transform.localScale;
			hunter.curr_node = nodesList [nodeId];
			hunter.attacked = false;
			hunter.obj.transform.parent = transform;
			hunter.obj.transform.localPosition = hunter.curr_node.point;
			hunter.obj.transform.localScale = hunter.base_scale * getScaleRate(hunter.curr_node.point);

			// The chosen node is removed so that no two hunters start on the same node. The
			// indexes of later picks therefore refer to the shortened list.
			nodesList.RemoveAt (nodeId);

			hunters.Add (hunter);
		}
	}

	protected override void StartGame(){
		base.StartGame ();
		foreach (Hunter hunter in hunters) {
			startHunter(hunter);
		}
	}

	/// <summary>
	/// Returns any neighbour, the way back included, when the hunter has no previous node or its
	/// node has fewer than two links. Otherwise it excludes the node it came from and any node
	/// another hunter is heading to.
	/// </summary>
	private Node getRandomNextNode(Hunter hunter){
		if (hunter.last_node == null || hunter.curr_node.nodes.Length < 2) {
			int n = Random.Range (0, hunter.curr_node.nodes.Length);
			return hunter.curr_node.nodes [n];
		}
		List <Node> nodesList = new List<Node> ();
		foreach (Node node in hunter.curr_node.nodes) {
			if (node != hunter.last_node) {
				bool occupated = false;
				foreach (Hunter hunter1 in hunters){
					if( hunter1 != hunter && hunter1.next_node == node){
						occupated = true;
					}
				}
				if(!occupated){
					nodesList.Add (node);
				}
			}
		}
		// When every forward neighbour is taken by another hunter, the occupancy rule is dropped
		// but going back is still excluded.
		if (nodesList.Count < 1) {
			foreach (Node node in hunter.curr_node.nodes) {
				if (node != hunter.last_node) {
					nodesList.Add (node);
				}
			}
		}
		int nn = Random.Range(0, nodesList.Count);
		return nodesList [nn];
	}

	/// <summary>
	/// Advances the hunter one edge: the old target becomes the current node and a new target is
	/// chosen. On the first call next_node is still null, so the hunter leaves from its start node.
	/// </summary>
	private void startHunter(Hunter hunter){
		hunter.last_node = hunter.curr_node;
		if (hunter.next_node != null) {
			hunter.curr_node = hunter.next_node;
		}
		hunter.next_node = getRandomNextNode (hunter);

		Vector3 scale = hunter.base_scale * getScaleRate (hunter.next_node.point);
		Vector3 shift = hunter.next_node.point - hunter.curr_node.point;

		// Horizontal and vertical distances are timed separately and the times summed. For
		// example, a shift of (200,50) at speed (200,100) takes 1 + 0.5 = 1.5 seconds.
		float time = Mathf.Abs(shift.x) / hunterSpeed.x + Mathf.Abs(shift.y) / hunterSpeed.y;

		// The completion callback calls stopHunter with this hunter, which restarts the cycle and
		// keeps the hunter moving indefinitely.
		iTween.MoveTo (hunter.obj, iTween.Hash
		               ("position",hunter.next_node.point,
		               "time",time,
		               "islocal",true,
		               "easetype",iTween.EaseType.linear,
		               "oncompletetarget",gameObject,
		               "oncomplete","stopHunter",
		               "oncompleteparams",hunter));
		// Scales toward the factor getScaleRate gives for the target point, over the same time as
		// the move.
		iTween.ScaleTo (hunter.obj, iTween.Hash
		                ("scale",scale,
		                 "time",time,
		                 "islocal",true,
		                 "easetype",iTween.EaseType.linear));
		// A hunter that already caught the walker on the last leg skips this node check once and
		// is re-armed, so one encounter is not counted twice.
		if (!hunter.attacked) {
			checkAttack(hunter,false);
		} else {
			hunter.attacked = false;
		}
	}

	private void pauseHunter(Hunter hunter){
		iTween.Pause (hunter.obj);
	}
	private void unpauseHunter(Hunter hunter){
		iTween.Resume (hunter.obj);
	}
	
	private void stopHunter(Hunter hunter){
		startHunter (hunter);
	}

	/// <summary>
	/// With onWay true, a catch needs the hunter and the walker on the same edge in either
	/// direction. Otherwise it needs the walker standing still (currNode equals fromNode) on the
	/// hunter's current node. Either way the two must also be within 50 units in x and y.
	/// </summary>
	private void checkAttack(Hunter hunter, bool onWay){
		if (started && !finished) {
			bool c = false;
			if(onWay){
				if((hunter.curr_node==currNode && hunter.next_node==fromNode)
				  || (hunter.curr_node==fromNode && hunter.next_node==currNode)){
					c = true;
				}
			}else if (currNode == fromNode) {
				if (hunter.curr_node == currNode) {
					c = true;
				}
			}
			if(c){
				Vector2 v1 = new Vector2(walker.transform.position.x,walker.transform.position.y);
				Vector2 v2 = new Vector2(hunter.obj.transform.position.x,hunter.obj.transform.position.y);
				if((v1-v2).magnitude<50){
					hunter.attacked = true;
					failCount++;
					progressFail.SetCount (failCountMax - failCount);
					interFace.SetProgressCircle (failCountMax - failCount);
					// Reaching the limit ends the game, so the catch sound plays only for catches
					// that leave lives remaining.
					if(failCount>=failCountMax){
						GameFail();
					}else{
						playAudio(onCatchAudio);
					}
				}
			}
		}
	}

	protected override void Update_This(){
		if (fromNode != null && started && !finished) {
			foreach(Hunter hunter in  hunters){
				if(!hunter.attacked){
					checkAttack(hunter,true);
				}
			}
		}
	}

	private bool itemsCollected(){
		if (items == null || itemsCount == items.Length) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Setting fromNode to currNode marks the walker as standing still, which is what the node
	/// check in checkAttack tests for.
	/// </summary>
	protected override void onGoComplete(){
		walker.Play (0);
		isWalking = false;
		fromNode = currNode;
		if (items != null) {
			int id = getNearestItemIndex (walker.transform.position);
			if (id < 0) {
				// The game is won only on the last node with all items collected. Stopping there
				// early plays the incomplete sound and message instead.
				if (currNode.name == lastNode.name) {
					if (itemsCount >= items.Length) {
						GameWin (currStars (), "mistakes", failCount);
					} else {
						playAudio (onIncompleteSound);
						SendMessage (onIncompleteMessage);
					}
				} else {
					playAudio (onStopSound);
				} 
			} else {
				playAudio (onGetItemSound);
				itemsCount++;
				itemsPorgress.SetCount (itemsCount);
				// A collected item flies up 200 units and fades over half a second. Its slot is
				// then nulled so it cannot be collected again.
				iTween.MoveTo (items [id], items [id].transform.position + Vector3.up * 200, 0.5f);
				iTween.FadeTo (items [id], 0, 0.5f);
				items [id] = null;
			}
		} else if (started && !finished && currNode == lastNode) {
			GameWin (currStars (), "mistakes", failCount);
			finished = true;
		}
	}

	/// <summary>
	/// The null check covers pausing before Init_This has built the list.
	/// </summary>
	protected override void Pause_This(){
		if (hunters != null) {
			foreach (Hunter hunter in hunters) {
				pauseHunter(hunter);
			}
		}
	}

	protected override void Unpause_This(){
		if (hunters != null) {
			foreach (Hunter hunter in hunters) {
				unpauseHunter(hunter);
			}
		}
	}

	/// <summary>
	/// Per-hunter movement state. last_node, curr_node and next_node are the previous, current and
	/// target nodes of the edge being travelled, and base_scale is the prefab scale that the depth
	/// factor multiplies.
	/// </summary>
	class Hunter{
		public Node curr_node;
		public Node next_node;
		public Node last_node;
		public Vector3 base_scale;
		public bool attacked;
		public GameObject obj;
	}
}
