using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The maze mini-games on one small maze: nodes 1 (start) and 2 along the bottom, 3 a dead end above
/// 2, 4 right of 2 and 5 (the last node) above 4; the arrow buttons walk the walker one edge a tap.
/// </summary>
public class MazeGamesTests : GameScene
{
	const string Level = "scene-5";
	static readonly Vector3[] NodeAt = { new Vector3(-200, -200, 0), new Vector3(0, -200, 0), new Vector3(0, 0, 0), new Vector3(200, -200, 0), new Vector3(200, 0, 0) };

	GameObject scene, left, right, up, down;
	AimGamesTests.Heard heard;

	/// <summary>The maze with its arrow buttons and its items at the given nodes (1-based).</summary>
	void NewMaze(params int[] itemNodes)
	{
		scene = new GameObject("GAME");
		heard = Child(scene, "HEARD").AddComponent<AimGamesTests.Heard>();
		GameObject nodes = Child(scene, "nodes");
		for (int i = 0; i < NodeAt.Length; i++) Child(nodes, "node-" + (i + 1)).transform.position = NodeAt[i];
		GameObject[] buttons = { left = Button(scene, "button-left", -460, -340), right = Button(scene, "button-right", -400, -340),
			up = Button(scene, "button-up", -340, -340), down = Button(scene, "button-down", -280, -340) };
		foreach (GameObject b in buttons) b.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		GameObject items = Child(scene, "ITEMS");
		for (int i = 0; i < itemNodes.Length; i++) Child(items, "item-" + (i + 1)).transform.position = NodeAt[itemNodes[i] - 1];
		Bar<ProgressBar>(scene, "PROGRESS");
	}

	/// <summary>A walker skin: idle and walk clips, and no start messages (an empty list, as the inspector holds it).</summary>
	static GameObject Skin(string name)
	{
		GameObject skin = Engine.NewPrefab(name);
		AnimationClip[] clips = new AnimationClip[2];
		for (int i = 0; i < 2; i++)
		{
			clips[i] = new AnimationClip();
			clips[i].name = name + i;
			clips[i].length = 0.5f;
		}
		ObjectAnimationPlayer player = skin.AddComponent<ObjectAnimationPlayer>();
		player.clips = clips;
		player.messagesToStart = new string[0];
		return skin;
	}

	static readonly string[] Lines = { "1-2", "2-3", "2-4", "4-5" };

	/// <summary>Starts the game on the maze, with its fields set as the scene would hold them.</summary>
	T StartMaze<T>(Action<T> configure = null) where T : GameLabirinth
	{
		GameObject down = Skin("DOWN"), up = Skin("UP"), right = Skin("RIGHT");
		return StartLevel<T>(Level, scene, g =>
		{
			g.linesNames = Lines;
			g.skinGoDownProto = down;
			g.skinGoUpProto = up;
			g.skinGoRightProto = right;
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
			Engine.RunSeconds(1.2f);
		}
	}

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
		Walk(right, up, down, right, up);
		AssertResult("MENU-WIN", 1);
	}

	[Fact]
	public void LabirinthGraphFromLineNamesQueuedItemsAndTheLastNodeWithoutThem()
	{
		NewMaze(3, 4);
		StartMaze<GameLabirinth>(g => g.itemsQueue = true);
		Assert.Equal(new float[] { 0.3f, 1, 0.3f, 0.3f }, new float[] { Alpha(left), Alpha(right), Alpha(up), Alpha(down) });
		Walk(down, right);
		Assert.Equal(new float[] { 1, 1, 1, 0.3f }, new float[] { Alpha(left), Alpha(right), Alpha(up), Alpha(down) });
		Walk(right);
		Assert.Equal(new string[] { "INCOMPLETE" }, heard.messages.FindAll(m => m == "INCOMPLETE"));
		Walk(up);
		Assert.Equal(2, heard.messages.FindAll(m => m == "INCOMPLETE").Count);
		Assert.Equal(0, Find("PROGRESS").GetComponent<ProgressBar>().GetCount());
		Walk(down, left, up, down, right, up);
		Assert.Equal(2, Find("PROGRESS").GetComponent<ProgressBar>().GetCount());
		AssertResult("MENU-WIN", 1);
	}
}
