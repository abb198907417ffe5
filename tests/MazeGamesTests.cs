/*
 * Runs GameLabirinth and its checkpoint, delivery, hunter and crane variants on the five-node maze
 * above, moving the walker only by tapping the arrow buttons. NewMaze builds the scene first; the
 * Start helpers then add each game's props and fields through StartLevel, and Walk or WalkTo move
 * the walker. Outcomes are read from the PROGRESS and PROGRESS-FAIL bars, the messages HEARD
 * records, the cloud texts, and the result menu with the stars ACCOUNT saved. Every test ends by
 * requiring Engine.exceptions to be empty.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The maze mini-games on one small maze: nodes 1 (start) and 2 along the bottom, 3 a dead end above
/// 2, 4 right of 2 and 5 (the last node) above 4; the arrow buttons walk the walker one edge a tap.
/// </summary>
public class MazeGamesTests : GameScene
{
	/// <summary>
	/// The scene-5 level that every maze game here starts on and whose stars are checked.
	/// </summary>
	const string Level = "scene-5";
	/// <summary>
	/// World positions of nodes 1 to 5, 200 units apart, by index node - 1.
	/// </summary>
	static readonly Vector3[] NodeAt = { new Vector3(-200, -200, 0), new Vector3(0, -200, 0), new Vector3(0, 0, 0), new Vector3(200, -200, 0), new Vector3(200, 0, 0) };

	GameObject scene, left, right, up, down;
	/// <summary>
	/// Records the messages sent up through the scene, such as INCOMPLETE and WRONG.
	/// </summary>
	AimGamesTests.Heard heard;

	/// <summary>The maze with its arrow buttons and its items at the given nodes (1-based).</summary>
	void NewMaze(params int[] itemNodes)
	{
		scene = new GameObject("GAME");
		heard = Child(scene, "HEARD").AddComponent<AimGamesTests.Heard>();
		GameObject nodes = Child(scene, "nodes");
		// Nodes are named node-1 to node-5 and placed in world space, matching NodeAt.
		for (int i = 0; i < NodeAt.Length; i++) Child(nodes, "node-" + (i + 1)).transform.position = NodeAt[i];
		GameObject[] buttons = { left = Button(scene, "button-left", -460, -340), right = Button(scene, "button-right", -400, -340),
			up = Button(scene, "button-up", -340, -340), down = Button(scene, "button-down", -280, -340) };
		foreach (GameObject b in buttons) b.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		// The items container is created only when item nodes are given, so games that build their
		// own items call NewMaze with none.
		if (itemNodes.Length > 0) Infos("ITEMS", itemNodes);
		Bar<ProgressBar>(scene, "PROGRESS");
	}

	/// <summary>A walker skin: idle and walk clips (or more), and no start messages (an empty list, as the inspector holds it).</summary>
	static GameObject Skin(string name, GameObject skin = null, int count = 2)
	{
		// The crane passes its existing walker object, so the player is added to it rather than to
		// a new prefab.
		if (skin == null) skin = Engine.NewPrefab(name);
		AnimationClip[] clips = new AnimationClip[count];
		for (int i = 0; i < count; i++)
		{
			clips[i] = new AnimationClip();
			clips[i].name = name + i;
			// Every clip lasts 0.5 s.
			clips[i].length = 0.5f;
		}
		ObjectAnimationPlayer player = skin.AddComponent<ObjectAnimationPlayer>();
		player.clips = clips;
		player.messagesToStart = new string[0];
		return skin;
	}

	/// <summary>
	/// Each edge is named by the two nodes it joins: 1-2 and 2-4 along the bottom, 2-3 and 4-5
	/// going up.
	/// </summary>
	static readonly string[] Lines = { "1-2", "2-3", "2-4", "4-5" };

	/// <summary>Starts the game on the maze, with its fields set as the scene would hold them.</summary>
	T StartMaze<T>(Action<T> configure = null) where T : GameLabirinth
	{
		// The skins are made before StartLevel because the configure callback runs inside it.
		GameObject down = Skin("DOWN"), up = Skin("UP"), right = Skin("RIGHT");
		return StartLevel<T>(Level, scene, g =>
		{
			g.linesNames = Lines;
			g.skinGoDownProto = down;
			g.skinGoUpProto = up;
			g.skinGoRightProto = right;
			// At 400 units a second, a 200-unit edge takes 0.5 s, well inside Walk's 1.2 s wait.
			g.walkerSpeed = new Vector2(400, 400);
			g.itemsContainer = "ITEMS";
			g.onIncompleteMessage = "INCOMPLETE";
			if (configure != null) configure(g);
		});
	}

	/// <summary>Taps each arrow in turn and lets the walker finish its edge.</summary>
	static void Walk(params GameObject[] arrows)
	{
		foreach (GameObject arrow in arrows)
		{
			Tap(arrow);
			// Long enough for the walker to cross a whole edge before the next tap.
			Engine.RunSeconds(1.2f);
		}
	}

	/// <summary>The arrows from a node (1-based) to node 2, the hub, and from the hub to a node.</summary>
	GameObject[] ToHub(int node) { return new GameObject[][] { new[] { right }, new GameObject[0], new[] { down }, new[] { left }, new[] { down, left } }[node - 1]; }
	/// <summary>
	/// Indexed by node - 1. For example, from node 5 the way to the hub is down to 4 and then left
	/// to 2; from the hub to node 5 it is right and then up. Node 2 needs no move.
	/// </summary>
	GameObject[] FromHub(int node) { return new GameObject[][] { new[] { left }, new GameObject[0], new[] { up }, new[] { right }, new[] { right, up } }[node - 1]; }

	void WalkTo(ref int at, int node)
	{
		// Every trip goes through node 2, even between two nodes that already share an edge.
		Walk(ToHub(at));
		Walk(FromHub(node));
		at = node;
	}

	/// <summary>Objects with ObjectInfo (a text in Russian) at the given nodes, under a container.</summary>
	GameObject[] Infos(string container, params int[] nodes)
	{
		GameObject parent = Child(scene, container);
		GameObject[] infos = new GameObject[nodes.Length];
		for (int i = 0; i < nodes.Length; i++)
		{
			infos[i] = Child(parent, container + "-" + (i + 1));
			infos[i].transform.position = NodeAt[nodes[i] - 1];
			infos[i].AddComponent<ObjectInfo>().txt_rus = "node " + nodes[i];
		}
		return infos;
	}

	/// <summary>
	/// Texts read "node N", so the number starts after those five characters: "node 3" gives 3.
	/// </summary>
	static int NodeOf(string text) { return int.Parse(text.Substring(5)); }

	/// <summary>
	/// A usable arrow has alpha 1; one with no edge that way is dimmed to 0.3.
	/// </summary>
	static float Alpha(GameObject button) { return button.GetComponent<Renderer>().material.color.a; }

	static void AssertResult(string menu, int stars)
	{
		Assert.NotNull(OpenedMenu(menu));
		Assert.Equal(stars, ACCOUNT.GetStars(Level));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameLabirinth ----

	[Fact]
	public void LabirinthCollectsTheItemsAndWinsAtTheLastNode()
	{
		NewMaze(3, 4);
		StartMaze<GameLabirinth>();
		// From node 1: right to 2, up to node 3's item, down to 2, right to node 4's item, up to
		// node 5, the last node, winning one star.
		Walk(right, up, down, right, up);
		AssertResult("MENU-WIN", 1);
	}

	[Fact]
	public void LabirinthGraphFromLineNamesQueuedItemsAndTheLastNodeWithoutThem()
	{
		NewMaze(3, 4);
		StartMaze<GameLabirinth>(g => g.itemsQueue = true);
		// At node 1 only the edge to the right exists.
		Assert.Equal(new float[] { 0.3f, 1, 0.3f, 0.3f }, new float[] { Alpha(left), Alpha(right), Alpha(up), Alpha(down) });
		// Down does nothing at node 1, and right reaches the hub, where left, right and up are
		// open.
		Walk(down, right);
		Assert.Equal(new float[] { 1, 1, 1, 0.3f }, new float[] { Alpha(left), Alpha(right), Alpha(up), Alpha(down) });
		// Reaching node 4 before node 3's item, and then node 5 without the items, are each heard
		// as INCOMPLETE, and nothing is collected.
		Walk(right);
		Assert.Equal(new string[] { "INCOMPLETE" }, heard.messages.FindAll(m => m == "INCOMPLETE"));
		Walk(up);
		Assert.Equal(2, heard.messages.FindAll(m => m == "INCOMPLETE").Count);
		Assert.Equal(0, Find("PROGRESS").GetComponent<ProgressBar>().GetCount());
		// Back down, left to the hub, up for node 3's item, then node 4's item in turn, and on to
		// node 5 to win.
		Walk(down, left, up, down, right, up);
		Assert.Equal(2, Find("PROGRESS").GetComponent<ProgressBar>().GetCount());
		AssertResult("MENU-WIN", 1);
	}

	// ---- GameLabirinthCheckPoints ----

	UnityEngine.UI.Text cloudText;
	/// <summary>
	/// The dictor animator receives the success trigger when a checkpoint is reached.
	/// </summary>
	Animator dictor;

	GameLabirinthCheckPoints StartCheckPoints()
	{
		NewMaze();
		// Checkpoints at nodes 1 and 3; the cloud names the one to reach.
		GameObject[] points = Infos("POINT", 1, 3);
		GameObject cloud = Child(scene, "CLOUD");
		cloudText = Child(cloud, "txt").AddComponent<UnityEngine.UI.Text>();
		Animator cloudAnimator = cloud.AddComponent<Animator>();
		dictor = Child(scene, "DICTOR").AddComponent<Animator>();
		ProgressBar progress = Find("PROGRESS").GetComponent<ProgressBar>();
		GameLabirinthCheckPoints game = StartMaze<GameLabirinthCheckPoints>(g =>
		{
			g.points = new System.Collections.Generic.List<ObjectInfo> { points[0].GetComponent<ObjectInfo>(), points[1].GetComponent<ObjectInfo>() };
			g.textCloud = cloudAnimator;
			g.dictor = dictor;
			g.progress = progress;
			g.audioSuccess = new System.Collections.Generic.List<AudioClip> { AudioClip.Create("yes", 44100, 1, 44100, false) };
		});
		// Lets the cloud show the first point's name before any move.
		Engine.RunSeconds(1.1f);
		return game;
	}

	[Fact]
	public void CheckPointsReachesEachNamedPointAndWins()
	{
		StartCheckPoints();
		int at = 1;
		// Walk to the named point, wait for the cloud to name the other, then walk there.
		WalkTo(ref at, NodeOf(cloudText.text));
		Engine.RunSeconds(1.1f);
		WalkTo(ref at, NodeOf(cloudText.text));
		AssertResult("MENU-WIN", 1);
	}

	[Fact]
	public void CheckPointsOtherPointAndTheLastNodeDoNotCount()
	{
		StartCheckPoints();
		// The two points are nodes 1 and 3, so 4 - named is the other one.
		int named = NodeOf(cloudText.text), other = 4 - named, at = 1;
		// Node 5 and the unnamed point are visited first and count for nothing.
		WalkTo(ref at, 5);
		WalkTo(ref at, other);
		ProgressBar progress = Find("PROGRESS").GetComponent<ProgressBar>();
		Assert.Equal(0, progress.GetCount());
		Assert.Null(Find("MENU-WIN"));
		WalkTo(ref at, named);
		Assert.Equal(1, progress.GetCount());
		// Node 1 is POINT-1 and node 3 is POINT-2; a reached point is removed.
		Assert.Null(Find("POINT-" + (named + 1) / 2));
		Assert.Contains("success", dictor.triggers);
		Engine.RunSeconds(1.1f);
		// Once reached, the cloud names the remaining point.
		Assert.Equal("node " + other, cloudText.text);
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameLabirinthDelivery ----

	GameObject[] targets;

	/// <summary>Items at nodes 3 and 4, the two characters who ask for them at nodes 1 and 5, and the take button.</summary>
	void StartDelivery()
	{
		NewMaze();
		Infos("ITEMS", 3, 4);
		targets = Infos("TARGETS", 1, 5);
		// Each character's request is shown in a cloud-text child holding a txt text.
		foreach (GameObject t in targets) Text(Child(t, "cloud-text"), "txt");
		Button(scene, "button-take", 460, -340);
		GameObject dot = Engine.NewPrefab("DOT");
		StartMaze<GameLabirinthDelivery>(g =>
		{
			g.onGiveItemAudio = AudioClip.Create("thanks", 22050, 1, 44100, false);
			g.tracePointProto = dot;
		});
	}

	/// <summary>The node of the character whose cloud is shown, and the node of the item it names.</summary>
	int Asker(out int itemNode)
	{
		// The asker is the character whose cloud is showing; its text names the item's node.
		GameObject t = Array.Find(targets, o => ObjBase.findWithNameDeep(o, "cloud-text").activeSelf);
		itemNode = NodeOf(ObjBase.findWithNameDeep(t, "txt").GetComponent<ObjectText>().Text);
		return NodeOf(t.GetComponent<ObjectInfo>().txt_rus);
	}

	[Fact]
	public void DeliveryBringsEachAskedItemToItsAskerAndWins()
	{
		StartDelivery();
		int at = 1, item;
		for (int i = 0; i < 2; i++)
		{
			int asker = Asker(out item);
			WalkTo(ref at, item);
			WalkTo(ref at, asker);
			// Waits for the hand-over before reading the next asker.
			Engine.RunSeconds(1.6f);
		}
		AssertResult("MENU-WIN", 1);
	}

	[Fact]
	public void DeliveryHelpPathWrongItemAndWrongAskerDoNotCount()
	{
		StartDelivery();
		int at = 1, item, asker = Asker(out item);
		// trace-point-11 exists and trace-point-12 does not, which fixes the length of the drawn
		// help path.
		Assert.NotNull(Find("trace-point-11"));
		Assert.Null(Find("trace-point-12"));
		// 7 - item is the other item's node (3 and 4 swap). That item is left in place: ITEMS-1
		// sits at node 3 and ITEMS-2 at node 4.
		WalkTo(ref at, 7 - item);
		Assert.Equal(NodeAt[6 - item], Find("ITEMS-" + (5 - item)).transform.position);
		WalkTo(ref at, item);
		// 6 - asker is the other character (1 and 5 swap), who does not take the item.
		WalkTo(ref at, 6 - asker);
		ProgressBar progress = Find("PROGRESS").GetComponent<ProgressBar>();
		Assert.Equal(0, progress.GetCount());
		WalkTo(ref at, asker);
		Assert.Equal(1, progress.GetCount());
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameLabirinthHunters ----

	void StartHunters(int hunters, params int[] itemNodes)
	{
		// The lives bar is added alongside PROGRESS before the game starts.
		NewMaze(itemNodes);
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		GameObject[] protos = new GameObject[hunters];
		for (int i = 0; i < hunters; i++) protos[i] = Engine.NewPrefab("HUNTER");
		StartMaze<GameLabirinthHunters>(g =>
		{
			g.hunterProtos = protos;
			g.hunterSpeed = new Vector2(200, 200);
		});
	}

	[Fact]
	public void HuntersCollectsTheItemAndWinsAtTheLastNode()
	{
		// With no hunters, node 5 is reached first without node 3's item and only sends
		// INCOMPLETE. Fetching the item and returning wins three stars.
		StartHunters(0, 3);
		Walk(right, right, up);
		Assert.Contains("INCOMPLETE", heard.messages);
		Assert.Null(Find("MENU-WIN"));
		Walk(down, left, up, down, right, up);
		AssertResult("MENU-WIN", 3);
	}

	[Fact]
	public void HuntersCatchTheWalkerAsAMistakeUntilFail()
	{
		// A hunter at half the walker's speed; the walker waits at the hub to be caught.
		StartHunters(1);
		Walk(right);
		ProgressBar lives = Find("PROGRESS-FAIL").GetComponent<ProgressBar>();
		// The lives bar starts at three, and each catch takes one as a mistake.
		Assert.True(RunUntil(() => lives.GetCount() < 3, 60));
		Assert.Equal(2, lives.GetCount());
		Assert.Null(Find("MENU-FAIL"));
		// Losing the last life opens the fail menu with no stars.
		Assert.True(RunUntil(() => lives.GetCount() == 0, 120));
		AssertResult("MENU-FAIL", 0);
	}

	// ---- GameLabirinthCrane ----

	GameObject take;

	/// <summary>The crane at node 1, items 1 and 2 at nodes 3 and 4, and the place to deliver them (PROGRESS) above node 1.</summary>
	void StartCrane()
	{
		// PROGRESS is moved to (-200, 0), directly above node 1, before the game starts.
		NewMaze(3, 4);
		Find("PROGRESS").transform.position = new Vector3(-200, 0, 0);
		GameObject walker = Child(scene, "WALKER");
		walker.transform.position = NodeAt[0];
		Child(walker, "CONTAINER");
		// The walker gets five clips, more than the two other skins get.
		Skin("WALKER", walker, 5);
		take = Button(scene, "button-take", 460, -340);
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		Bar<ProgressBar>(scene, "SCHEME");
		GameObject dot = Engine.NewPrefab("DOT");
		StartLevel<GameLabirinthCrane>(Level, scene, g =>
		{
			g.linesNames = Lines;
			g.walkerSpeed = new Vector2(400, 400);
			g.tracePointProto = dot;
			g.onWrongMessage = "WRONG";
		});
	}

	void Take()
	{
		Tap(take);
		// Four seconds covers the whole take and its animation.
		Engine.RunSeconds(4);
	}

	[Fact]
	public void CraneDeliversTheItemsInSchemeOrderAndWins()
	{
		StartCrane();
		// Right and up reach node 3, where the take raises PROGRESS to 1. Node 4's item follows,
		// which wins three stars.
		Walk(right, up);
		Take();
		Assert.Equal(1, Find("PROGRESS").GetComponent<ProgressBar>().GetCount());
		Walk(down, right);
		Take();
		AssertResult("MENU-WIN", 3);
	}

	[Fact]
	public void CraneHelpPathAndTakesOutOfOrderOrOfNothingAreMistakesUntilFail()
	{
		StartCrane();
		Assert.NotNull(Find("trace-point-11"));
		Assert.Null(Find("trace-point-12"));
		// Node 4's item is taken before node 3's, against the scheme, so WRONG is heard and the
		// item stays at node 4.
		Walk(right, right);
		Take();
		Assert.Contains("WRONG", heard.messages);
		Assert.Equal(NodeAt[3], Find("ITEMS-2").transform.position);
		// Back at node 1 there is nothing to take. After this second mistake the fail bar reads 1
		// and no fail menu is open yet.
		Walk(left, left);
		Take();
		Assert.Equal(1, Find("PROGRESS-FAIL").GetComponent<ProgressBar>().GetCount());
		Assert.Null(Find("MENU-FAIL"));
		// A third mistake ends the level with the fail menu and no stars.
		Take();
		AssertResult("MENU-FAIL", 0);
	}
}
