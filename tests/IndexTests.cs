/*
 * Builds an index scene by hand and drives GameIndex with taps, drags and the back key. It checks
 * which level items open, how pages turn, and which scene each button loads. StartIndex must run
 * first, because it fills the items field that Item and Page read. ACCOUNT results and the current
 * level are set before StartIndex, so they are in place when the scene activates. Every test ends
 * by requiring Engine.exceptions to be empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class IndexTests : GameScene
{
	/// <summary>
	/// The ITEMS container of the last StartIndex; Item(i) is its i-th child.
	/// </summary>
	GameObject items;

	/// <summary>
	/// An index scene: NAVIGATE slides ITEMS, whose placeholders sit 8 to a page (two rows of four,
	/// pages 1363 apart), the arrows, the other-apps and buy buttons; the item prefab with its
	/// picture, texts, stars and collider.
	/// </summary>
	void StartIndex(GameType type, int count)
	{
		GameObject scene = new GameObject("INDEX");
		scene.SetActive(false);
		items = Child(Child(scene, "NAVIGATE"), "ITEMS");
		for (int i = 0; i < count; i++)
			Child(items, "item-" + i).transform.localPosition = new Vector3(1363 * (i / 8) - 300 + 200 * (i % 4), i % 8 < 4 ? 100 : -100, 0);
		Button(scene, "arrow-left", -480, 0);
		Button(scene, "arrow-right", 480, 0);
		Button(scene, "button-other", -480, 300);
		GameObject buy = Child(scene, "button-buy");
		buy.transform.localPosition = new Vector3(480, 300, 0);
		buy.AddComponent<BoxCollider>().size = new Vector3(40, 40, 1);

		GameObject proto = Engine.NewPrefab("ITEM");
		Child(proto, "pic").AddComponent<SpriteRenderer>();
		Text(proto, "txt-number");
		Text(proto, "txt-locked");
		List<SpriteRenderer> stars = new List<SpriteRenderer>();
		for (int i = 1; i <= 3; i++) stars.Add(Child(proto, "star-" + i).AddComponent<SpriteRenderer>());
		proto.AddComponent<BoxCollider>().size = new Vector3(80, 80, 1);
		GameIndex index = scene.AddComponent<GameIndex>();
		// The interface is switched off for these index tests.
		index.interfaceOn = false;
		index.itemsContainer = items;
		index.itemProto = proto.AddComponent<GameIndexItem>();
		index.itemProto.starsSprites = stars;
		index.gameType = type;
		scene.SetActive(true);
		// The scene is activated only after every field is set; the 1.5 s lets the index finish
		// building before anything is tapped.
		Engine.RunSeconds(1.5f);
	}

	GameObject Item(int i) { return items.transform.GetChild(i).gameObject; }

	/// <summary>
	/// NAVIGATE moves left by 1363 per page, so x = -1363 reads as page 1.
	/// </summary>
	float Page() { return items.transform.parent.localPosition.x / -1363; }

	static void Drag(GameObject from, float dx)
	{
		// The button is held while the pointer moves dx screen pixels in ten equal steps, one per
		// frame. It is then released, and two frames plus a second let the page settle.
		Vector3 p = Camera.main.WorldToScreenPoint(from.transform.position);
		Input.mousePosition = p;
		Input.SetMouseButton(0, true);
		for (int i = 1; i <= 10; i++)
		{
			Engine.Frame();
			Input.mousePosition = p + Vector3.right * dx * i / 10;
		}
		Input.SetMouseButton(0, false);
		Engine.Frames(2);
		Engine.RunSeconds(1);
	}

	[Fact]
	public void NewPlayersIndexOpensTheFirstLevelOnATap()
	{
		StartIndex(GameType.MAIN, 24);
		Assert.Equal(24, items.transform.childCount);
		Tap(Item(0));
		Assert.True(RunUntil(() => Application.loadedLevelName == "scene-0A", 5));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ALevelOpensOnceThePreviousHasAStarAndASlotPastTheSetShowsLocked()
	{
		// Puzzle level 1 has two stars and level 2 has only a fail, so the level after level 1
		// opens and the one after level 2 stays closed.
		ACCOUNT.AddResults("scene-puzzle-1", 2);
		ACCOUNT.AddResults("scene-puzzle-2", 0);
		StartIndex(GameType.PUZZLE, 8);
		Assert.Equal("3", In(Item(2), "txt-number").GetComponent<ObjectText>().TextRus);
		// Level 1's two stars show as the first two of three star objects.
		Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(i => In(Item(0), "star-" + i).activeSelf));
		Assert.True(Item(1).GetComponent<Collider>().enabled);
		Assert.False(Item(2).GetComponent<Collider>().enabled);
		Assert.NotNull(Item(1).GetComponent<ObjectScale>());
		// Item 5 shows its locked text instead of its picture.
		Assert.Equal(new[] { false, true }, new[] { In(Item(5), "pic").activeSelf, In(Item(5), "txt-locked").activeSelf });

		Tap(Item(2));
		Engine.RunSeconds(2);
		// An empty loaded level name means the tap on the locked item loaded nothing.
		Assert.Equal("", Application.loadedLevelName);
		Tap(Item(1));
		Assert.True(RunUntil(() => Application.loadedLevelName == "scene-puzzle-2", 5));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PagesTurnByDragAndArrowsAndTheReturningLevelsPageComesFirst()
	{
		// With main level 8 current, the index opens on its page, page 1 (8 per page).
		Game.SetCurrLevel(LEVELS.GetLevel(GameType.MAIN, 8));
		StartIndex(GameType.MAIN, 24);
		Assert.Equal(1, Page());
		// Dragging right turns back a page. On page 0 the left arrow's collider is off, and a
		// further drag right stays put.
		Drag(Item(8), 400);
		Assert.Equal(0, Page());
		Assert.False(Find("arrow-left").GetComponent<Collider>().enabled);
		Drag(Item(0), 400);
		Assert.Equal(0, Page());
		Tap(Find("arrow-right"));
		Engine.RunSeconds(1);
		Assert.Equal(1, Page());
		// Dragging left from page 1 goes on to page 2.
		Drag(Item(8), -400);
		Assert.Equal(2, Page());
		Tap(Find("arrow-left"));
		Engine.RunSeconds(1);
		Assert.Equal(1, Page());
		Assert.Equal("", Application.loadedLevelName);
		Assert.Empty(Engine.exceptions);
	}

	[Theory]
	[InlineData(GameType.MAIN, "button-buy", "purchase-android")]
	[InlineData(GameType.MAIN, "button-other", "other-apps")]
	[InlineData(GameType.PUZZLE, "back", "index")]
	public void ButtonsAndBackLeaveTheIndex(GameType type, string button, string scene)
	{
		StartIndex(type, 5);
		// Back is the escape key, not a tap.
		if (button == "back") Back();
		else Tap(Find(button));
		Assert.True(RunUntil(() => Application.loadedLevelName == scene, 5));
		Assert.Empty(Engine.exceptions);
	}

	[Theory]
	[InlineData(7, "purchase-unlock")]
	[InlineData(8, "index-tetris")]
	public void TheTetrisButtonWiredInTheSceneOpensTetrisOnceEightMainLevelsHaveStars(int starred, string scene)
	{
		// Stars go on the first `starred` main levels: 7 leads to the unlock purchase scene, 8 to
		// the tetris index.
		for (int i = 0; i < starred; i++) ACCOUNT.AddResults(LEVELS.GetLevel(GameType.MAIN, i).id, 1);
		StartIndex(GameType.MAIN, 24);
		TouchObject tetris = Button(null, "button-tetris", 0, -300).GetComponent<TouchObject>();
		// The button is wired here as a scene would wire it, calling GameIndex.OnTetris when
		// tapped.
		tetris.onTapEvent = new UnityEvent();
		tetris.onTapEvent.AddListener(Find("INDEX").GetComponent<GameIndex>().OnTetris);
		Tap(tetris.gameObject);
		Assert.True(RunUntil(() => Application.loadedLevelName == scene, 5));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BackInTheTetrisIndexAsksBeforeLeaving()
	{
		StartIndex(GameType.TETRIS, 5);
		Back();
		// In the tetris index, back opens the exit menu and loads nothing.
		Assert.NotNull(OpenedMenu("MENU-EXIT"));
		Assert.Equal("", Application.loadedLevelName);
		Assert.Empty(Engine.exceptions);
	}

	static void Back()
	{
		// One frame with escape held is enough for the back key to register.
		Input.SetKey(KeyCode.Escape, true);
		Engine.Frame();
		Input.SetKey(KeyCode.Escape, false);
	}

	static GameObject In(GameObject parent, string name) { return ObjBase.findWithNameDeep(parent, name); }
}
