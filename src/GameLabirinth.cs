/*
 * Runs a maze game on a graph of points. Init reads the node objects and the "a-b" link strings
 * into a linked Node graph, places the walker on the first node and wires four direction buttons.
 * A tap or arrow key looks for a neighbour within 45 degrees of that direction, swaps the walker
 * prefab through setWalker, and tweens the walker there with iTween. onGoComplete then collects an
 * item, reports an incomplete mission or calls GameWin at the finishing node. Walker size and
 * speed shrink with height through getScaleRate, using the Y range found once in Init, and
 * isWalking blocks new moves until the tween's completion callback clears it.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameLabirinth : Game
{
	public GameObject skinGoRightProto;
	public GameObject skinGoUpProto;
	public GameObject skinGoDownProto;
	/// <summary>
	/// Scale factor reached at the highest node; nodes in between are interpolated linearly by
	/// getScaleRate.
	/// </summary>
	public float scaleFar = 0.5f;
	public AudioClip onGoSound;
	public AudioClip onStopSound;
	public AudioClip onIncompleteSound;
	public string onIncompleteMessage;
	public string itemsContainer;
	/// <summary>
	/// When set, items must be collected in index order; see readyToHarvest.
	/// </summary>
	public bool itemsQueue;
	/// <summary>
	/// When set, only the next queued item is visible; harvestItem reveals the rest one at a time.
	/// </summary>
	public bool itemsQueueHide;
	public Vector2 walkerSpeed = new Vector2(100f, 100f);
	/// <summary>
	/// Collection distance in the XY plane, used both while moving (Update_This) and on arrival
	/// (getNearestItemIndex).
	/// </summary>
	public float itemsRadius = 100f;
	public string itemsProgressName = "PROGRESS";
	public bool itemsRequired = true;
	public AudioClip onGetItemSound;
	/// <summary>
	/// Each entry links two node objects by their name index, e.g. "3-7", "3,7" or "3 7"; only the
	/// first two numbers are used.
	/// </summary>
	public string[] linesNames;
	public GameObject lineProto;
	public string nodesContainerName = "nodes";
	/// <summary>
	/// Spacing between trace points in outHelpPath; zero or less hides the trace.
	/// </summary>
	public int tracePointDist = 30;
	public GameObject tracePointProto;

	private GameObject[] objNodes;
	private ArrayList lines;
	private Node nodes;
	/// <summary>
	/// Changed to the destination as soon as a move starts, so during a tween it already names the
	/// target node.
	/// </summary>
	protected Node currNode;
	protected Node fromNode;
	/// <summary>
	/// Finishing node: the one whose name matches the highest-indexed object under the nodes
	/// container.
	/// </summary>
	protected Node lastNode;
	protected ObjectAnimationPlayer walker;
	protected GameLabirinth.WalkerState walkerState;
	protected bool isWalking;
	protected GameObject[] items;
	protected ProgressBar itemsPorgress;
	protected int itemsCount;
	/// <summary>
	/// Lowest and highest node Y, fixed in Init and read by getScaleRate.
	/// </summary>
	private float yFar;
	private float yNear;
	private GameObject buttonLeft;
	private GameObject buttonRight;
	private GameObject buttonUp;
	private GameObject buttonDown;
	/// <summary>
	/// Prefab scale captured after instantiation (and after flipping, for left), multiplied by the
	/// depth rate.
	/// </summary>
	private Vector3 walkerBaseScale = Vector3.one;
	private AudioSource audioPlayer;
	/// <summary>
	/// Number of items harvested so far; in queued mode it is also the index of the next
	/// collectable item.
	/// </summary>
	private int currItemN;
	/// <summary>
	/// Pooled trace point objects, grown but never shrunk, reused between calls.
	/// </summary>
	private GameObject[] helpPath;

	protected override void Init()
	{
		this.objNodes = ObjBase.GetChilds(base.gameObject, this.nodesContainerName);
		// Sorted so the last element has the highest index, which createMesh takes as the finish
		// node's name.
		this.objNodes = PUBLIC.SortByIndex(this.objNodes);
		// Must run before calcYFarNear and the walker setup, which both read this.nodes.
		this.createMesh(this.linesNames);
		this.calcYFarNear(out this.yNear, out this.yFar);
		this.currNode = this.nodes.getNodeList()[0];
		// walkerState starts as NONE, so this always instantiates the down-facing prefab.
		this.setWalker(GameLabirinth.WalkerState.IDLE_DOWN);
		this.items = ObjBase.GetChilds(base.gameObject, this.itemsContainer);
		if (this.items != null)
		{
			this.items = PUBLIC.SortByIndex(this.items);
			if (this.itemsQueueHide)
			{
				// Starting at 1 leaves only the first queued item visible.
				for (int i = 1; i < this.items.Length; i++)
				{
					this.items[i].SetActive(false);
				}
			}
			GameObject gameObject = this.findWithNameDeep(this.itemsProgressName);
			if (gameObject != null)
			{
				this.itemsPorgress = gameObject.GetComponent<ProgressBar>();
				this.itemsPorgress.Init(this.items.Length, 0f);
			}
		}
		this.buttonLeft = this.findWithNameDeep("button-left");
		this.buttonRight = this.findWithNameDeep("button-right");
		this.buttonUp = this.findWithNameDeep("button-up");
		this.buttonDown = this.findWithNameDeep("button-down");
		Menu.attachTapAction(this.buttonLeft, new Action(this.onLeft));
		Menu.attachTapAction(this.buttonRight, new Action(this.onRight));
		Menu.attachTapAction(this.buttonUp, new Action(this.onUp));
		Menu.attachTapAction(this.buttonDown, new Action(this.onDown));
		// Dims the buttons that lead nowhere from the start node.
		this.checkButtonsState();
		this.Init_This();
	}

	protected virtual void Init_This()
	{
	}

	/// <summary>
	/// yNear ends as the minimum Y and yFar as the maximum; the far test reduces to y &gt; yFar, so
	/// updating yNear first does not change it. Example: Y values 300, 100, 500 give yNear 100 and
	/// yFar 500.
	/// </summary>
	private void calcYFarNear(out float yNear, out float yFar)
	{
		yNear = this.nodes.getNodeList()[0].point.y;
		yFar = yNear;
		foreach (Node node in this.nodes.getNodeList())
		{
			float y = node.point.y;
			if (y < yNear)
			{
				yNear = y;
			}
			if (y - yNear > yFar - yNear)
			{
				yFar = y;
			}
		}
		UnityEngine.Debug.Log(yNear + " to " + yFar);
	}

	protected float getScaleRate(Vector3 pos)
	{
		// Example with scaleFar 0.5, yNear 100, yFar 500: at y 300 the rate is 1 - 0.5 * 200 / 400
		// = 0.75. The clamp is to 0..1, not scaleFar..1.
		float num = 1f - (1f - this.scaleFar) * (pos.y - this.yNear) / (this.yFar - this.yNear);
		float result = Mathf.Max(0f, Mathf.Min(1f, num));
		return result;
	}

	/// <summary>
	/// Each direction has one prefab, and left reuses the right prefab mirrored by flip. The
	/// current instance is kept only when switching between the idle and go states of the same
	/// direction; otherwise it is deleted and a new one is created. Animation index 0 is played for
	/// idle states and 1 for moving ones.
	/// </summary>
	private void setWalker(GameLabirinth.WalkerState state)
	{
		Vector3 position = this.currNode.point;
		Transform transform = base.transform;
		switch (state)
		{
		case GameLabirinth.WalkerState.IDLE_DOWN:
			if (this.walkerState != GameLabirinth.WalkerState.GO_DOWN)
			{
				if (this.walker != null)
				{
					ObjBase.Delete(this.walker.gameObject);
				}
				this.walker = ((GameObject)UnityEngine.Object.Instantiate(this.skinGoDownProto)).GetComponent<ObjectAnimationPlayer>();
				this.walkerBaseScale = this.walker.transform.localScale;
			}
			this.walker.Play(0);
			break;
		case GameLabirinth.WalkerState.GO_DOWN:
			if (this.walkerState != GameLabirinth.WalkerState.IDLE_DOWN)
			{
				if (this.walker != null)
				{
					ObjBase.Delete(this.walker.gameObject);
				}
				this.walker = ((GameObject)UnityEngine.Object.Instantiate(this.skinGoDownProto)).GetComponent<ObjectAnimationPlayer>();
				this.walkerBaseScale = this.walker.transform.localScale;
			}
			this.walker.Play(1);
			break;
		case GameLabirinth.WalkerState.IDLE_UP:
			if (this.walkerState != GameLabirinth.WalkerState.GO_UP)
			{
				if (this.walker != null)
				{
					ObjBase.Delete(this.walker.gameObject);
				}
				this.walker = ((GameObject)UnityEngine.Object.Instantiate(this.skinGoUpProto)).GetComponent<ObjectAnimationPlayer>();
				this.walkerBaseScale = this.walker.transform.localScale;
			}
			this.walker.Play(0);
			break;
		case GameLabirinth.WalkerState.GO_UP:
			if (this.walkerState != GameLabirinth.WalkerState.IDLE_UP)
			{
				if (this.walker != null)
				{
					ObjBase.Delete(this.walker.gameObject);
				}
				this.walker = ((GameObject)UnityEngine.Object.Instantiate(this.skinGoUpProto)).GetComponent<ObjectAnimationPlayer>();
				this.walkerBaseScale = this.walker.transform.localScale;
			}
			this.walker.Play(1);
			break;
		case GameLabirinth.WalkerState.IDLE_RIGHT:
			if (this.walkerState != GameLabirinth.WalkerState.GO_RIGHT)
			{
				if (this.walker != null)
				{
					ObjBase.Delete(this.walker.gameObject);
				}
				this.walker = ((GameObject)UnityEngine.Object.Instantiate(this.skinGoRightProto)).GetComponent<ObjectAnimationPlayer>();
				this.walkerBaseScale = this.walker.transform.localScale;
			}
			this.walker.Play(0);
			break;
		case GameLabirinth.WalkerState.GO_RIGHT:
			if (this.walkerState != GameLabirinth.WalkerState.IDLE_RIGHT)
			{
				if (this.walker != null)
				{
					ObjBase.Delete(this.walker.gameObject);
				}
				this.walker = ((GameObject)UnityEngine.Object.Instantiate(this.skinGoRightProto)).GetComponent<ObjectAnimationPlayer>();
				this.walkerBaseScale = this.walker.transform.localScale;
			}
			this.walker.Play(1);
			break;
		case GameLabirinth.WalkerState.IDLE_LEFT:
			if (this.walkerState != GameLabirinth.WalkerState.GO_LEFT)
			{
				if (this.walker != null)
				{
					ObjBase.Delete(this.walker.gameObject);
				}
				this.walker = ((GameObject)UnityEngine.Object.Instantiate(this.skinGoRightProto)).GetComponent<ObjectAnimationPlayer>();
				// flip runs before the base scale is read, so depth scaling multiplies the
				// mirrored scale.
				this.flip(this.walker.gameObject);
				this.walkerBaseScale = this.walker.transform.localScale;
			}
			this.walker.Play(0);
			break;
		case GameLabirinth.WalkerState.GO_LEFT:
			if (this.walkerState != GameLabirinth.WalkerState.IDLE_LEFT)
			{
				if (this.walker != null)
				{
					ObjBase.Delete(this.walker.gameObject);
				}
				this.walker = ((GameObject)UnityEngine.Object.Instantiate(this.skinGoRightProto)).GetComponent<ObjectAnimationPlayer>();
				this.flip(this.walker.gameObject);
				this.walkerBaseScale = this.walker.transform.localScale;
			}
			this.walker.Play(1);
			break;
		}
		// The position comes from currNode, so the walker snaps to whatever node currNode names at
		// call time.
		this.walker.transform.position = position;
		this.walker.transform.localScale = this.walkerBaseScale * this.getScaleRate(position);
		this.walker.transform.parent = transform;
		// Recorded after the switch so the next call can compare against it.
		this.walkerState = state;
	}

	/// <summary>
	/// Returns the first neighbour whose direction lies strictly within 45 degrees of dir, or null.
	/// A neighbour at offset (100, 100) is exactly 45 degrees from both right and up, so neither
	/// button reaches it. The order of nodeFrom.nodes decides ties.
	/// </summary>
	private Node getNodeTo(Node nodeFrom, Vector2 dir)
	{
		if (nodeFrom != null && nodeFrom.nodes != null)
		{
			Node[] nodes = nodeFrom.nodes;
			foreach (Node node in nodes)
			{
				Vector3 from = (node.point - nodeFrom.point).normalized;
				if (Mathf.Abs(Vector3.Angle(from, dir)) < 45f)
				{
					return node;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Resolves a direction to a neighbour and moves there without changing the walker prefab.
	/// </summary>
	private void goWalkerTo(Vector3 dir)
	{
		Node nodeTo = this.getNodeTo(this.currNode, dir);
		this.goWalkerTo(nodeTo);
	}

	private void goWalkerTo(Node nodeTo)
	{
		if (nodeTo != null)
		{
			Vector3 vector = nodeTo.point - this.currNode.point;
			// Distance is measured in XY only.
			float magnitude = ((Vector2)vector).magnitude;
			Vector3 b = Vector3.Project(this.walkerSpeed, vector.normalized);
			// The speed follows the dominant axis of the segment and replaces the projected value.
			if (Mathf.Abs(vector.x) > Mathf.Abs(vector.y))
			{
				b = Vector3.right * this.walkerSpeed.x;
			}
			else
			{
				b = Vector3.up * this.walkerSpeed.y;
			}
			if (b.magnitude > 0f)
			{
				float scaleRate = this.getScaleRate(nodeTo.point);
				// Example: distance 200, walkerSpeed.x 100 and destination rate 0.5 give 200 /
				// (100 * 0.5) = 4 seconds, so segments higher up take longer.
				float time = magnitude / (b.magnitude * scaleRate);
				this.fromNode = this.currNode;
				// currNode changes before the tween ends; onGoComplete relies on it already naming
				// the arrival node.
				this.currNode = nodeTo;
				// On completion iTween calls onGoComplete by name on this game object.
				iTween.MoveTo(this.walker.gameObject, iTween.Hash(new object[]
				{
					"position",
					nodeTo.point,
					"time",
					time,
					"easetype",
					"linear",
					"oncompletetarget",
					base.gameObject,
					"oncomplete",
					"onGoComplete"
				}));
				Vector3 value = this.walkerBaseScale * scaleRate;
				// Scales over the same time, so size tracks height during the move.
				iTween.ScaleTo(this.walker.gameObject, iTween.Hash(new object[]
				{
					"scale",
					value,
					"time",
					time,
					"easetype",
					"linear"
				}));
				// Blocks the direction handlers until onGoComplete clears it.
				this.isWalking = true;
				this.playAudio(this.onGoSound);
			}
		}
	}

	/// <summary>
	/// The direction handlers ignore input while walking or when no neighbour lies that way.
	/// setWalker runs before goWalkerTo so the walker is placed at the departure node; goWalkerTo
	/// then replaces currNode.
	/// </summary>
	private void onLeft()
	{
		Node nodeTo = this.getNodeTo(this.currNode, Vector3.left);
		if (!this.isWalking && nodeTo != null)
		{
			this.setWalker(GameLabirinth.WalkerState.GO_LEFT);
			this.goWalkerTo(nodeTo);
		}
	}

	private void onRight()
	{
		Node nodeTo = this.getNodeTo(this.currNode, Vector3.right);
		if (!this.isWalking && nodeTo != null)
		{
			this.setWalker(GameLabirinth.WalkerState.GO_RIGHT);
			this.goWalkerTo(nodeTo);
		}
	}

	private void onUp()
	{
		Node nodeTo = this.getNodeTo(this.currNode, Vector3.up);
		if (!this.isWalking && nodeTo != null)
		{
			this.setWalker(GameLabirinth.WalkerState.GO_UP);
			this.goWalkerTo(nodeTo);
		}
	}

	private void onDown()
	{
		Node nodeTo = this.getNodeTo(this.currNode, Vector3.down);
		if (!this.isWalking && nodeTo != null)
		{
			this.setWalker(GameLabirinth.WalkerState.GO_DOWN);
			this.goWalkerTo(nodeTo);
		}
	}

	/// <summary>
	/// Arrow keys share the tap handlers and their guards.
	/// </summary>
	protected override void onKeyboardLeft()
	{
		this.onLeft();
	}

	protected override void onKeyboardRight()
	{
		this.onRight();
	}

	protected override void onKeyboardUp()
	{
		this.onUp();
	}

	protected override void onKeyboardDown()
	{
		this.onDown();
	}

	/// <summary>
	/// The AudioSource is looked up lazily and cached; the result is false when the object has
	/// none.
	/// </summary>
	private bool IsPlayingAudio()
	{
		if (this.audioPlayer == null)
		{
			this.audioPlayer = base.GetComponent<AudioSource>();
		}
		return this.audioPlayer != null && this.audioPlayer.isPlaying;
	}

	protected virtual void onGoComplete()
	{
		// currNode already names the arrival node here, so button alpha reflects the new position.
		this.checkButtonsState();
		// Returns to animation index 0 but keeps the moving prefab; walkerState stays at the GO
		// value.
		this.walker.Play(0);
		this.isWalking = false;
		this.fromNode = this.currNode;
		if (this.items != null)
		{
			// Items passed during the move are usually already taken by Update_This; this catches
			// one at the arrival point, with distance <= radius.
			int nearestItemIndex = this.getNearestItemIndex(this.walker.transform.position);
			if (nearestItemIndex < 0)
			{
				// Off the finish node with no item in reach, only a stop sound plays, and it is
				// skipped if any clip is still playing.
				if (this.currNode.name != this.lastNode.name)
				{
					if (!this.IsPlayingAudio())
					{
						this.playAudio(this.onStopSound);
					}
				}
				else if (!this.itemsRequired || this.itemsCount >= this.items.Length)
				{
					// At the finish the game is won unless items are required and some remain; for
					// example, 3 of 5 collected leads to onIncomplete.
					this.GameWin();
				}
				else
				{
					this.onIncomplete();
				}
			}
			else if (this.readyToHarvest(nearestItemIndex))
			{
				this.harvestItem(nearestItemIndex);
			}
			else
			{
				// An item in reach but out of queue order counts as an incomplete mission.
				this.onIncomplete();
			}
		}
		else if (this.IsComplete())
		{
			// Without items, winning depends on the virtual IsComplete.
			this.GameWin();
		}
	}

	protected virtual bool IsComplete()
	{
		// Compares names, not references, against the finishing node.
		return this.currNode.name == this.lastNode.name;
	}

	private void onIncomplete()
	{
		UnityEngine.Debug.Log("mission isn't complete!");
		this.playAudio(this.onIncompleteSound);
		// SendMessage calls the method of this name on this object's components.
		this.SendMessage(this.onIncompleteMessage);
	}

	private bool readyToHarvest(int n)
	{
		// Example in queued mode with currItemN 2: items 0 to 2 pass and item 3 waits. Harvested
		// slots are null and never reach this check.
		return !this.itemsQueue || n <= this.currItemN;
	}

	private void harvestItem(int n)
	{
		this.playAudio(this.onGetItemSound);
		this.itemsCount++;
		if (this.itemsPorgress != null)
		{
			this.itemsPorgress.SetCount(this.itemsCount);
		}
		// The object floats 200 units up while fading over half a second; it is not destroyed.
		iTween.MoveTo(this.items[n], this.items[n].transform.position + Vector3.up * 200f, 0.5f);
		iTween.FadeTo(this.items[n], 0f, 0.5f);
		// Nulling the slot removes it from every later scan.
		this.items[n] = null;
		this.currItemN++;
		// Reveals the next queued item with a one-second fade in from zero alpha.
		if (this.itemsQueueHide && this.currItemN < this.items.Length && this.items[this.currItemN] != null)
		{
			this.items[this.currItemN].SetActive(true);
			ObjBase.SetAlpha(this.items[this.currItemN], 0f);
			iTween.FadeTo(this.items[this.currItemN], 1f, 1f);
		}
	}

	/// <summary>
	/// Returns the lowest index among the remaining items within itemsRadius in XY, not the closest
	/// one, or -1.
	/// </summary>
	protected int getNearestItemIndex(Vector3 pos)
	{
		if (this.items != null)
		{
			for (int i = 0; i < this.items.Length; i++)
			{
				if (this.items[i] != null)
				{
					Vector3 position = this.items[i].transform.position;
					if (((Vector2)pos - (Vector2)position).magnitude <= this.itemsRadius)
					{
						return i;
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Gives world-space offset vectors from the node to each neighbour, in the order of
	/// node.nodes.
	/// </summary>
	private Vector3[] collectAxis(Node node)
	{
		Vector3[] array = new Vector3[node.nodes.Length];
		Matrix4x4 localToWorldMatrix = base.transform.localToWorldMatrix;
		Vector3 a = localToWorldMatrix.MultiplyPoint(node.point);
		for (int i = 0; i < node.nodes.Length; i++)
		{
			Vector3 b = localToWorldMatrix.MultiplyPoint(node.nodes[i].point);
			array[i] = b - a;
		}
		return array;
	}

	private Node getNearestNode(Vector3 pos)
	{
		Node result = null;
		// Linear scan by full 3D distance starting from float.MaxValue; an empty list gives null.
		float num = 3.40282347E+38f;
		Node[] nodeList = this.nodes.getNodeList();
		foreach (Node node in nodeList)
		{
			float magnitude = (pos - node.point).magnitude;
			if (magnitude < num)
			{
				num = magnitude;
				result = node;
			}
		}
		return result;
	}

	/// <summary>
	/// Separator priority is '-', then ',', then space, so "2-3,4" splits on '-' into "2" and
	/// "3,4". A string with no separator gives null.
	/// </summary>
	private string[] getIndexStrs(string str)
	{
		string[] result;
		if (str.Contains("-"))
		{
			char[] separator = new char[]
			{
				'-'
			};
			result = str.Split(separator);
		}
		else if (str.Contains(","))
		{
			char[] separator2 = new char[]
			{
				','
			};
			result = str.Split(separator2);
		}
		else if (str.Contains(" "))
		{
			char[] separator3 = new char[]
			{
				' '
			};
			result = str.Split(separator3);
		}
		else
		{
			result = null;
		}
		return result;
	}

	private int[] getIndexes(string str)
	{
		string[] indexStrs = this.getIndexStrs(str);
		if (indexStrs == null)
		{
			return null;
		}
		int[] array = new int[indexStrs.Length];
		for (int i = 0; i < indexStrs.Length; i++)
		{
			// int.Parse throws on a piece that is empty or not a number, such as the middle of
			// "3--7".
			array[i] = int.Parse(indexStrs[i]);
		}
		return array;
	}

	/// <summary>
	/// Matches PUBLIC.getIndex of each object's name; returns null if no object has that index.
	/// </summary>
	private GameObject getObjNode(int index)
	{
		GameObject[] array = this.objNodes;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			if (gameObject != null && PUBLIC.getIndex(gameObject.name) == index)
			{
				return gameObject;
			}
		}
		return null;
	}

	private void outLine(Vector3 pointFrom, Vector3 pointTo)
	{
		Matrix4x4 localToWorldMatrix = base.transform.localToWorldMatrix;
		Vector3 vector = localToWorldMatrix.MultiplyPoint(pointTo);
		Vector3 vector2 = localToWorldMatrix.MultiplyPoint(pointFrom);
		// The debug line uses the points as given and stays for 30 seconds in the scene view.
		Debug.DrawLine(pointFrom, pointTo, Color.red, 30f);
		if (this.lineProto != null)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this.lineProto);
			gameObject.transform.position = vector2;
			gameObject.transform.LookAt(vector);
			// LookAt turns the forward axis toward the end point, so the Z scale is the segment
			// length; from (0,0,0) to (3,4,0) it is 5.
			gameObject.transform.localScale = new Vector3(1f, 1f, (vector - vector2).magnitude);
			if (this.lines == null)
			{
				this.lines = new ArrayList();
			}
			this.lines.Add(gameObject);
			gameObject.transform.parent = base.transform;
		}
	}

	/// <summary>
	/// Builds a two-node cycle in which each node lists the other as its only neighbour, and
	/// returns the p1 node.
	/// </summary>
	private Node createLoopNode(Vector3 p1, string name1, Vector3 p2, string name2)
	{
		Node node = new Node(p2);
		Node node2 = new Node(p1, new Node[]
		{
			node
		});
		node.nodes = new Node[]
		{
			node2
		};
		node2.name = name1;
		node.name = name2;
		return node2;
	}

	private void createMesh(string[] lineNames)
	{
		ArrayList arrayList = null;
		// Name of the highest-indexed node object, used below to pick lastNode.
		string a = this.objNodes[this.objNodes.Length - 1].name;
		for (int i = 0; i < lineNames.Length; i++)
		{
			// A string with no separator makes indexes null.
			int[] indexes = this.getIndexes(this.linesNames[i]);
			GameObject objNode = this.getObjNode(indexes[0]);
			GameObject objNode2 = this.getObjNode(indexes[1]);
			// Reparenting first makes localPosition relative to this game, the frame that every
			// Node point uses.
			objNode.transform.parent = base.transform;
			objNode2.transform.parent = base.transform;
			Vector3 localPosition = objNode.transform.localPosition;
			Vector3 localPosition2 = objNode2.transform.localPosition;
			Node node = null;
			Node node2 = null;
			// Endpoints are matched to existing nodes by exact position. Only the first endpoint
			// of each link enters the list; the second is reached through its neighbour array.
			if (arrayList != null)
			{
				foreach (Node node3 in arrayList)
				{
					if (node3.point == localPosition)
					{
						node2 = node3;
					}
					if (node3.point == localPosition2)
					{
						node = node3;
					}
				}
				if (node == null)
				{
					node = new Node(localPosition2, objNode2.name);
				}
				if (node2 == null)
				{
					node2 = new Node(localPosition, objNode.name);
					arrayList.Add(node2);
				}
				// Links are added in both directions, so every edge can be walked both ways.
				node2.addNode(node);
				node.addNode(node2);
			}
			else
			{
				arrayList = new ArrayList();
				node2 = new Node(localPosition, objNode.name);
				node = new Node(localPosition2, objNode2.name);
				node2.addNode(node);
				node.addNode(node2);
				arrayList.Add(node2);
			}
		}
		// buildNodes merges nodes that share a position, since a second endpoint created above may
		// duplicate one built earlier.
		this.nodes = this.buildNodes(arrayList);
		foreach (Node node4 in this.nodes.getNodeList())
		{
			if (node4.name == a)
			{
				this.lastNode = node4;
			}
		}
		Vector3[] array = this.nodes.collectLines();
		// collectLines yields points in pairs, and each pair becomes one drawn link.
		for (int j = 0; j < array.Length / 2f; j++)
		{
			this.outLine(array[j * 2], array[j * 2 + 1]);
		}
	}

	/// <summary>
	/// The first node at a position is kept; a later node at the same point only contributes its
	/// neighbours through addNodes. The list is changed in place and returned.
	/// </summary>
	private ArrayList addNode(ArrayList list, Node node)
	{
		Node node2 = null;
		if (list.Count > 0)
		{
			for (int i = 0; i < list.Count && node2 == null; i++)
			{
				Node node3 = (Node)list[i];
				if (node3.point == node.point)
				{
					node2 = node3;
				}
			}
		}
		if (node2 != null)
		{
			node2.addNodes(node.nodes);
		}
		else
		{
			list.Add(node);
		}
		return list;
	}

	/// <summary>
	/// The first pass collects every listed node and its direct neighbours into one node per
	/// position. The second pass swaps each neighbour reference for that canonical instance, so
	/// walking the graph never lands on a duplicate. The first canonical node becomes the root.
	/// </summary>
	private Node buildNodes(ArrayList nodeList)
	{
		ArrayList arrayList = new ArrayList();
		for (int i = 0; i < nodeList.Count; i++)
		{
			if (nodeList[i] != null)
			{
				Node node = (Node)nodeList[i];
				this.addNode(arrayList, node);
				for (int j = 0; j < node.nodes.Length; j++)
				{
					this.addNode(arrayList, node.nodes[j]);
				}
			}
		}
		for (int k = 0; k < arrayList.Count; k++)
		{
			Node node2 = (Node)arrayList[k];
			for (int l = 0; l < node2.nodes.Length; l++)
			{
				for (int m = 0; m < arrayList.Count; m++)
				{
					Node node3 = (Node)arrayList[m];
					if (node2.nodes[l].point == node3.point)
					{
						node2.nodes[l] = node3;
					}
				}
			}
		}
		return (Node)arrayList[0];
	}

	/// <summary>
	/// Lays trace points along the polyline through nodes, one every tracePointDist along each
	/// segment, reusing pooled objects. Null nodes, a missing prefab or zero spacing hide all
	/// existing points instead.
	/// </summary>
	protected void outHelpPath(System.Collections.Generic.List<Node> nodes, float alpha)
	{
		if (this.tracePointProto != null && this.tracePointDist > 0 && nodes != null)
		{
			float num = 0f;
			for (int i = 0; i < nodes.Count - 1; i++)
			{
				num += ((Vector2)nodes[i + 1].point - (Vector2)nodes[i].point).magnitude;
			}
			// The pool is sized from the whole path; per-segment counts are floored separately, so
			// their sum never exceeds this.
			int num2 = Mathf.FloorToInt(num / (float)this.tracePointDist);
			if (this.helpPath == null)
			{
				this.helpPath = new GameObject[num2];
			}
			else if (this.helpPath.Length < num2)
			{
				GameObject[] destinationArray = new GameObject[num2];
				this.helpPath.CopyTo(destinationArray, 0);
				this.helpPath = destinationArray;
			}
			int num3 = 0;
			for (int j = 0; j < nodes.Count - 1; j++)
			{
				Vector2 b = (Vector2)nodes[j + 1].point - (Vector2)nodes[j].point;
				// Example: a 100-unit segment with spacing 30 gives 3 points at 0, 33.3 and 66.7
				// units; the segment end is covered by the next segment's start.
				int num4 = Mathf.FloorToInt(b.magnitude / (float)this.tracePointDist);
				for (int k = 0; k < num4; k++)
				{
					// Only X and Y advance; Z stays at the segment start node's value.
					Vector3 vector = nodes[j].point + (Vector3)b * (float)k / (float)num4;
					int num5 = Mathf.Min(this.helpPath.Length, num3 + k);
					if (this.helpPath[num5] == null)
					{
						this.helpPath[num5] = (GameObject)UnityEngine.Object.Instantiate(this.tracePointProto);
					}
					this.helpPath[num5].name = "trace-point-" + num5;
					this.helpPath[num5].SetActive(true);
					this.helpPath[num5].transform.parent = base.transform;
					this.helpPath[num5].transform.localPosition = vector;
					ObjBase.SetAlpha(this.helpPath[num5], alpha);
				}
				num3 += num4;
			}
			// Pool slots beyond those placed are deactivated, not destroyed.
			if (num3 < this.helpPath.Length - 1)
			{
				for (int l = num3; l < this.helpPath.Length; l++)
				{
					if (this.helpPath[l] != null)
					{
						this.helpPath[l].SetActive(false);
					}
				}
			}
		}
		else if (this.helpPath != null)
		{
			GameObject[] array = this.helpPath;
			foreach (GameObject gameObject in array)
			{
				if (gameObject != null)
				{
					gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Uses the same getNodeTo test as the handlers, so a button at 0.3 alpha is exactly one whose
	/// tap does nothing.
	/// </summary>
	protected void checkButtonsState()
	{
		if (this.getNodeTo(this.currNode, Vector3.right) != null)
		{
			ObjBase.SetAlpha(this.buttonRight, 1f);
		}
		else
		{
			ObjBase.SetAlpha(this.buttonRight, 0.3f);
		}
		if (this.getNodeTo(this.currNode, Vector3.left) != null)
		{
			ObjBase.SetAlpha(this.buttonLeft, 1f);
		}
		else
		{
			ObjBase.SetAlpha(this.buttonLeft, 0.3f);
		}
		if (this.getNodeTo(this.currNode, Vector3.up) != null)
		{
			ObjBase.SetAlpha(this.buttonUp, 1f);
		}
		else
		{
			ObjBase.SetAlpha(this.buttonUp, 0.3f);
		}
		if (this.getNodeTo(this.currNode, Vector3.down) != null)
		{
			ObjBase.SetAlpha(this.buttonDown, 1f);
		}
		else
		{
			ObjBase.SetAlpha(this.buttonDown, 0.3f);
		}
	}

	protected virtual void Pause_This()
	{
	}

	protected virtual void Unpause_This()
	{
	}

	protected override void onPauseStart()
	{
		// Pauses the walker's move and scale tweens together.
		iTween.Pause(this.walker.gameObject);
		this.Pause_This();
	}

	protected override void onPauseEnd()
	{
		iTween.Resume(this.walker.gameObject);
		this.Unpause_This();
	}

	/// <summary>
	/// Collects items while the walker moves, using a strict distance test. In queued mode,
	/// harvesting item i raises currItemN inside the loop, so item i+1 can be taken in the same
	/// frame if it is also in reach.
	/// </summary>
	protected override void Update_This()
	{
		if (this.started && this.walker != null && this.items != null)
		{
			Vector2 vector = this.walker.transform.position;
			for (int i = 0; i < this.items.Length; i++)
			{
				if (this.items[i] != null)
				{
					if ((vector - (Vector2)this.items[i].transform.position).magnitude < this.itemsRadius && this.readyToHarvest(i))
					{
						this.harvestItem(i);
					}
				}
			}
		}
	}

	protected enum WalkerState
	{
		/// <summary>
		/// NONE is the default, so the first setWalker call always creates a walker.
		/// </summary>
		NONE,
		IDLE_DOWN,
		IDLE_UP,
		IDLE_RIGHT,
		IDLE_LEFT,
		GO_DOWN,
		GO_UP,
		GO_RIGHT,
		GO_LEFT
	}
}
