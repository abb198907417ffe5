/*
 * Links points into a graph, where each Node keeps its neighbours in the nodes array. It searches
 * depth-first from a node for matching points, all reachable nodes, edge segments, the neighbour
 * in a given direction and a path with the fewest nodes. Searches keep a scratch Node whose nodes
 * array serves as the visited set, so cycles stop there. The static counters callCount and
 * expansionCount are shared by every Node and reset by the public entry points, which caps a
 * search at about 1000 steps.
 */
using UnityEngine;
using System.Collections;

public class Node {

	public Vector3 point;
	public Node[] nodes;
	public string name;
	public Vector3 scale = Vector3.one;

	public Node(Vector3 point, string name) {
		this.point = point;
		scale = Vector3.one;
		this.name = name;
	}

	public Node(Vector3 point) {
		this.point = point;
		scale = Vector3.one;
	}

	public Node(Vector3 point, Vector3 scale) {
		this.point = point;
		this.scale = scale;
	}

	public Node(Vector3 point, Node[] nodes) {
		this.point = point;
		this.nodes = nodes;
	}

	/// <summary>
	/// Shared by findNode, findNodes and GetNodeList; once it passes 1000, every further call logs
	/// an error and returns null.
	/// </summary>
	static float callCount = 0;

	/// <summary>
	/// Compares by reference, so another Node at the same point does not count.
	/// </summary>
	public bool hasNode(Node node) {
		if (node == null) {
			return false;
		}
		if (nodes != null) {
			foreach (Node n in nodes) {
				if (n == node) {
					return true;
				}
			}
		}
		return false;
	}

