/*
 * Plays each drag and move mini-game from its level's start. It builds the named objects the game
 * looks up under scene, then drives the game with Drag, Tap, messages and timed frames. StartLevel
 * configures the game component through its lambda before it starts, and AssertResult checks the
 * stars awarded, where 0 means the level failed. Fields such as dragTargets, slots and pans are
 * filled by a Start helper and read by the test and its move helpers; xUnit builds a new instance
 * per test, so nothing carries over. Most games get a clean run for 3 stars plus a theory mapping
 * each count of wrong moves to the stars left.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The drag and move mini-games, each played from its level's start through drags, taps and messages.</summary>
public class DragGamesTests : MiniGameScene
{
	// ---- GameCollectionQueue ----

	[Fact]
	public void CollectionQueueItemsDroppedInTheAnnouncedOrderWin()
	{
		// Three items, each with an ObjectInfo whose type is its name and whose text is the
		// request shown in INFORMER, and three targets named like the items.
		GameObject itemsObj = Child(scene, "ITEMS"), targetsObj = Child(scene, "TARGETS");
		string[] names = { "cup", "ball", "doll" };
		GameObject[] items = new GameObject[3], targets = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			items[i] = Item(itemsObj, names[i], -200 + 200 * i, -250);
			ObjectInfo info = items[i].AddComponent<ObjectInfo>();
			info.type = names[i];
			info.txt_rus = "принеси " + names[i];
			targets[i] = Child(targetsObj, names[i]);
			targets[i].transform.localPosition = new Vector3(-300 + 300 * i, 200, 0);
		}
		ObjectText informer = Text(scene, "INFORMER").GetComponent<ObjectText>();
		Bar<ProgressBar>(scene, "PROGRESS");
		StartLevel<GameCollectionQueue>("scene-0A", scene);

		// One frame lets the informer show the first request; the asked item is the one whose
		// request text matches it.
		Engine.Frame();
		GameObject asked = System.Array.Find(items, i => "принеси " + i.name == informer.Text);
		GameObject other = System.Array.Find(items, i => i != asked);
		Vector3 home = other.transform.position;
		// Dropping an item that was not asked for onto its own target is refused: after 0.5 s it
		// is back at its start and still visible. It costs no star, as the final 3 shows.
		Drag(other, targets[System.Array.IndexOf(items, other)].transform.position);
		Engine.RunSeconds(0.5f);
		Assert.Equal(home, other.transform.position);
		Assert.True(other.activeSelf);
		// Each round the asked item's target stays hidden until that item is dropped on it; the
		// drop hides the item and shows the target.
		for (int n = 0; n < 3; n++)
		{
			Engine.Frame();
			asked = System.Array.Find(items, i => "принеси " + i.name == informer.Text);
			GameObject target = targets[System.Array.IndexOf(items, asked)];
			Assert.False(target.activeSelf);
			Drag(asked, target.transform.position);
			Assert.False(asked.activeSelf);
			Assert.True(target.activeSelf);
		}
		AssertResult(3);
	}

	// ---- GameDragTo ----

	GameDragTo_Target[] dragTargets = new GameDragTo_Target[3];

	/// <summary>
	/// Each item sits at the centre of its own cell, the cells in a row at y -250 and the targets
	/// at y 150. Target i accepts only items[i] and has an Animator, so its triggers can be
	/// checked.
	/// </summary>
	GameObject[] StartDragTo()
	{
		List<GameObject> cells = new List<GameObject>();
		GameObject[] items = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			cells.Add(Child(scene, "cell-" + i));
			cells[i].transform.localPosition = new Vector3(-200 + 200 * i, -250, 0);
			items[i] = Item(cells[i], "item-" + i, 0, 0);
			dragTargets[i] = Item(scene, "target-" + i, -300 + 300 * i, 150).AddComponent<GameDragTo_Target>();
			dragTargets[i].item = items[i];
			dragTargets[i].gameObject.AddComponent<Animator>();
		}
		ProgressBar progress = Bar<ProgressBar>(scene, "PROGRESS"), fails = Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		StartLevel<GameDragTo>("scene-6", scene, g =>
		{
			g.progress = progress; g.progressFail = fails; g.itemsCells = cells; g.targets = new List<GameDragTo_Target>(dragTargets);
		});
		return items;
	}

	[Fact]
	public void DragToEachItemDroppedOnItsTargetWins()
	{
		GameObject[] items = StartDragTo();
		for (int i = 0; i < 3; i++) Drag(items[i], dragTargets[i].transform.position);
		AssertResult(3);
		// A right drop fires the action trigger on its target exactly once.
		Assert.All(dragTargets, t => Assert.Equal(new[] { "action" }, t.GetComponent<Animator>().triggers));
	}

	/// <summary>
	/// Wrong drops alternate between target 1 and the point (0, 0, 0); 1 wrong drop leaves 2 stars,
	/// 4 leave 1 and the fifth fails the level. The wrong target's Animator must get no trigger.
	/// </summary>
	[Theory]
	[InlineData(1, 2)]
	[InlineData(4, 1)]
	[InlineData(5, 0)]
	public void DragToDropsOnAnotherTargetOrNoneCostStarsAndTheFifthFails(int wrong, int stars)
	{
		GameObject[] items = StartDragTo();
		for (int i = 0; i < wrong; i++)
		{
			Drag(items[0], i % 2 == 0 ? dragTargets[1].transform.position : new Vector3(0, 0, 0));
			Engine.RunSeconds(0.5f);
		}
		Assert.Empty(dragTargets[1].GetComponent<Animator>().triggers);
		if (stars > 0) for (int i = 0; i < 3; i++) Drag(items[i], dragTargets[i].transform.position);
		AssertResult(stars);
	}

	// ---- GameAssemble ----

	GameObject[] slots = new GameObject[4];

	/// <summary>Four pieces in ITEMS and their four slots in ASSEMBLED; the game mixes the pieces.</summary>
	GameObject[] StartAssemble(string level)
	{
		// Each piece has its own item-i parent; a slot's faded picture child is what a right drop
		// reveals.
		GameObject itemsObj = Child(scene, "ITEMS"), slotsObj = Child(scene, "ASSEMBLED");
		GameObject[] pieces = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			pieces[i] = Item(Child(itemsObj, "item-" + i), "piece", -300 + 200 * i, -250);
			slots[i] = Item(slotsObj, "slot-" + i, -300 + 200 * i, 150);
			Faded(slots[i], "picture");
		}
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		StartLevel<GameAssemble>(level, scene, g => { g.onOkAudios = new[] { Clip("ok") }; g.onNoAudios = new[] { Clip("no") }; });
		return pieces;
	}

	void Assemble(GameObject piece, GameObject slot)
	{
		Drag(piece, slot.transform.position);
		Engine.RunSeconds(0.5f);
	}

	[Fact]
	public void AssemblePiecesDroppedOnTheirSlotsShowThemAndWin()
	{
		GameObject[] pieces = StartAssemble("scene-8");
		// Every slot's picture is hidden until its piece arrives and fully opaque afterwards.
		Assert.All(slots, s => Assert.False(s.transform.GetChild(0).gameObject.activeSelf));
		for (int i = 0; i < 4; i++) Assemble(pieces[i], slots[i]);
		Assert.All(slots, s => Assert.Equal(1, ObjBase.GetAlpha(s.transform.GetChild(0).gameObject)));
		AssertResult(3);
	}

	/// <summary>
	/// On scene-8, 1 miss leaves 2 stars, 4 leave 1 and the fifth fails; on scene-8A a miss costs
	/// nothing. A missed piece stays visible and the wrong slot's picture stays hidden.
	/// </summary>
	[Theory]
	[InlineData("scene-8", 1, 2)]
	[InlineData("scene-8", 4, 1)]
	[InlineData("scene-8", 5, 0)]
	[InlineData("scene-8A", 1, 3)]
	public void AssembleMissesCostStarsOnUntimedLevelsAndTheFifthFails(string level, int wrong, int stars)
	{
		GameObject[] pieces = StartAssemble(level);
		for (int i = 0; i < wrong; i++) Assemble(pieces[0], slots[1]);
		Assert.True(pieces[0].activeSelf);
		Assert.False(slots[1].transform.GetChild(0).gameObject.activeSelf);
		if (stars > 0) for (int i = 0; i < 4; i++) Assemble(pieces[i], slots[i]);
		AssertResult(stars);
	}

	// ---- GameBallanceLoad ----

	GameObject[] pans = new GameObject[2];

	/// <summary>Items of 2, 1 and 1 parts, and the two pans with three slots each.</summary>
	GameObject[] StartBallanceLoad(string level)
	{
		// item-0 has two parts and the others one each, so balance needs item-0 on one pan and
		// both others on the other: 2 against 2.
		GameObject itemsObj = Child(scene, "ITEMS");
		GameObject[] items = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			items[i] = Item(itemsObj, "item-" + i, -200 + 200 * i, -250);
			for (int part = 0; part < (i == 0 ? 2 : 1); part++) Child(items[i], "part-" + part);
		}
		for (int p = 0; p < 2; p++)
		{
			pans[p] = Child(scene, p == 0 ? "LEFT" : "RIGHT");
			pans[p].transform.localPosition = new Vector3(-250 + 500 * p, 150, 0);
			// Each pan has three slots side by side, each with a placeholder child, and its own
			// PROGRESS bar.
			for (int i = 0; i < 3; i++) Child(Item(pans[p], "slot-" + i, -60 + 60 * i, 0), "placeholder");
			pans[p].AddComponent<GameBallanceLoad_Target>();
			Bar<ProgressBar>(scene, "PROGRESS-" + p);
		}
		Child(scene, "SCALE");
		StartLevel<GameBallanceLoad>(level, scene, g =>
		{
			g.targetsNames = new[] { "LEFT", "RIGHT" }; g.indicatorName = "SCALE"; g.progressBarNames = new[] { "PROGRESS-0", "PROGRESS-1" };
			g.onOkAudios = new[] { Clip("ok") }; g.onNoAudios = new[] { Clip("no") };
		});
		return items;
	}

	void Load(GameObject item, int pan)
	{
		Drag(item, pans[pan].transform.position);
		Engine.RunSeconds(0.5f);
	}

	/// <summary>The filled slot on the pan that holds an item of one part.</summary>
	GameObject Single(int pan)
	{
		return System.Array.Find(ObjBase.GetChilds(pans[pan]), s => s.activeSelf && ObjBase.GetChildCount(s) == 1);
	}

	[Fact]
	public void BallanceLoadItemsPlacedWithEqualWeightWin()
	{
		GameObject[] items = StartBallanceLoad("scene-7A");
		// With 2 parts left and 1 right the pans are uneven: the left pan counts 2, SCALE tilts to
		// 11.25 degrees and there is no win yet. item-2 on the right then makes 2 against 2 and
		// wins.
		Load(items[0], 0);
		Load(items[1], 1);
		Assert.Equal(2, pans[0].GetComponent<GameBallanceLoad_Target>().GetCount());
		Assert.Equal(11.25f, Find("SCALE").transform.eulerAngles.z, 3);
		Assert.Null(Find("MENU-WIN"));
		Load(items[2], 1);
		AssertResult(3);
		Assert.Equal(2, pans[1].GetComponent<GameBallanceLoad_Target>().GetCount());
		Assert.Equal(2, Find("PROGRESS-1").GetComponent<ProgressBar>().GetCount());
	}

	[Theory]
	[InlineData(0, 2)]
	[InlineData(1, 1)]
	public void BallanceLoadEveryMoveBetweenPansIsAStepThatCostsStars(int roundTrips, int stars)
	{
		GameObject[] items = StartBallanceLoad("scene-7A");
		// Left holds item-0 and item-1 (3 parts) and right holds item-2 (1), so there is no win.
		// Each round trip moves a one-part item right to left and back, and the last move makes 2
		// against 2. Three loads plus that move give 2 stars; one round trip (two more moves)
		// leaves 1.
		Load(items[0], 0);
		Load(items[1], 0);
		Load(items[2], 1);
		Engine.RunSeconds(1);
		Assert.Null(Find("MENU-WIN"));
		for (int i = 0; i < roundTrips; i++)
		{
			Load(Single(1), 0);
			Load(Single(0), 1);
		}
		Load(Single(0), 1);
		AssertResult(stars);
	}

	[Fact]
	public void BallanceLoadFailsAtTheCopperTime()
	{
		// scene-0A's limit lies between 59 and 60.5 s: no fail menu at 59 s, a 0-star fail 1.5 s
		// later.
		GameObject[] items = StartBallanceLoad("scene-0A");
		Load(items[0], 0);
		Engine.RunSeconds(59);
		Assert.Null(Find("MENU-FAIL"));
		Engine.RunSeconds(1.5f);
		AssertResult(0);
	}

	// ---- GameWordAssemble ----

	[Fact]
	public void WordAssemblePatchesDraggedIntoPlaceSpellEachWordAndWin()
	{
		// Letter patches appear under WORD, built from the patch prefab; the children with an
		// ObjectInfo are the letters.
		GameObject word = Child(scene, "WORD");
		word.transform.localPosition = new Vector3(0, 100, 0);
		ProgressBar progress = Bar<ProgressBar>(scene, "PROGRESS");
		GameObject patch = Engine.NewPrefab("patch");
		patch.AddComponent<BoxCollider>().size = new Vector3(40, 40, 1);
		Material font = new Material();
		font.name = "font";
		font.mainTexture = new Texture2D(8, 8);
		string[] words = { "ВИНОГРАД", "КАРТОФЕЛЬ" };
		StartLevel<GameWordAssemble>("scene-1A", scene, g => { g.words = words; g.patchProto = patch; g.fontMaterial = font; });
		for (int w = 0; w < words.Length; w++)
		{
			// After 1.2 s each word's letters are laid out and the progress bar already counts
			// that word, so it reads w + 1.
			Engine.RunSeconds(1.2f);
			Assert.Equal(w + 1, progress.GetCount());
			List<ObjectInfo> patches = new List<ObjectInfo>();
			foreach (GameObject go in ObjBase.GetChilds(word)) if (go.GetComponent<ObjectInfo>() != null) patches.Add(go.GetComponent<ObjectInfo>());
			for (int k = 0; k < patches.Count; k++)
			{
				// Drags move letters around, so the list is sorted by x again before each slot.
				patches.Sort((a, b) => a.transform.localPosition.x.CompareTo(b.transform.localPosition.x));
				// Slots are 50 units apart, centred on x = 0, so x / 50 + (length - 1) / 2 gives
				// the letter index; for the 8-letter word, x = -175 gives 0 and x = 175 gives 7.
				int index = Mathf.RoundToInt(patches[k].transform.localPosition.x / 50 + (words[w].Length - 1) / 2f);
				// Each letter occurs once in both words, so Find matches exactly one patch.
				ObjectInfo right = patches.Find(p => p.txt_rus == words[w][index].ToString());
				if (right == patches[k]) continue;
				Drag(right.gameObject, patches[k].transform.position);
				Engine.RunSeconds(0.5f);
			}
		}
		AssertResult(3);
	}

	// ---- GameIceFigures ----

	GameObject walker, figures;

	/// <summary>
	/// Three places at x -300, 0 and 300, each holding a faded copy of one figure. The walker
	/// starts at local x 300, carrying faded fig-0 to fig-2, and the game shows the one to place.
	/// </summary>
	void StartIceFigures()
	{
		string[] names = new string[3];
		for (int i = 0; i < 3; i++)
		{
			names[i] = "place-" + i;
			Faded(Item(scene, names[i], -300 + 300 * i, 100), "fig-" + i);
		}
		walker = Child(scene, "WALKER");
		walker.transform.localPosition = new Vector3(300, -100, 0);
		walker.AddComponent<Animation>();
		figures = Child(walker, "ITEM");
		for (int i = 0; i < 3; i++) Faded(figures, "fig-" + i);
		foreach (string b in new[] { "button-left", "button-right", "button-ok" }) Button(scene, b, b == "button-ok" ? 0 : b == "button-left" ? -450 : 450, -320);
		Bar<ProgressBar>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		StartLevel<GameIceFigures>("scene-10", scene, g => g.targetNames = names);
	}

	/// <summary>The figure that the walker carries now.</summary>
	int Figure() { return PUBLIC.getIndex(System.Array.Find(ObjBase.GetChilds(figures), f => f.activeSelf).name); }

	/// <summary>
	/// Taps towards the target until the walker is within one unit of its x, 1.1 s per step, then
	/// presses OK.
	/// </summary>
	void Place(int target)
	{
		while (Mathf.Abs(walker.transform.position.x - (-300 + 300 * target)) > 1)
		{
			Tap(Find(walker.transform.position.x < -300 + 300 * target ? "button-right" : "button-left"));
			Engine.RunSeconds(1.1f);
		}
		Tap(Find("button-ok"));
		Engine.Frame();
	}

	[Fact]
	public void IceFiguresEachFigurePlacedOnItsTargetWins()
	{
		StartIceFigures();
		for (int round = 0; round < 3; round++)
		{
			int figure = Figure();
			Place(figure);
			// Placing the carried figure on its own place makes that place's figure visible.
			Assert.True(Find("place-" + figure).transform.GetChild(0).gameObject.activeSelf);
			Engine.RunSeconds(0.6f);
			Tap(Find("button-ok")); // again before the next round: the figure counts once
			Assert.Equal(round + 1, Find("PROGRESS").GetComponent<ProgressBar>().GetCount());
			Engine.RunSeconds(1.5f);
		}
		AssertResult(3);
	}

	/// <summary>
	/// A wrong place is 2, or 1 when the walker carries figure 2, so it is never the figure's own
	/// place. 1 wrong leaves 2 stars, 2 leave 1 and the third fails.
	/// </summary>
	[Theory]
	[InlineData(1, 2)]
	[InlineData(2, 1)]
	[InlineData(3, 0)]
	public void IceFiguresPlacesWithoutTheFigureCostStarsAndTheThirdFails(int wrong, int stars)
	{
		StartIceFigures();
		for (int i = 0; i < wrong; i++) Place(Figure() == 2 ? 1 : 2);
		for (int round = 0; round < 3 && stars > 0; round++)
		{
			Place(Figure());
			Engine.RunSeconds(2.1f);
		}
		AssertResult(stars);
	}

	// ---- GameFallSorting ----

	/// <summary>Plays the rounds of falling items, the first ones left to land where they start (never their own slot).</summary>
	void PlayFallSorting(int rounds, int wrong)
	{
		GameObject itemsObj = Child(scene, "ITEMS");
		GameObject[] items = new GameObject[3];
		for (int i = 0; i < 3; i++) items[i] = Item(itemsObj, "item-" + i, -200 + 200 * i, -250);
		Child(scene, "BOOK");
		Child(scene, "READER");
		Button(scene, "button-left", -450, -320);
		Button(scene, "button-right", 450, -320);
		Bar<ProgressBar>(scene, "PROGRESS");
		// countMax sets how many items fall, and the game finds them through the ITEMS container
		// name.
		StartLevel<GameFallSorting>("scene-12", scene, g => { g.itemsContainer = "ITEMS"; g.countMax = rounds; });
		for (int round = 0; round < rounds; round++)
		{
			GameObject item = null;
			// An item counts as falling once its y drops below 480, and only one may fall at a
			// time.
			Assert.True(RunUntil(() => (item = System.Array.Find(items, it => it.transform.position.y < 480)) != null, 3));
			Assert.Single(items, it => it.transform.position.y < 480);
			float own = -200 + 200 * System.Array.IndexOf(items, item);
			// From round wrong onward the item is steered, two frames per tap, until its x equals
			// its own slot's; earlier rounds are left unsteered as misses.
			while (round >= wrong && item.transform.position.x != own)
			{
				Tap(Find(item.transform.position.x < own ? "button-right" : "button-left"));
				Engine.Frames(2);
			}
			// The item must rise above y 480 again within 6 s; a recorded fail for scene-12 ends
			// the play at once.
			Assert.True(RunUntil(() => item.transform.position.y > 480, 6));
			if (ACCOUNT.GetFailsInRow("scene-12") > 0) break;
			Engine.RunSeconds(0.6f);
			// After a landing on its own slot, READER has moved to that x.
			if (round >= wrong) Assert.Equal(own, Find("READER").transform.position.x, 1);
		}
	}

	[Fact]
	public void FallSortingItemsSteeredToTheirOwnSlotsWin()
	{
		PlayFallSorting(3, 0);
		Assert.True(Find("BOOK").activeSelf);
		AssertResult(3);
	}

	[Theory]
	[InlineData(1, 2)]
	[InlineData(4, 1)]
	[InlineData(5, 0)]
	public void FallSortingMissesCostStarsAndTheFifthFails(int wrong, int stars)
	{
		// Six rounds: 1 miss leaves 2 stars, 4 leave 1, and the fifth fails and stops the loop.
		PlayFallSorting(6, wrong);
		AssertResult(stars);
	}

	// ---- GameToySorting ----

	GameObject toyWalker;

	/// <summary>Two blocks of four toys on a shelf, one of each block tagged ITEM; three takes to win.</summary>
	GameObject[] StartToySorting()
	{
		GameObject itemsObj = Child(scene, "ITEMS");
		GameObject[] blocks = new GameObject[2];
		for (int b = 0; b < 2; b++)
		{
			blocks[b] = Child(itemsObj, "block-" + b);
			for (int i = 0; i < 4; i++) Faded(blocks[b], "toy-" + i).transform.localPosition = new Vector3(-300 + 200 * i, -100, 0);
			// Block b tags its toy b + 1, so the tagged toy is toy-1 at x -100 in block-0 and
			// toy-2 at x 100 in block-1.
			blocks[b].transform.GetChild(b + 1).tag = "ITEM";
		}
		toyWalker = Child(scene, "WALKER");
		toyWalker.transform.localPosition = new Vector3(0, -100, 0);
		ObjectAnimationPlayer player = toyWalker.AddComponent<ObjectAnimationPlayer>();
		player.clips = new[] { Anim("idle", 1), Anim("go", 1), Anim("take", 1) };
		player.messagesToStart = new string[0];
		foreach (string b in new[] { "button-left", "button-right", "button-take" }) Button(scene, b, b == "button-take" ? 0 : b == "button-left" ? -450 : 450, -320);
		foreach (string bar in new[] { "PROGRESS", "PROGRESS-FAIL", "PROGRESS-TIME" }) Bar<ProgressBar>(scene, bar);
		StartLevel<GameToySorting>("scene-11", scene, g =>
		{
			g.maxCount = 3; g.correctAudio = Clip("yes"); g.incorrectAudio = Clip("no"); g.failAudio = Clip("fail");
		});
		return blocks;
	}

	void TakeToy(GameObject[] blocks)
	{
		// Finds the tagged toy in whichever block is active. The walker steps towards it, half a
		// second per tap, until the x values match exactly, then takes it; after 1.2 s the toy is
		// fully faded.
		GameObject toy = System.Array.Find(ObjBase.GetChilds(System.Array.Find(blocks, b => b.activeSelf)), t => t.tag == "ITEM");
		while (toyWalker.transform.position.x != toy.transform.position.x)
		{
			Tap(Find(toyWalker.transform.position.x < toy.transform.position.x ? "button-right" : "button-left"));
			Engine.RunSeconds(0.5f);
		}
		Tap(Find("button-take"));
		Engine.RunSeconds(1.2f);
		Assert.Equal(0, ObjBase.GetAlpha(toy));
	}

	[Fact]
	public void ToySortingTakesOfTheTaggedToyWinAndAWrongTakeIsNoMistake()
	{
		GameObject[] blocks = StartToySorting();
		// A take at x 0, where no tagged toy stands, comes before the three real takes; the 3
		// stars show it counts as no mistake.
		Tap(Find("button-take"));
		Engine.RunSeconds(1.2f);
		for (int round = 0; round < 3; round++) TakeToy(blocks);
		AssertResult(3);
	}

	[Theory]
	[InlineData(1, 2)]
	[InlineData(2, 1)]
	[InlineData(3, 0)]
	public void ToySortingRoundsRunOutWithoutATakeCostStarsAndTheThirdFails(int missed, int stars)
	{
		GameObject[] blocks = StartToySorting();
		// Each 11.1 s without a take lets one round run out: 1 lost round leaves 2 stars, 2 leave
		// 1 and the third fails.
		Engine.RunSeconds(11.1f * missed);
		for (int round = 0; round < 3 && stars > 0; round++) TakeToy(blocks);
		AssertResult(stars);
	}
}
