/*
 * Runs a maze mini-game in which a walker moves between the nodes of a graph, picks up items in a
 * fixed order and carries each one to a single drop point. Init builds the graph from the edge
 * definitions, snaps the walker to the nearest node and wires the five buttons. Each take and
 * place step chains to the next through iTween completion names or animation callbacks, and button
 * colliders stay off until onGoComplete turns them back on. currNode, currItemIndex and failCount
 * are the state these callbacks read and advance. The walker shrinks and slows as its
 * destination's y approaches the highest node y.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class GameLabirinthCrane : Game {

	public AudioClip onGoSound;
	public AudioClip onStopSound;
	public AudioClip onTakeSound;
	public AudioClip onSuccessSound;
	public AudioClip onWrongSound;

	public string walkerName = "WALKER";
	/// <summary>
	/// Walker scale at the highest node y. getScaleRate interpolates to it from 1 at the lowest y,
	/// so a value of 0.5 halves both the size and the effective speed at the far edge.
	/// </summary>
	public float scaleFar = 0.5f;
	public string walkerContainerName = "CONTAINER";
	public Vector2 walkerSpeed = new Vector2(100,100);
	public string itemsContainer = "ITEMS";
	public float itemsRadius=100;
	public string itemsProgressName = "PROGRESS";
	public string progressFailName = "PROGRESS-FAIL";
	public string itemsTargetName = "PROGRESS";
	public string taskItems = "SCHEME";

	/// <summary>
	/// Each entry names one edge as two node indexes for getIndexes, for example "3-5", "3,5" or "3
	/// 5".
	/// </summary>
	public string[] linesNames;
	public GameObject lineProto;

	public string nodesContainerName = "nodes";

	public int failCountMax = 3;
	public string onWrongMessage;
	public AudioClip onGetItemSound;

	/// <summary>
	/// Spacing between hint dots. outHelpPath places floor(segment length / this) dots on each
	/// segment.
	/// </summary>
	public int tracePointDist = 30;
	public GameObject tracePointProto;

	private GameObject[] objNodes;
	private ArrayList lines;
	/// <summary>
	/// Root of the graph built by buildNodes. Its getNodeList feeds the nearest-node search and the
	/// y range scan.
	/// </summary>
	private Node nodes;
	private Node lastNode;
	
	private GameObject buttonLeft;
	private GameObject buttonRight;
	private GameObject buttonUp;
	private GameObject buttonDown;

	private GameObject buttonTake;

	/// <summary>
	/// Pool of hint dots. outHelpPath grows it as needed and deactivates spare dots instead of
	/// destroying them.
	/// </summary>
	private GameObject[] helpPath;

	private ObjectAnimationPlayer walker;
	private GameObject walkerContainer;
	private Vector3 walkerBaseScale = Vector3.one;
	
	private GameObject[] items;


	private enum WalkerState {
		NONE,
		MOVE,
		TAKE,
		GO_TARGET,
		PLACE,
		BACK
	}

	private WalkerState walkerState;

	private Node currNode;

	private float yFar;
	private float yNear;

	private bool isWalking = false;

	private ProgressBar taskProgress;

	private ProgressBar progressFail;
	private ProgressBar itemsPorgress;
	private int itemsCount;

	private GameObject target;

	/// <summary>
	/// Index of the item that must be taken next. Items below it have null slots, and a value equal
	/// to items.Length means every item is delivered.
	/// </summary>
	private int currItemIndex;

	private int failCount;

	/// <summary>
	/// When currLevel.timeCooper is positive the base rating applies. Otherwise stars come from
	/// mistakes; with failCountMax 3, 0 fails give 3 stars, 1 gives 2, 2 gives 1 and 3 gives 0.
	/// </summary>
	override protected int currStars() {
		if (currLevel.timeCooper>0f) return base.currStars();
		if (failCount == 0) return 3;
		if (failCount == 1) return 2;
		if (failCount < failCountMax) return 1;
		return 0;
	}
	
	override protected void Init() {
		objNodes = ObjBase.GetChilds(gameObject, nodesContainerName);
		objNodes = PUBLIC.SortByIndex(objNodes);

		// createMesh must run first, because calcYFarNear and getNearestNode read the graph it
		// builds.
		createMesh(linesNames);
		
		calcYFarNear(out yNear, out yFar);

		walkerContainer = findWithNameDeep(walkerContainerName);
		walker = findWithNameDeep(walkerName).GetComponent<ObjectAnimationPlayer>();
		currNode = getNearestNode(walker.transform.position);
		walker.transform.position = currNode.point;
		setWalkerState(WalkerState.MOVE);


		target = findWithNameDeep(itemsTargetName);
		initItems();

		itemsPorgress = findWithNameDeep(itemsProgressName).GetComponent<ProgressBar>();
		itemsPorgress.Init(items.Length, 0f);
		progressFail = findWithNameDeep(progressFailName).GetComponent<ProgressBar>();
		progressFail.Init(failCountMax, failCountMax);

		interFace.InitStars(failCountMax, 2, 1f);

		interFace.SetProgressCircle(failCountMax, failCountMax);

		taskProgress = findWithNameDeep(taskItems).GetComponent<ProgressBar>();
		taskProgress.Init(items.Length, 1f);


		buttonLeft = findWithNameDeep("button-left");
		buttonRight = findWithNameDeep("button-right");
		buttonUp = findWithNameDeep("button-up");
		buttonDown = findWithNameDeep("button-down");
		buttonTake = findWithNameDeep("button-take");

		Menu.attachTapAction(buttonLeft,onLeft);
		Menu.attachTapAction(buttonRight,onRight);
		Menu.attachTapAction(buttonUp,onUp);
		Menu.attachTapAction(buttonDown,onDown);
		Menu.attachTapAction(buttonTake,onTake);

		// Sets the button alphas and draws the hint path to item 0 before any input arrives.
		checkButtonsState();
	}


	private void initItems() {
		items = PUBLIC.SortByIndex(ObjBase.GetChilds(gameObject, itemsContainer));
		
		// Only the first item's label starts visible; onPlaceFinish reveals each next label after
		// a delivery.
		for (int i=0;i<items.Length;i++) {
			if (i>0) {
				itemActivate(items[i],false);
			} else {
				itemActivate(items[i],true);
			}
		}
	}
	
	private void itemActivate(GameObject item, bool active) {
		// The first child is taken as the item's label, and items without children are left as
		// they are. An active label gets a looping one-second fade, reusing an existing ObjectFade
		// if there is one.
		if (item.transform.childCount>0) {
			GameObject itemText = item.transform.GetChild(0).gameObject;
			itemText.SetActive(active);
			if (active) {
				ObjectFade of = itemText.GetComponent<ObjectFade>();
				if (of==null) {
					of = itemText.AddComponent<ObjectFade>();
				}
				of.fadeTime = 1f;
				of.loop = true;
				of.startOnAwake = true;
			}
		}
	}

	private void placeToWalker(GameObject item) {
		item.transform.parent = walkerContainer.transform;
		item.transform.localPosition = Vector3.zero;
	}
	
	private void setWalkerState(WalkerState state) {
		// Clips restart only on an actual state change. States other than MOVE, TAKE and PLACE are
		// recorded without playing anything.
		if (walkerState != state) {
			switch (state) {
			case WalkerState.MOVE:
				walker.Play(0);
				break;
			case WalkerState.TAKE:
				walker.Play(1);
				break;
			case WalkerState.PLACE:
				walker.Play(2);
				break;
			}
		}
		walkerState = state;
	}
	
	private void calcYFarNear(out float yNear, out float yFar) {
		// Both bounds are seeded from the first node, so the graph must hold at least one node.
		yNear = nodes.getNodeList()[0].point.y;
		yFar = yNear;
		foreach (Node n in nodes.getNodeList()) {
			float y = n.point.y;
			if (y>yFar) {
				yFar = y;
			}
			if (y < yNear) {
				yNear = y;
			}
		}
		Debug.Log(yNear + " to "+ yFar);
	}
	
	private float getScaleRate(Vector3 pos) {
		// Worked example: with scaleFar 0.5, yNear 0 and yFar 200, a point at y 100 gives 1 -
		// 0.5*100/200 = 0.75. The result is clamped to the range 0 to 1.
		float rate = 1 - (1-scaleFar)*(pos.y - yNear)/(yFar-yNear);
		float result = Mathf.Max(0f,Mathf.Min(1,rate));
		return result;
	}
	
	
	private Node getNodeTo(Node nodeFrom, Vector2 dir) {
		// Returns the first neighbour, in the order of nodeFrom.nodes, whose edge lies strictly
		// within 45 degrees of dir. An edge at exactly 45 degrees matches no direction. Returns
		// null when there is no node, no neighbour list or no match.
		if (nodeFrom!=null && nodeFrom.nodes != null) {

			foreach (Node node in nodeFrom.nodes) {
				Vector3 v = node.point - nodeFrom.point;
				Vector3 nv = v.normalized;
				if (Mathf.Abs(Vector3.Angle(nv, dir))<45) {
					return node;
				}
			}

		}
		return null;
	}

	private void goWalkerTo(Vector3 posTo, string onComplete) {
		Vector3 v = posTo - walker.transform.position;
		float m = ((Vector2)v).magnitude;
		Vector3 vv = Vector3.Project(walkerSpeed, v.normalized);
		// Speed uses only the dominant axis: a mostly horizontal move uses walkerSpeed.x, any
		// other move uses walkerSpeed.y.
		if (Mathf.Abs(v.x)>Mathf.Abs(v.y)) {
			vv = Vector3.right * walkerSpeed.x;
		} else {
			vv = Vector3.up * walkerSpeed.y;
		}

		// If the chosen speed component is zero, no tween starts and onComplete is never called.
		if (vv.magnitude>0) {


			// The rate is taken at the destination. Example: 200 units at speed 100 with rate 0.5
			// gives dt = 200/(100*0.5) = 4 seconds.
			float rate = getScaleRate(posTo);

			float dt = m/(vv.magnitude*rate);
			Debug.Log("rate="+rate+" dt="+dt);
			
			// iTween calls onComplete by name on this game object when the move ends.
			iTween.MoveTo(walker.gameObject, iTween.Hash("position",posTo,"time",dt,"easetype","linear","oncompletetarget",gameObject,"oncomplete",onComplete));

			Vector3 targetScale = walkerBaseScale*rate;
			iTween.ScaleTo(walker.gameObject,iTween.Hash("scale",targetScale,"time",dt,"easetype","linear"));

			isWalking = true;
			playAudio(onGoSound);
		}
	}
	
	private void goWalkerTo(Node nodeTo) {
		goWalkerTo(nodeTo, "onGoComplete");
	}

	private void goWalkerTo(Node nodeTo, string onComplete) {
		if (nodeTo != null) {
			// currNode moves to the destination before the walk starts, and all buttons stay
			// disabled until onGoComplete.
			currNode = nodeTo;
			goWalkerTo(nodeTo.point, onComplete);
			setButtonsColliders(false);
		}
	}

	private void onLeft() {
		// Direction input acts only in MOVE and only while no walk is running; the other three
		// handlers follow the same pattern.
		if (walkerState == WalkerState.MOVE) {
			Node node = getNodeTo(currNode, Vector3.left);
			if (!isWalking && node != null) {
				goWalkerTo(node);
			}
		}
	}

	private void onRight() {
		if (walkerState == WalkerState.MOVE) {
			Node node = getNodeTo(currNode, Vector3.right);
			if (!isWalking && node != null) {
				goWalkerTo(node);
			}
		}
	}
	private void onUp() {
		if (walkerState == WalkerState.MOVE) {
			Node node = getNodeTo(currNode, Vector3.up);
			if (!isWalking && node != null) {
				goWalkerTo(node);
			}
		}
	}

	private void onDown() {
		if (walkerState == WalkerState.MOVE) {
			Node node = getNodeTo(currNode, Vector3.down);
			if (!isWalking && node != null) {
				goWalkerTo(node);
			}
		}
	}

	private void setButtonsColliders(bool state) {
			// Colliders block taps only. Keyboard input still reaches the direction handlers,
			// which rely on their walkerState and isWalking checks.
			buttonLeft.GetComponent<Collider>().enabled = state;
			buttonRight.GetComponent<Collider>().enabled = state;
			buttonUp.GetComponent<Collider>().enabled = state;
			buttonDown.GetComponent<Collider>().enabled = state;
			buttonTake.GetComponent<Collider>().enabled = state;
	}

	private void onTake() {
		
		setButtonsColliders(false);

		// walkerState is set directly, bypassing setWalkerState, so clip 1 is played explicitly
		// below.
		walkerState = WalkerState.TAKE;

		int index = getNearestItemIndex(currNode.point);
		// An index of -1 (nothing in reach) or any item other than currItemIndex takes the wrong
		// branch and costs a mistake.
		if (index == currItemIndex) {
			walker.Play(1,onTakeComplete);
		} else {
			walker.Play(1);
			walker.Play(2,onTakeWrong);
		}

		playAudio(onTakeSound);
	}

	private void onTakeComplete() {

		// The lookup returns the same index onTake accepted, since the position and items are
		// unchanged. Nulling the slot keeps later searches from finding the carried item.
		int index = getNearestItemIndex(currNode.point);
		items[index].transform.parent = walkerContainer.transform;
		items[index].transform.localPosition = Vector3.zero;
		items[index] = null;

		currItemIndex++;

		walker.Play(2,onTarget);
	}

	private void onTarget() {
		// The position overload leaves currNode on the pick-up node, so onPlaceComplete can walk
		// back to it.
		goWalkerTo(target.transform.position, "onPlace");
	}

	private void onPlace() {
		walker.Play(3,onPlaceComplete);
	}

	private void onPlaceComplete() {
		Debug.Log("onPlaceComplete");

		// The carried item is the walker container's first child.
		if (walkerContainer.transform.childCount>0) {
			ObjBase.Delete(walkerContainer.transform.GetChild(0).gameObject);
		}
		if (itemsPorgress!=null) itemsPorgress.SetCount(currItemIndex);
		// taskProgress shows the number of the next task, one ahead of the delivered count.
		if (taskProgress!=null) taskProgress.SetCount(currItemIndex+1);
		if (currItemIndex >= items.Length) {
			GameWin(currStars(),"mistakes",failCount);
		} else {
			walker.Play(4); // back
			goWalkerTo(currNode, "onPlaceFinish");
		}
	}

	private void onPlaceFinish() {
		playAudio(onSuccessSound);
		// currItemIndex was already advanced in onTakeComplete, so this is the next item.
		itemActivate(items[currItemIndex],true);
		setWalkerState(WalkerState.MOVE);
		onGoComplete();
	}

	private void onTakeWrong() {
		if (started && !finished) {
			failCount++;
			interFace.SetProgressCircle(failCount);
			// Shows the remaining allowance; with failCountMax 3, one mistake leaves 2.
			progressFail.SetCount(failCountMax-failCount);

			// Below the limit the walker is restored through onGoComplete without moving. At the
			// limit GameFail runs and the buttons stay disabled.
			if (failCount < failCountMax) {
				playAudio(onWrongSound);
				SendMessage(onWrongMessage);
				// return
				onGoComplete();
			} else {
				GameFail();
			}
		}
	}

	override protected void onKeyboardLeft() {onLeft();}
	override protected void onKeyboardRight() {onRight();}
	override protected void onKeyboardUp() {onUp();}
	override protected void onKeyboardDown() {onDown();}
	
	private void onGoComplete() {
		isWalking = false;
		setWalkerState(WalkerState.MOVE);
		// Re-resolving currNode from the walker's position also covers a failed take, where no
		// walk took place.
		currNode = getNearestNode(walker.transform.position);
		setButtonsColliders(true);

		checkButtonsState();
	}

	private void outHelpPath(List<Node> nodes, float alpha) {
		// длина пути
		float length = 0;
		// Length is summed in the xy plane. count is the total dot capacity, and the pool only
		// ever grows.
		for (int i=0;i<nodes.Count-1;i++) {
			length += ((Vector2)nodes[i+1].point - (Vector2)nodes[i].point).magnitude;
		}
		int count = Mathf.FloorToInt(length/tracePointDist);
		if (helpPath == null) {
			helpPath = new GameObject[count];
		} else {
			if (helpPath.Length<count) {
				GameObject[] newPath = new GameObject[count];
				helpPath.CopyTo(newPath,0);
				helpPath = newPath;
			}
		}

		int N = 0;

		for (int i=0;i<nodes.Count-1;i++) {
			Vector2 v = nodes[i+1].point - nodes[i].point;
			// Dots start at the segment's first node and stop short of the next one. A 95-unit
			// segment at spacing 30 gets 3 dots, at 0, 31.7 and 63.3.
			int n = Mathf.FloorToInt(v.magnitude/tracePointDist);
			for (int j=0;j<n;j++) {
				Vector3 p = nodes[i].point + (Vector3)v*j/n;
				// A sum of per-segment floors never exceeds the floor of the total length, so N +
				// j stays below count.
				int index = Mathf.Min(helpPath.Length,N+j);
				if (helpPath[index] == null) {
					helpPath[index] = GameObject.Instantiate(tracePointProto);
				}
				helpPath[index].name = "trace-point-"+index;
				helpPath[index].SetActive(true);
				helpPath[index].transform.parent = transform;
				helpPath[index].transform.localPosition = p;

				ObjBase.SetAlpha(helpPath[index],alpha);
			}
			N += n;
		}

		// Leftover dots from slot N on are hidden; this runs only when two or more slots lie at or
		// after N.
		if (N<helpPath.Length-1) {
			for (int i = N; i<helpPath.Length;i++) {
				if (helpPath[i]!=null) {
					helpPath[i].SetActive(false);
				}
			}
		}

	}


	private void checkButtonsState() {
		// A dimmed button stays tappable; a tap then does nothing because getNodeTo returns null.
		if (getNodeTo(currNode, Vector3.right) != null) ObjBase.SetAlpha(buttonRight, 1f); else ObjBase.SetAlpha(buttonRight, 0.3f);
			if (getNodeTo(currNode, Vector3.left) != null) ObjBase.SetAlpha(buttonLeft, 1f); else ObjBase.SetAlpha(buttonLeft, 0.3f);
			if (getNodeTo(currNode, Vector3.up) != null) ObjBase.SetAlpha(buttonUp, 1f); else ObjBase.SetAlpha(buttonUp, 0.3f);
			if (getNodeTo(currNode, Vector3.down) != null) ObjBase.SetAlpha(buttonDown, 1f); else ObjBase.SetAlpha(buttonDown, 0.3f);
		if (getNearestItemIndex(currNode.point)<0) ObjBase.SetAlpha(buttonTake, 0.3f); else ObjBase.SetAlpha(buttonTake, 1f);

		Node target = nodes.GetNearestNode(items[currItemIndex].transform.localPosition);

		List<Node> path = Node.GetPath(currNode, target);
		// With 4 items the alpha is 1, then 0.5, then 0 from the third item on.
		float alpha = Mathf.Max(0,1f-2f*currItemIndex/items.Length);
		outHelpPath(path, alpha);
	}

	private int getNearestItemIndex(Vector3 pos) {
		// Returns the lowest-indexed remaining item within itemsRadius, not the closest one, and
		// -1 when none is in reach.
		for (int i=0;i<items.Length;i++) {
			if (items[i] != null) {
				Vector3 v = items[i].transform.position;
				if ((pos-v).magnitude <= itemsRadius) {
					return i;
				}
			}
		}
		return -1;
	}

	private Vector3[] collectAxis(Node node) {
		Vector3[] axis = new Vector3[node.nodes.Length];
		
		Matrix4x4 l2w = transform.localToWorldMatrix;
		
		Vector3 v0 = l2w.MultiplyPoint(node.point);
		
		for (int i=0;i<node.nodes.Length; i++) {
			Vector3 v1 = l2w.MultiplyPoint(node.nodes[i].point);
			axis[i] = v1 - v0;
		}
		
		return axis;
	}

	private Node getNearestNode(Vector3 pos) {
		// On equal distances the earlier node wins; null is returned only for an empty list.
		Node result = null;
		float minDist = float.MaxValue;
		Node[] nList = nodes.getNodeList();
		foreach (Node n in nList) {
			Vector3 pn = n.point;
			float d = (pos-pn).magnitude;
			if (d<minDist) {
				minDist = d;
				result = n;
			}
		}
		return result;
	}

	private string[] getIndexStrs(string str) {
		// Separators are tried in the order '-', ',', then ' ', and only the first one found is
		// used. "3, 5" splits into "3" and " 5", which int.Parse accepts because it allows
		// surrounding whitespace; a piece that is not an integer makes it throw.
		if (str.Contains("-")) {
			return str.Split('-');
		}
		if (str.Contains(",")) {
			return str.Split(',');
		}
		if (str.Contains(" ")) {
			return str.Split(' ');
		}
		return null;
	}
	
	private int[] getIndexes(string str) {
		string[] ss = getIndexStrs(str);
		if (ss == null) {
			return null;
		}
		int[] result = new int[ss.Length];
		for (int i = 0; i<ss.Length; i++) {
			result[i] = int.Parse(ss[i]);
		}
		return result;
	}

	private GameObject getObjNode(int index) {
		// Matches against the index PUBLIC.getIndex reads from each name and returns the first
		// match or null.
		foreach (GameObject obj in objNodes) {
			if (obj != null) {
				if (PUBLIC.getIndex(obj.name)==index) {
					return obj;
				}
			}
		}
		return null;
	}


	private void outLine(Vector3 pointFrom, Vector3 pointTo) {
		
		Matrix4x4 l2w = transform.localToWorldMatrix;
		// Placement uses world-space endpoints, while the debug line uses the raw points. A
		// prototype one unit long on z, stretched by the distance, spans the edge.
		Vector3 p0 = l2w.MultiplyPoint(pointTo);
		Vector3 p1 = l2w.MultiplyPoint(pointFrom);

		Debug.DrawLine(pointFrom,pointTo,Color.red,30);
		
		if (lineProto != null) {
			GameObject line = GameObject.Instantiate(lineProto) as GameObject;
			line.transform.position = p1;
			line.transform.LookAt(p0);
			line.transform.localScale = new Vector3(1,1,(p0-p1).magnitude);
			
			if (lines == null) lines = new ArrayList();
			lines.Add(line);
			
			line.transform.parent = transform;
		}
		
	}

	private Node createLoopNode(Vector3 p1, string name1, Vector3 p2, string name2) {
		// The two nodes list each other as their only neighbour.
		Node loop2 = new Node(p2);
		Node loop1 = new Node(p1, new Node[1]{loop2});
		
		loop2.nodes = new Node[1]{loop1};
		
		loop1.name = name1;
		loop2.name = name2;
		
		return loop1;
	}
	
	private void createMesh(string[] lineNames) {
	
		ArrayList nodeList = null;

		string lastNodeName = objNodes[objNodes.Length-1].name;

		// проходим по линиям
		for (int i=0; i<lineNames.Length; i++) {
			int[] n = getIndexes(linesNames[i]);
			GameObject n0 = getObjNode(n[0]);
			GameObject n1 = getObjNode(n[1]);			
				
			// Reparenting under this transform makes every localPosition relative to the same
			// object, so node points share one space.
			n0.transform.parent = transform;
			n1.transform.parent = transform;


			Vector3 p0 = n0.transform.localPosition;
			Vector3 p1 = n1.transform.localPosition;
			
			Node np0 = null;
			Node np1 = null;

			// Endpoints are matched to existing nodes by position. The naming is crossed: np1
			// holds p0 and np0 holds p1. A new np1 joins nodeList, while a new np0 is kept only as
			// a neighbour, which buildNodes still collects.
			if (nodeList != null) {
				foreach (Node node in nodeList) {
					if (node.point == p0) {
						np1 = node;
					}
					if (node.point == p1) {
						np0 = node;
					}
				}

				if (np0 == null) {
					np0 = new Node(p1,n1.name);
				}
				if (np1 == null) {
					np1 = new Node(p0,n0.name);
					nodeList.Add(np1);
				}

				np1.addNode(np0);
				np0.addNode(np1);

			} else {
				nodeList = new ArrayList();
				np1 = new Node(p0,n0.name);
				np0 = new Node(p1,n1.name);

				np1.addNode(np0);
				np0.addNode(np1);
				
				nodeList.Add(np1);
			}

		}

		nodes = buildNodes(nodeList);

		foreach (Node n in nodes.getNodeList()) {
			Debug.Log(n.name+" vs "+lastNodeName);
			if (n.name == lastNodeName) {
				lastNode = n;
			}
		}

		// Endpoints come in pairs, so entries 2i and 2i+1 form one edge.
		Vector3[] vv = nodes.collectLines();
		for (int i=0; i<vv.Length/2;i++) {
			outLine(vv[i*2],vv[i*2+1]);
		}
	}

	private ArrayList addNode(ArrayList list, Node node) {
		Node found = null;
		// A node already listed at the same point receives the new node's neighbours, and the new
		// node is dropped. Otherwise the node is appended.
		if (list.Count>0) {
			for (int j=0;j<list.Count && found == null;j++) {
				Node node1 = (Node)list[j];
				if (node1.point==node.point) {
					found = node1;
				}
			}
		}
		if (found != null) {
			found.addNodes(node.nodes);
		} else {
			list.Add(node);
		}
		return list;
	}
	
	private Node buildNodes(ArrayList nodeList) {
		ArrayList list = new ArrayList();
		
		// Each node from createMesh is either in nodeList or a direct neighbour of an entry there,
		// so this pass lists every position once.
		for (int i=0; i<nodeList.Count; i++) {
			if (nodeList[i] != null) {
				Node node = (Node)nodeList[i];

				addNode(list, node);
				
				for (int j=0;j<node.nodes.Length;j++) {
					
					addNode(list, node.nodes[j]);
				}
				
			}
		}
		
		// path
		for (int i=0;i<list.Count;i++) {
			// Rewires each neighbour reference to the listed node with the same point, so walking
			// an edge always lands on the merged node.
			Node node = (Node)list[i];
			for (int j=0;j<node.nodes.Length;j++) {
				for (int k=0;k<list.Count;k++) {
					Node node1 = (Node)list[k];
					if (node.nodes[j].point == node1.point) {
						node.nodes[j] = node1;
					}
				}
				
			}
		}		
		return (Node)list[0];
	}

}
