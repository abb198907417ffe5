/*
 * Plays five picture puzzle games and one object puzzle through simulated mouse drags, taps and
 * key presses. Each test checks which menu opens, the stars and fails-in-row stored in ACCOUNT,
 * and that Engine.exceptions stays empty. Each section builds its scene by hand from named
 * GameObjects, starts the level and plays it with a small solver: Solve swaps misplaced pieces,
 * the slide loop walks tiles around the gap, PlayFind taps cards, LineInPlace rotates and steps
 * segments, and SolveTetris turns and moves pieces. The fields segs, lineButtons and puzzle are
 * filled by StartLine or StartTetris, so those must run before the helpers that read them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The picture puzzles: GamePuzzle, GamePyatnashki, GamePuzzleFind, GamePuzzleLine, GamePuzzleTetris.</summary>
public class PuzzleGamesTests : GameScene
{
	/// <summary>Presses the mouse on the object, moves it to a world point and releases it.</summary>
	static void Drag(GameObject obj, Vector3 to)
	{
		// Three frames follow each input change so that per-frame input handling sees the press,
		// the move and the release as separate states. The closing 0.4 s lets any snap or swap
		// finish before the caller checks positions.
		Input.mousePosition = Camera.main.WorldToScreenPoint(obj.transform.position);
		Input.SetMouseButton(0, true);
		Engine.Frames(3);
		Input.mousePosition = Camera.main.WorldToScreenPoint(to);
		Engine.Frames(3);
		Input.SetMouseButton(0, false);
		Engine.Frames(3);
		Engine.RunSeconds(0.4f);
	}

	static int[] SavedPuzzle()
	{
		// ReloadAccount leaves the record field null until next use, so this call makes sure the
		// record is read before the static is fetched by reflection.
		ACCOUNT.GetStars("");
		return ((RecordAccount)GetStatic(typeof(ACCOUNT), "record")).puzzle_ixs;
	}

	// ---- GamePuzzle: 2x2 tiles cut by GamePuzzle_Generator; tile item-x-y belongs at (100x-50, 100y-50)

	/// <summary>The tiles cut by the generator, or laid by hand with their txt-number labels.</summary>
	static GameObject PuzzleScene(bool generated = true, bool rows = false)
	{
		GameObject scene = new GameObject("GAME");
		GameObject puzzle = Child(scene, "PUZZLE");
		Texture2D texture = new Texture2D(200, 200);
		// Generated mode lets GamePuzzle_Generator cut the 200x200 texture into 2x2 tiles of
		// 100x100. Otherwise four tiles are laid by hand, already at their own places.
		if (generated)
		{
			GamePuzzle_Generator gen = puzzle.AddComponent<GamePuzzle_Generator>();
			gen.source = Sprite.Create(texture, new Rect(0, 0, 200, 200), Vector2.one / 2, 1);
			gen.size = new Vector2(100, 100);
			gen.x_count = gen.y_count = 2;
		}
		else for (int i = 0; i < 4; i++)
		{
			// Pyatnashki tiles are named item-i. Picture tiles are named item-x-y with x = i % 2
			// and y = i / 2, so i = 3 gives item-1-1.
			GameObject tile = Child(puzzle, rows ? "item-" + i : "item-" + i % 2 + "-" + i / 2);
			tile.transform.localPosition = rows ? Cell(tile) : Home(tile);
			tile.AddComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, 100, 100), Vector2.one / 2, 1);
			Child(tile, "txt-number");
		}
		// The collider of 1000x1000 makes a Tap anywhere on the help land on it. Tests tap
		// "HELP-PUZZLE(Clone)", the name Unity gives an instantiated copy of this registered
		// prefab.
		GameObject help = Engine.NewPrefab("HELP-PUZZLE");
		Child(help, "finger-pic");
		help.AddComponent<BoxCollider>().size = new Vector3(1000, 1000, 1);
		help.AddComponent<Animation>();
		help.AddComponent<GamePuzzle_Helper>();
		Resources.Register("HELP-PUZZLE", help);
		return scene;
	}

	static Vector3 Home(GameObject tile)
	{
		string[] xy = tile.name.Split('-');
		// For example, item-1-0 gives (1*100-50, 0*100-50) = (50, -50).
		return new Vector3(int.Parse(xy[1]) * 100 - 50, int.Parse(xy[2]) * 100 - 50, 0);
	}

	static ObjectDrag[] Tiles() { return ObjBase.GetChilds(Find("PUZZLE")).Select(g => g.GetComponent<ObjectDrag>()).ToArray(); }

	/// <summary>
	/// Only x and y are compared, through the Vector2 cast, within 10 units, so z depth never
	/// matters.
	/// </summary>
	static bool Near(GameObject obj, Vector3 pos) { return ((Vector2)(obj.transform.position - pos)).magnitude < 10; }

	/// <summary>Drags each misplaced piece onto the piece that lies on its home place.</summary>
	static void Solve(GameObject container, System.Func<GameObject, Vector3> home)
	{
		// At most ten drags are made; if pieces are still misplaced after that, the method returns
		// silently and the test's asserts catch it. Each drag drops p on whatever piece lies at
		// p's home. For example, if item-0-0 sits at (50,-50) and item-1-0 at (-50,-50), item-0-0
		// is dragged onto item-1-0 and the swap fixes both. First throws if no piece lies on p's
		// home.
		for (int n = 0; n < 10; n++)
		{
			GameObject[] pieces = ObjBase.GetChilds(container);
			GameObject p = pieces.FirstOrDefault(g => !Near(g, home(g)));
			if (p == null) return;
			Drag(p, pieces.First(g => Near(g, home(p))).transform.position);
		}
	}

	[Fact]
	public void PuzzleSolvedBySwapsWinsAndSavesTheSolvedOrder()
	{
		StartLevel<GamePuzzle>("scene-puzzle-1", PuzzleScene());
		Tap(Find("HELP-PUZZLE(Clone)"));
		Engine.Frames(2);
		Assert.Null(Find("HELP-PUZZLE(Clone)"));
		Assert.Equal(4, Tiles().Length);
		// The shuffled order must already be saved in the account before any move.
		Assert.NotEqual(new[] { 0, 1, 2, 3 }, SavedPuzzle());
		Solve(Find("PUZZLE"), Home);
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-puzzle-1"));
		// Dropping the cached record forces a fresh read from the file, so the solved order 0..3
		// proves it was written to disk.
		ReloadAccount();
		Assert.Equal(new[] { 0, 1, 2, 3 }, SavedPuzzle());
		Assert.Empty(Engine.exceptions);
	}

	static bool NumbersShown() { return Tiles().All(t => ObjBase.findWithNameDeep(t.gameObject, "txt-number").activeSelf); }

	[Fact]
	public void PuzzleWithFinishButtonKeepsTheStarsOfTheSolveTime()
	{
		GameObject scene = PuzzleScene(false);
		GameObject finish = Button(scene, "button-finish", 300, -300);
		StartLevel<GamePuzzle>("scene-puzzle-1", scene, g => g.buttonFinish = finish);
		Tap(Find("HELP-PUZZLE(Clone)"));
		// On a first attempt the tile numbers stay hidden, and the finish button is hidden until
		// the puzzle is solved.
		Assert.False(NumbersShown());
		Assert.False(finish.activeSelf);
		Solve(Find("PUZZLE"), Home);
		// Twenty idle seconds after solving still give no win and still give 3 stars, so only the
		// solve time counts.
		Engine.RunSeconds(20);
		Assert.Null(Find("MENU-WIN"));
		Tap(finish);
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-puzzle-1"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PuzzleShowsTileNumbersAfterAFailAndFailsOnTimeout()
	{
		// A 0-star result recorded first counts as one fail. That is why the numbers show from the
		// start and why the timeout brings the fails in a row to 2.
		ACCOUNT.AddResults("scene-puzzle-1", 0);
		StartLevel<GamePuzzle>("scene-puzzle-1", PuzzleScene(false));
		Tap(Find("HELP-PUZZLE(Clone)"));
		Assert.True(NumbersShown());
		Engine.RunSeconds(60);
		Assert.NotNull(OpenedMenu("MENU-FAIL"));
		Assert.Equal(2, ACCOUNT.GetFailsInRow("scene-puzzle-1"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ObjectPuzzleAssembledBySwapsSendsTheMessageThatWins()
	{
		GameObject scene = new GameObject("GAME");
		GameObject pieces = Child(scene, "PIECES");
		for (int i = 0; i < 3; i++)
		{
			GameObject seg = Child(pieces, "seg-" + i);
			seg.transform.localPosition = new Vector3(i * 100, 0, 0);
			seg.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		}
		pieces.AddComponent<ObjectPuzzle>().onCompleteMessage = "ASSEMBLED";
		// The level's messageToWin matches the ObjectPuzzle's onCompleteMessage, so completing the
		// pieces wins the level.
		StartLevel<Game>("scene-0A", scene, g => g.messageToWin = "ASSEMBLED");
		// At least one segment must start away from (100i, 0), proving the pieces were shuffled.
		Assert.Contains(ObjBase.GetChilds(pieces), g => !Near(g, new Vector3(PUBLIC.getIndex(g.name) * 100, 0, 0)));
		Solve(pieces, g => new Vector3(PUBLIC.getIndex(g.name) * 100, 0, 0));
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-0A"));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GamePyatnashki: 2x2 tiles, item-i at row-major places from the top left; item-3 makes the gap

	static Vector3 Cell(GameObject tile)
	{
		int i = PUBLIC.getIndex(tile.name);
		// Row-major from the top left: i = 1 gives (50, 50), and i = 2 gives (-50, -50).
		return new Vector3(i % 2 * 100 - 50, 50 - i / 2 * 100, 0);
	}

	/// <summary>
	/// A tile counts as movable when its dragTo step is nonzero; that step points into the gap.
	/// </summary>
	static GameObject[] Movable() { return ObjBase.GetChilds(Find("PUZZLE")).Where(g => g.GetComponent<ObjectDragAxis>().dragTo != Vector3.zero).ToArray(); }

	static void Slide(GameObject tile, float part = 1)
	{
		// A part below 1 drags only that fraction of the step, which is used to test spring-back.
		Drag(tile, tile.transform.position + tile.GetComponent<ObjectDragAxis>().dragTo * part);
	}

	[Fact]
	public void PyatnashkiSlidAroundTheGapWinsThroughTheFinishButton()
	{
		GameObject scene = PuzzleScene(false, true);
		GameObject finish = Button(scene, "button-finish", 300, -300);
		StartLevel<GamePyatnashki>("scene-puzzle-2", scene, g => g.buttonFinishName = "button-finish");
		Tap(Find("HELP-PUZZLE(Clone)"));
		GameObject[] tiles = ObjBase.GetChilds(Find("PUZZLE"));
		// Only three tiles remain because item-3 makes the gap.
		Assert.Equal(3, tiles.Length);
		GameObject last = null;
		for (int n = 0; n < 12 && !tiles.All(t => Near(t, Cell(t))); n++)
		{
			// Skipping the tile just moved avoids undoing the last slide. With two movable tiles
			// in a 2x2 grid, this walks the tiles around the gap. At most twelve slides are made.
			last = Movable().First(t => t != last);
			Slide(last);
		}
		// The finish button appears once every tile is back in its cell.
		Assert.True(finish.activeSelf);
		Tap(finish);
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-puzzle-2"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PyatnashkiMovesOnlyTheGapsNeighboursAndAShortDragSpringsBack()
	{
		StartLevel<GamePyatnashki>("scene-puzzle-2", PuzzleScene(false, true));
		Tap(Find("HELP-PUZZLE(Clone)"));
		GameObject[] movable = Movable();
		Assert.Equal(2, movable.Length);
		Vector3 at = movable[0].transform.position, step = movable[0].GetComponent<ObjectDragAxis>().dragTo;
		// A drag of 0.4 of the step must spring back to the start and leave the same two tiles
		// movable.
		Slide(movable[0], 0.4f);
		Assert.Equal(at, movable[0].transform.position);
		Assert.Equal(movable, Movable());
		Slide(movable[0]);
		Assert.True(Near(movable[0], at + step));
		// After the tile moves into the gap, its old place becomes the gap, so its step reverses.
		// The other former neighbour is now diagonal to the gap and can no longer move.
		Assert.Equal(-step, movable[0].GetComponent<ObjectDragAxis>().dragTo);
		Assert.DoesNotContain(movable[1], Movable());
		Engine.RunSeconds(120);
		Assert.NotNull(OpenedMenu("MENU-FAIL"));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GamePuzzleFind: six cards (or seven, the last round short), three to find a round

	static GameObject FindScene(int cards)
	{
		GameObject scene = new GameObject("GAME");
		GameObject puzzle = Child(scene, "PUZZLE");
		for (int i = 0; i < cards; i++) Button(puzzle, "card-" + i, i * 100 - 250, 0, 80);
		return scene;
	}

	static GamePuzzleFind_Item[] Cards() { return ObjBase.GetChilds(Find("PUZZLE")).Select(g => g.GetComponent<GamePuzzleFind_Item>()).ToArray(); }

	/// <summary>Each round: after the shown cards turn down, taps first the wrong cards, then the shown ones.</summary>
	static void PlayFind(int mistakes)
	{
		// A round is ready once some card that IsActive lies face down and its collider accepts
		// taps.
		System.Func<bool> ready = () => Cards().Any(c => c.IsActive() && !c.IsOpen() && c.GetComponent<Collider>().enabled);
		// Up to ten rounds are played, each waiting up to 10 s. The loop stops once RunUntil
		// returns false.
		for (int n = 0; n < 10 && RunUntil(ready, 10); n++)
		{
			if (mistakes-- > 0)
			{
				// A wrong tap targets a tappable card that is not IsActive. The 1.5 s wait lets
				// the game react. That round's shown cards are not tapped, so the loop waits for
				// the next ready round.
				Tap(Cards().First(c => !c.IsActive() && c.GetComponent<Collider>().enabled).gameObject);
				Engine.RunSeconds(1.5f);
			}
			else foreach (GamePuzzleFind_Item card in Cards().Where(c => c.IsActive())) Tap(card.gameObject);
		}
	}

	static void StartFind(int cards = 6)
	{
		StartLevel<GamePuzzleFind>("scene-memory-1", FindScene(cards), g => g.puzzleBack = Engine.NewPrefab("back"));
	}

	[Theory]
	[InlineData(6)]
	[InlineData(7)]
	public void PuzzleFindWinsWhenEveryShownCardIsFound(int cards)
	{
		// Seven cards test the short last round.
		StartFind(cards);
		PlayFind(0);
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-memory-1"));
		Assert.Empty(Engine.exceptions);
	}

	[Theory]
	[InlineData(1, 2)]
	[InlineData(2, 1)]
	[InlineData(3, 0)]
	public void PuzzleFindStarsFallWithMistakesAndTheThirdFails(int mistakes, int stars)
	{
		StartFind();
		PlayFind(mistakes);
		Assert.NotNull(OpenedMenu(stars > 0 ? "MENU-WIN" : "MENU-FAIL"));
		Assert.Equal(stars, ACCOUNT.GetStars("scene-memory-1"));
		Assert.Equal(stars > 0 ? 0 : 1, ACCOUNT.GetFailsInRow("scene-memory-1"));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GamePuzzleLine: four segments over four up buttons, shifted a quarter of their height a step

	SpriteRenderer[] segs = new SpriteRenderer[4];
	/// <summary>
	/// Index i pairs seg-i with button-i. Both arrays are filled by StartLine and read by
	/// LineInPlace and Fingers.
	/// </summary>
	TouchObject[] lineButtons = new TouchObject[4];

	GameObject StartLine()
	{
		GameObject scene = new GameObject("GAME");
		Texture2D texture = new Texture2D(400, 100);
		for (int i = 0; i < 4; i++)
		{
			GameObject seg = Child(scene, "seg-" + i);
			seg.transform.localPosition = new Vector3(i * 100 - 150, 0, 0);
			segs[i] = seg.AddComponent<SpriteRenderer>();
			// Every segment shows its own 100-wide slice of one 400x100 texture, starting at x =
			// 100i, and stands at x = 100i - 150 (-150, -50, 50, 150).
			segs[i].sprite = Sprite.Create(texture, new Rect(i * 100, 0, 100, 100), Vector2.one / 2, 1);
			lineButtons[i] = Button(scene, "button-" + i, i * 100 - 150, -200).GetComponent<TouchObject>();
			Child(lineButtons[i].gameObject, "finger");
		}
		TouchObject left = Button(scene, "button-left", -300, -300).GetComponent<TouchObject>();
		TouchObject ok = Button(scene, "button-ok", 0, -300).GetComponent<TouchObject>();
		StartLevel<GamePuzzleLine>("scene-1A", scene, g =>
		{
			g.segs = segs;
			g.buttons = lineButtons;
			g.buttonsDir = new[] { 1, 1, 1, 1 };
			g.buttonLeft = left;
			g.buttonOk = ok;
		});
		return scene;
	}

	/// <summary>Turns the row back to its order, then steps segment i up to its place.</summary>
	void LineInPlace(int i)
	{
		// The row has four places, so at most four left presses are used to bring seg-0 back to x
		// = -150.
		for (int n = 0; n < 4 && segs[0].transform.localPosition.x != -150; n++) TapAndWait(Find("button-left"));
		// With the row back in order, segment i must stand at its own x, for example 50 for i = 2.
		Assert.Equal(i * 100 - 150, segs[i].transform.localPosition.x);
		// Each up press moves a quarter of the height, so four presses cover one full height.
		for (int n = 0; n < 4 && segs[i].transform.localPosition.y != 0; n++) TapAndWait(lineButtons[i].gameObject);
	}

	bool[] Fingers() { return lineButtons.Select(b => ObjBase.findWithNameDeep(b.gameObject, "finger").activeSelf).ToArray(); }

	static void TapAndWait(GameObject button)
	{
		Tap(button);
		// The 0.4 s lets each step finish before the next position check.
		Engine.RunSeconds(0.4f);
	}

	[Fact]
	public void PuzzleLineBackInPlaceWinsThroughOkWithoutCountingTheWaitForOk()
	{
		GameObject scene = StartLine();
		for (int i = 0; i < 4; i++) LineInPlace(i);
		// The step buttons hide once every segment is in place.
		Assert.False(lineButtons[0].gameObject.activeSelf);
		// A 100 s wait before pressing ok must still yield 3 stars, so the wait for ok is not
		// counted.
		Engine.RunSeconds(100);
		TapAndWait(ObjBase.findWithNameDeep(scene, "button-ok"));
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-1A"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PuzzleLineFingerShowsTheFirstSegmentOutOfPlaceAndTimeoutFails()
	{
		StartLine();
		Assert.NotEqual(new Vector3(-150, 0, 0), segs[0].transform.localPosition);
		// Only the finger of the first segment out of place is shown, and it moves on once that
		// segment is fixed.
		Assert.Equal(new[] { true, false, false, false }, Fingers());
		LineInPlace(0);
		Assert.Equal(new[] { false, true, false, false }, Fingers());
		Engine.RunSeconds(120);
		Assert.NotNull(OpenedMenu("MENU-FAIL"));
		Assert.Empty(Engine.exceptions);
	}

	// ---- GamePuzzleTetris: two dominoes, piece-i with its cells at (0, 100i) and (100, 100i)

	GameObject puzzle;

	void StartTetris(bool ok)
	{
		GameObject scene = new GameObject("GAME");
		puzzle = Child(scene, "PUZZLE");
		for (int i = 0; i < 2; i++)
		{
			GameObject piece = Child(puzzle, "piece-" + i);
			piece.transform.localPosition = new Vector3(0, 100 * i, 0);
			Child(piece, "cell-0");
			Child(piece, "cell-1").transform.localPosition = new Vector3(100, 0, 0);
		}
		// With ok false, the sixth button is named button-none, so no ok button exists.
		string[] buttons = { "left", "right", "up", "down", "rotate", ok ? "ok" : "none" };
		for (int i = 0; i < buttons.Length; i++) Button(scene, "button-" + buttons[i], i * 100 - 300, -300);
		// 4410 samples at 44100 Hz make a 0.1 s mono clip, shared by the move, rotate and place
		// sounds.
		AudioClip clip = AudioClip.Create("click", 4410, 1, 44100, false);
		StartLevel<GamePuzzleTetris>("scene-tetris-1", scene, g =>
		{
			g.itemBg = Engine.NewPrefab("bg");
			g.moveAudio = g.rotateAudio = g.placeAudio = clip;
		});
	}

	GamePuzzleTetris_Item Piece()
	{
		// Returns null once every piece is placed or hidden.
		return ObjBase.GetChilds(puzzle).Select(g => g.GetComponent<GamePuzzleTetris_Item>()).FirstOrDefault(p => p.gameObject.activeSelf && !p.OnPlace());
	}

	/// <summary>Turns each piece upright and moves it home, one press at a time.</summary>
	void SolveTetris(System.Action<string> press)
	{
		GamePuzzleTetris_Item p = null;
		// Each pass waits up to 5 s for the next unplaced piece. The lambda assigns p.
		while (RunUntil(() => (p = Piece()) != null, 5))
		{
			// Home is (0, 100 * index); piece-1 goes to (0, 100).
			Vector3 home = new Vector3(0, 100 * PUBLIC.getIndex(p.name), 0);
			// At most four presses, until the rotation is within 1 degree of the identity.
			for (int n = 0; n < 4 && Quaternion.Angle(p.transform.rotation, new Quaternion(0, 0, 0, 1)) > 1; n++) press("rotate");
			for (int n = 0; n < 4 && !p.OnPlace(); n++)
			{
				Vector3 d = home - p.transform.position;
				// x is corrected first, then y. For example, d = (-100, 0) gives left.
				press(d.x < 0 ? "left" : d.x > 0 ? "right" : d.y > 0 ? "up" : "down");
			}
		}
	}

	[Fact]
	public void PuzzleTetrisPiecesMovedHomeWinThroughOk()
	{
		StartTetris(true);
		SolveTetris(b => { Tap(Find("button-" + b)); Engine.RunSeconds(0.2f); });
		// The puzzle container hides once all pieces are placed, and ok then wins.
		Assert.False(puzzle.activeSelf);
		Tap(Find("button-ok"));
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(3, ACCOUNT.GetStars("scene-tetris-1"));
		Assert.Empty(Engine.exceptions);
	}

	static void Key(string button)
	{
		// Any other name, including rotate, maps to Return.
		KeyCode key = button == "left" ? KeyCode.LeftArrow : button == "right" ? KeyCode.RightArrow : button == "up" ? KeyCode.UpArrow : button == "down" ? KeyCode.DownArrow : KeyCode.Return;
		Input.SetKey(key, true);
		// The key is held for exactly one frame, then released.
		Engine.Frame();
		Input.SetKey(key, false);
		Engine.RunSeconds(0.2f);
	}

	[Fact]
	public void PuzzleTetrisByKeysStopsAtTheGridEdgeAndWinsWithStarsByTime()
	{
		StartTetris(false);
		// Fifty idle seconds before play cost one star, hence 2 stars below.
		Engine.RunSeconds(50);
		GamePuzzleTetris_Item p = Piece();
		Key("right");
		Assert.Equal(100, p.transform.position.x);
		// Three left presses from x = 100 reach only 0, so the piece stops at the grid edge.
		for (int n = 0; n < 3; n++) Key("left");
		Assert.Equal(0, p.transform.position.x);
		SolveTetris(Key);
		Assert.NotNull(OpenedMenu("MENU-WIN"));
		Assert.Equal(2, ACCOUNT.GetStars("scene-tetris-1"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PuzzleTetrisFailsOnTimeout()
	{
		StartTetris(false);
		// 240 s without play ends the level with its first fail in a row.
		Engine.RunSeconds(240);
		Assert.NotNull(OpenedMenu("MENU-FAIL"));
		Assert.Equal(1, ACCOUNT.GetFailsInRow("scene-tetris-1"));
		Assert.Empty(Engine.exceptions);
	}
}
