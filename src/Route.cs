/*
 * Builds a walkable graph from this object's child markers and draws its edges. Init sorts the
 * children and turns each linesNames index pair into two linked Node objects at the children's
 * local positions. It then merges nodes that share a position and rewrites each node's z and scale
 * from its y. Queries snap positions to the nearest node and ask Node.GetPath for the node
 * sequence between them. Init runs in Awake, or earlier if a query arrives first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// line between points in local space
// route rendering within this line ( in local space )


public class Route : MonoBehaviour
{
	/// <summary>
	/// Each entry names two child indexes joined by '-', ',' or ' ', such as '3-4'. The index is
	/// read from each child's name by PUBLIC.getIndex.
	/// </summary>
	public string[] linesNames;
	/// <summary>
	/// Optional prefab stretched along each edge; without it, edges appear only through
	/// Debug.DrawLine.
	/// </summary>
	public GameObject lineProto;
	
	protected Node nodes;
	public float zNear = 10;
	public float zFar = 90;
	public float scaleNear = 1;
	public float scaleFar = 0.5f;
	
	/// <summary>
	/// Node whose name matches the last child after sorting; it stays null if that child is in no
	/// line.
	/// </summary>
	protected Node lastNode;
	
	
	private GameObject[] objNodes;
	List<GameObject> lines;
	
	private bool ready = false;
	void Awake()
	{
		if (!ready) {
			Init();
		}
	}
	
	public void Init() {
		objNodes = ObjBase.GetChilds(gameObject);
		objNodes = PUBLIC.SortByIndex(objNodes);
		
		nodes = CreateMesh(linesNames, objNodes);
		CorrectZnScale();
		ready = true;
	}
	
	
	/// <summary>
	/// Maps each node's y linearly onto z and scale: the lowest y gets zNear and scaleNear, the
	/// highest gets zFar and scaleFar. Example with the defaults: a node halfway between the two
	/// gets z=50 and scale 0.75. If every node has the same y, every node gets zNear and scaleNear.
	/// </summary>
	private void CorrectZnScale() {
		float yNear = nodes.point.y;
		float yFar = nodes.point.y;
		foreach (Node p in nodes.getNodeList()) {
			yNear = Mathf.Min(yNear, p.point.y);
			yFar = Mathf.Max(yFar, p.point.y);
		}
		Debug.Log( "yNear=" + yNear + " yFar=" + yFar + " nodes count="+nodes.getNodeList().Length );
		
		float gPartZ = yFar > yNear ? (zFar - zNear) / (yFar - yNear) : 0;
		float gPartScale = yFar > yNear ? (scaleFar - scaleNear) / (yFar - yNear) : 0;
		foreach (Node p in nodes.getNodeList()) {
			float ty = p.point.y - yNear;
			p.point.z = zNear + gPartZ * ty;
			float s = scaleNear + gPartScale * ty;
			p.scale = s * Vector3.one;
		}
	}
	
	/// <summary>
	/// Calling Init here covers queries that arrive before Awake has run.
	/// </summary>
	public Node GetNode(Vector3 point) {
		if (!ready) Init();
		return nodes.GetNearestNode(point);
	}
	
	public List<Node> GetPath(Vector3 source, Vector3 dest)
	{
		if (!ready) Init();
		Node sourceNode = nodes.GetNearestNode( source );
		Node destNode = nodes.GetNearestNode( dest );
		return Node.GetPath(sourceNode, destNode);
	}
	
	public List<Vector3> GetRoute(Vector3 source, Vector3 dest){
		List<Node> nodesPath = GetPath(source, dest);
		
		List<Vector3> route = new List<Vector3>();
		for(int i = 0; i < nodesPath.Count; i++){
			route.Add(nodesPath[i].point);
		}
		
		return route;
	}
	
	private Vector3[] collectAxis(Node node){
		Vector3[] points = new Vector3[node.nodes.Length];
		Matrix4x4 mat = transform.localToWorldMatrix;
		Vector3 p = mat.MultiplyPoint(node.point);
		for(int i = 0; i < node.nodes.Length; i++){
			Vector3 subnodeP = mat.MultiplyPoint(node.nodes[i].point);
			points[i] = subnodeP - p;
		}
		return points;
	}
	
	private Node getNearestNode(Vector3 pos) {
		Node ret = null;
		float minDist = float.MaxValue;
		Node[] nodes = this.nodes.getNodeList();
		foreach (Node itemNode in nodes) {
			float dist = (pos - itemNode.point).magnitude;
			if (dist < minDist)
			{
				minDist = dist;
				ret = itemNode;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Separators are tried in the order '-', ',', ' ', so '1-2,3' splits on '-' into '1' and
	/// '2,3'. A string with no separator gives null.
	/// </summary>
	private string[] getIndexStrs(string str) {
		if(str.Contains("-")) {
			return str.Split('-');
		} else if(str.Contains(",")) {
			return str.Split(',');
		} else if(str.Contains(" ")) {
			return str.Split(' ');
		}
		return null;
	}
	
	private int[] getIndexes(string str) {
		string[] strs = getIndexStrs(str);
		if(strs == null) {return null;}
		int[] ret = new int[strs.Length];
		for(int i = 0; i < strs.Length; i++) {
			ret[i] = int.Parse(strs[i]);
		}
		return ret;
	}
	
	private GameObject getObjNode(int index) {
		foreach(GameObject obj in objNodes) {
			if(obj != null && PUBLIC.getIndex(obj.name) == index) {
				return obj;
			}
		}
		return null;
	}
	
	private void outLine(Vector3 pointFrom, Vector3 pointTo){
		Matrix4x4 transformMatrix = transform.localToWorldMatrix;
		Vector3 to = transformMatrix.MultiplyPoint(pointTo);
		Vector3 from = transformMatrix.MultiplyPoint(pointFrom);
		
		// Draws the local points as given, in red, for 30 seconds.
		Debug.DrawLine(pointFrom, pointTo, Color.red, 30);
		if(lineProto != null){
			GameObject newLine = (GameObject)Instantiate(lineProto);
			newLine.transform.position = from;
			newLine.transform.LookAt( to );
			
			// The prefab sits at the start point, faces the end point and is stretched on z to the
			// edge length. A mesh spanning one unit along local z from its pivot therefore ends
			// exactly at the end point.
			newLine.transform.localScale = new Vector3(1, 1, (to-from).magnitude);
			
			if (lines==null) lines = new List<GameObject>();
			lines.Add(newLine);
			
			newLine.transform.parent = transform;
		}
	}
	
	private Node createLoopNode(Vector3 p1, string name1, Vector3 p2, string name2) {
		Node node2 = new Node(p2);
		Node node1 = new Node(p1, new Node[]{node2} );
		node2.nodes = new Node[]{node1};
		
		node1.name = name1;
		node2.name = name2;
		
		return node1;
	}
	
	
	/// <summary>
	/// Needs at least one line, and indexes that match existing children. Both children are
	/// reparented to this transform so their localPosition is in route space.
	/// </summary>
	private Node CreateMesh(string[] lineNames, GameObject[] objNodes) {
		List<Node> nodeList = null;
		
		string lastName = objNodes[objNodes.Length-1].name;
		
		for(int i = 0; i < lineNames.Length; i++) {
			int[] indexPair = getIndexes(linesNames[i]);
			GameObject goBase = getObjNode( indexPair[0] );
			GameObject goNext = getObjNode( indexPair[1] );
			
			goBase.transform.parent = transform;
			goNext.transform.parent = transform;
			
			Vector3 pointBase = goBase.transform.localPosition;
			Vector3 pointNext = goNext.transform.localPosition;
			
			Node nodeBase = null;
			Node nodeNext = null;
			// Existing nodes are found by position, not by name. nodeNext holds the base point and
			// nodeBase the next point. Only nodeNext goes into nodeList, so a next point seen
			// again can get a second node, which buildNodes later merges.
			if (nodeList != null) {
				foreach (Node n in nodeList) {
					if (n.point == pointBase) {
						nodeNext = n;
					}
					if (n.point == pointNext) {
						nodeBase = n;
					}
				}
				
				if (nodeBase == null) nodeBase = new Node(pointNext, goNext.name);
				if (nodeNext == null) {
					nodeNext = new Node(pointBase, goBase.name);
					nodeList.Add( nodeNext );
				}
				
				nodeNext.addNode(nodeBase);
				nodeBase.addNode(nodeNext);
			} else {
				
				nodeList = new List<Node>();
				
				
				nodeNext = new Node(pointBase, goBase.name);
				nodeBase = new Node(pointNext, goNext.name);
				
				nodeNext.addNode(nodeBase);
				nodeBase.addNode(nodeNext);
				
				nodeList.Add( nodeNext );
			}
		}
		Node ret = buildNodes(nodeList);
		foreach (Node n in ret.getNodeList()) {
			if (n.name==lastName) {
				lastNode = n;
			}
		}
		
		Vector3[] lines = ret.collectLines();
		for(int i = 0; i < lines.Length/2f; i++) {
			outLine(lines[i*2], lines[i*2+1]);
		}
		
		
		return ret;
	}
	
	
	// analyze and delete duplicates
	private List<Node> addNode(List<Node> list, Node node) {
		Node currentNode = null;
		if (list.Count>0) {
			for (int j=0; j<list.Count && currentNode==null; j++) {
				Node it = list[j];
				if (it.point == node.point) {
					currentNode = it;
				}
			}
		}
		
		if (currentNode!=null) {
			// The duplicate's links move to the first node at that position, and the duplicate
			// itself is dropped.
			currentNode.addNodes(node.nodes);
		}
		else {
			list.Add(node);
		}
		return list;
	}
	
	
	//reducing node list: make links between nodes and eliminate duplicates
	private Node buildNodes(List<Node> nodeList) {
		List<Node> listGood = new List<Node>();
		for (int i=0; i<nodeList.Count; i++) {
			if (nodeList[i]!=null) {
				Node node = nodeList[i];
				//проверим на существование этой ноды
				addNode(listGood, node);
				//добавляем в проверку наши поднуды
				for (int j=0; j<node.nodes.Length; j++) {
					// Neighbors are added too, because nodes created as the far end of a line are
					// reachable only through these links.
					addNode(listGood, node.nodes[j]);
				}
			}
		}
		
		//связываем все что можно
		for (int i=0; i<listGood.Count; i++) {
			Node node = listGood[i]; 
			
			for (int j=0; j<node.nodes.Length; j++) {
				for (int k=0; k<listGood.Count; k++) {
					Node item = listGood[k];
					if (node.nodes[j].point == item.point) {
						// Rewires each link to the kept node at that position, so a route walks
						// through one object per point.
						node.nodes[j] = item;
					}
				}
			}
			
		}
		
		// The first kept node stands for the whole graph; callers reach the rest through
		// getNodeList.
		return listGood[0];
	}
}