	public bool hasNode(Vector3 point) {
		if (nodes != null) {
			foreach (Node n in nodes) {
				if (n != null && n.point == point) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Appends entries not already present by reference, rebuilding the array; when nodes is null,
	/// the passed array itself becomes nodes.
	/// </summary>
	public void addNodes(Node[] nodeList) {
		if (nodeList != null) {
			if (nodes == null) {
				nodes = nodeList;
			} else {
				ArrayList alist = new ArrayList();
				for (int t = 0; t < nodeList.Length; t++) {
					// Checks only the existing nodes, so an entry repeated within nodeList is
					// appended each time.
					if (!hasNode(nodeList[t])) {
						alist.Add(nodeList[t]);
					}
				}
				if (alist.Count > 0) {
					Node[] newNodes = nodes;
					nodes = new Node[newNodes.Length + alist.Count];
					newNodes.CopyTo(nodes, 0);
					for (int t = 0; t < alist.Count; t++) {
						nodes[newNodes.Length + t] = (Node)alist[t];
					}
				}
			}
		}
	}

	public void addNode(Node node) {
		if (node != null) {
			addNodes(new Node[] { node });
		}
	}

	public Node findNode(Vector3 point) {
		callCount = 0;
		return findNode(this, point);
	}

	/// <summary>
	/// Returns the first match in depth-first order; a node already in passedNodes returns null,
	/// which is what stops cycles.
	/// </summary>
	static Node findNode(Node enterNode, Vector3 point, Node passedNodes) {
		callCount++;
		if (callCount>1000) {
			Debug.LogError("Node: overcycling!");
			return null;
		}
		if (passedNodes!=null) {
			foreach (Node node in passedNodes.nodes) {
				if (node == enterNode) {
					return null;
				}
			}
			passedNodes.addNode(enterNode);
		} else {
			// The scratch Node only holds the visited set and is not linked into the graph.
			passedNodes = new Node(Vector3.zero, new Node[] { enterNode });
		}
		if (enterNode.point == point) {
			return enterNode;
		}
		if (enterNode.nodes != null) {
			foreach (Node node in enterNode.nodes) {
				Node res = findNode(node, point, passedNodes);
				if (res != null) {
					return res;
				}
			}
		}
		return null;		
	}

	public static Node findNode(Node enterNode, Vector3 point) {
		callCount = 0;
		return findNode(enterNode, point, null);
	}

	public Vector3[] collectLines() {
		return collectLines(this, null);
	}
	
	/// <summary>
	/// Returns point pairs, one per edge, from every reachable node that has links, or null when
	/// there are none. Links running both ways give the segment twice: A→B yields A,B, then B→A
	/// yields B,A.
	/// </summary>
	static Vector3[] collectLines(Node node, Node passedNodes) {
		if (node == null || node.nodes == null) {
			return null;
		}
		if (passedNodes != null && passedNodes.hasNode(node)) {
			return null;
		}
		if (passedNodes != null) {
			passedNodes.addNode(node);
		} else {
			passedNodes = new Node(Vector3.zero, new Node[] { node });
		}
		// Slots 2t and 2t+1 hold the two ends of the edge to neighbour t, so a node with two
		// neighbours fills four slots.
		Vector3[] lines = new Vector3[node.nodes.Length * 2];
		for (int t = 0; t < node.nodes.Length; t++) {
			lines[t*2] = node.point;
			lines[t*2 + 1] = node.nodes[t].point;
		}
		ArrayList childLines = new ArrayList();
		for (int t = 0; t < node.nodes.Length; t++) {
			childLines.Add(collectLines(node.nodes[t], passedNodes));
		}
		if (childLines.Count > 0) {
			for (int i = 0; i < childLines.Count; i++) {
				Vector3[] loc = (Vector3[])childLines[i];
				if (loc != null) {
					Vector3[] oldlines = lines;
					lines = new Vector3[lines.Length + loc.Length];
					oldlines.CopyTo(lines, 0);
					loc.CopyTo(lines, oldlines.Length);
				}
			}
		}
		return lines;
	}

	public Node[] findNodes(Vector3 point) {
		return findNodes(point, 0);
	}
	
	public Node[] findNodes(Vector3 point, float precision) {
		callCount = 0;
		return findNodes(this, point, null, precision);
	}
	
	/// <summary>
	/// A distance equal to maxDist still matches, e.g. points 0.5 apart match when maxDist is 0.5.
	/// </summary>
	static bool isNearPoints(Vector3 p1, Vector3 p2, float maxDist) {
		if (maxDist == 0 && p1 == p2) {
			return true;
		}		
		if ((p2-p1).magnitude <= maxDist) {
			return true;		
		}
		return false;
	}

	/// <summary>
	/// Collects every reached node near point, or returns null if there are none; the links of a
	/// matching node are not searched.
	/// </summary>
	static Node[] findNodes(Node enterNode, Vector3 point, Node passedNodes, float precision) {
		callCount++;
		if (callCount>1000) {
			Debug.LogError("Node: overcycling!");
			return null;
		}
		if (passedNodes!=null) {
			foreach (Node node in passedNodes.nodes) {
				if (node == enterNode) {
					return null;
				}
			}
			passedNodes.addNode(enterNode);
		} else {
			passedNodes = new Node(Vector3.zero, new Node[] { enterNode });
		}		
		if (isNearPoints(enterNode.point, point, precision)) {
			return new Node[] { enterNode };
		}
		Node[] nodes = null;
		if (enterNode.nodes != null) {
			foreach (Node node in enterNode.nodes) {
				Node[] res = findNodes(node, point, passedNodes, precision);
				if (res != null) {
					if (nodes != null) {
						Node[] oldNodes = nodes;
						nodes = new Node[oldNodes.Length + res.Length];
						oldNodes.CopyTo(nodes, 0);
						res.CopyTo(nodes, oldNodes.Length);
					} else {
						nodes = res;
					}
				}
			}
		}
		return nodes;
	}

	static Node[] findNodes(Node enterNode, Vector3 point, Node passedNodes) {
		return findNodes(enterNode, point, passedNodes, 0);
	}

	public static Node[] findNodes(Node enterNode, Vector3 point) {
		callCount = 0;
		return findNodes(enterNode, point, null);
	}

	public Node[] getNodeList() {
		return Node.GetNodeList(this);
	}

	public static Node[] GetNodeList(Node enterNode) {
		callCount = 0;
		return GetNodeList(enterNode, null);
	}
	
	/// <summary>
	/// Returns enterNode followed by every node reachable from it, each once, in depth-first
	/// preorder.
	/// </summary>
	static Node[] GetNodeList(Node enterNode, Node passedNodes) {		
		callCount++;
		if (callCount>1000) {
			Debug.LogError("Node: overcycling!");
			return null;
		}
		if (passedNodes!=null) {
			foreach (Node node in passedNodes.nodes) {
				if (node == enterNode) {
					return null;
				}
			}
			passedNodes.addNode(enterNode);
		} else {
			passedNodes = new Node(Vector3.zero, new Node[] { enterNode });
		}				
		Node[] nodes = new Node[] { enterNode };
		if (enterNode.nodes != null) {
			foreach (Node node in enterNode.nodes) {
				Node[] res = GetNodeList(node, passedNodes);
				if (res != null) {
					if (nodes != null) {
						Node[] oldNodes = nodes;
						nodes = new Node[oldNodes.Length + res.Length];
						oldNodes.CopyTo(nodes, 0);
						res.CopyTo(nodes, oldNodes.Length);
					} else {
						nodes = res;
					}
				}
			}
		}
		return nodes;
	}

	public Node GetNearestNode(Vector3 pos){
		return GetNearestNode(this, pos);
	}
		
	/// <summary>
	/// Ties keep the earlier node. E.g. from the origin, nodes at (3,4,0) and (1,0,0) are 5 and 1
	/// away, so (1,0,0) is returned.
	/// </summary>
	public static Node GetNearestNode(Node nodes, Vector3 pos){
		Node nearestNode = null;
		float minDist = float.MaxValue;
		
		Node[] list = nodes.getNodeList();
		foreach (Node node in list) {
			float dist = (pos-node.point).magnitude;
			if (dist<minDist) {
				minDist = dist;
				nearestNode = node;
			}
		}
		return nearestNode;
	}
	
	public Vector3[] CollectAxis(Matrix4x4 matrix) {
		return Node.CollectAxis(this, matrix);
	}
	
	/// <summary>
	/// Entry t is neighbour t's transformed point minus this node's transformed point; the result
	/// is null when there are no neighbours.
	/// </summary>
	public static Vector3[] CollectAxis(Node node, Matrix4x4 matrix) {
		Vector3[] axis = null;
		if (node != null && node.nodes != null && node.nodes.Length > 0) {
			axis = new Vector3[node.nodes.Length];
			Vector3 p0 = node.point;
			p0 = matrix.MultiplyPoint(p0);
			for (int t = 0; t < node.nodes.Length; t++) {
				Vector3 p1 = node.nodes[t].point;
				p1 = matrix.MultiplyPoint(p1);
				axis[t] = p1 - p0;
			}
		}
		return axis;
	}

	/// <summary>
	/// Returns the neighbour whose axis takes the longest projection of dir, counting only axes
	/// that face the same way as dir, or null if none do.
	/// </summary>
	public Node GetNodeTo(Vector3 dir, Matrix4x4 matrix) {
		Node node = null;
		Vector3[] axes = this.CollectAxis(matrix);
		float maxLen = 0;
		if (axes != null) {
			for (int t = 0; t < axes.Length; t++) {
				Vector3 axe = axes[t];
				Vector3 projected = Vector3.Project(dir, axe.normalized);
				float len = projected.magnitude;
				// Two unit vectors sum to something shorter than their difference only when they
				// are more than 90 degrees apart, so an opposing axis scores 0. E.g. dir (1,0,0)
				// with axis (-1,0,0) gives a sum of length 0 and a difference of 2, while axis
				// (2,0,0) scores 1.
				if ((projected.normalized + axe.normalized).magnitude < (projected.normalized - axe.normalized).magnitude) {
					len = 0;
				}
				// The strict comparison keeps the first of equal scores and selects nothing unless
				// some length is positive.
				if (len > maxLen) {
					maxLen = len;
					node = this.nodes[t];
				}
			}
		}
		return node;
	}

	static bool HasNode(Node node, System.Collections.Generic.List<Node> nodes) {
		if (nodes != null && nodes.Count > 0) {
			foreach (Node n in nodes) {
				if (node == n) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Adds in place and returns the same list, skipping a node that is already present.
	/// </summary>
	static System.Collections.Generic.List<Node> AddNode(Node node, System.Collections.Generic.List<Node> nodes) {
		if (!HasNode(node, nodes)) {
			nodes.Add(node);
		}
		return nodes;
	}

	/// <summary>
	/// Reset by the public GetPath. Once it passes 1000, every call not already at the target
	/// returns null, so later branches add nothing and the result comes from paths found before
	/// then, or is null.
	/// </summary>
	static int expansionCount = 0;

	/// <summary>
	/// Depth-first search that keeps the shortest path found through each branch. The done list is
	/// copied per call, so each branch only avoids nodes already on its own path. This costs
	/// exponential time on dense graphs. expansionCount caps the expansions at roughly 1000.
	/// </summary>
	static System.Collections.Generic.List<Node> GetPath(Node nodeFrom, Node nodeTo, System.Collections.Generic.List<Node> doneList) {
		System.Collections.Generic.List<Node> done = new System.Collections.Generic.List<Node>();
		done.AddRange(doneList);
		AddNode(nodeFrom, done);

		System.Collections.Generic.List<Node> nodes = new System.Collections.Generic.List<Node>();
		nodes.Add(nodeFrom);

		// The result starts with nodeFrom and ends with nodeTo; when the two are the same, it is
		// just [nodeFrom].
		if (nodeFrom != nodeTo) {
			if (expansionCount > 1000) {
				Debug.Log("OVERFLOW!");
				return null;
			}
			// A node with no links that is not the target is a dead end and returns null.
			if (nodeFrom.nodes != null) {
				expansionCount ++;
				System.Collections.Generic.List<Node> subnodes = null;
				foreach (Node node in nodeFrom.nodes) {
					if (!HasNode(node, done)) {
						System.Collections.Generic.List<Node> path = GetPath(node, nodeTo, done);
						if (path != null) {
							// Keeps the shorter sub-path, with ties keeping the first. E.g. with
							// A→B→D and A→C→E→D, the neighbours give [B,D] and [C,E,D], so A
							// returns [A,B,D].
							if (subnodes == null || subnodes.Count > path.Count) {
								subnodes = path;
							}
						}
					}
				}
				if (subnodes == null) {
					return null;
				}
				nodes.AddRange(subnodes);
			} else {
				return null;
			}
		}

		return nodes;
	}

	public static System.Collections.Generic.List<Node> GetPath(Node nodeFrom, Node nodeTo) {
		System.Collections.Generic.List<Node> done = new System.Collections.Generic.List<Node>();
		// nodeFrom starts out marked as visited; AddNode in the private overload skips it because
		// it is already present.
		done.Add(nodeFrom);
		expansionCount = 0;
		return Node.GetPath(nodeFrom, nodeTo, done);
	}

	/// <summary>
	/// Lists neighbour names, NULL for null entries and none when nodes is null.
	/// </summary>
	public override string ToString() {
		string _nodes = "none";
		if (nodes != null) {
			_nodes = "{";
			for (int i = 0; i < nodes.Length; i++) {
				if (nodes[i] != null) {
					_nodes += nodes[i].name+" ";
				} else {
					_nodes += "NULL ";
				}
			}
			_nodes += "}";
		}
		return "[name="+name+", point="+point.ToString()+", nodes="+_nodes+"]";
	}

}
