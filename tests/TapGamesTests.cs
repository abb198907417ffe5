/*
 * Plays each tap-driven mini-game from its level start to the win or fail menu, then checks the
 * stars and fail streak. MiniGameScene gives every test a fresh GAME object and helpers that build
 * the parts a level script expects: tappable colliders, sprites, clips, fading dots and mouse
 * drags. Its AssertResult reads the outcome from the opened menu and the account. TapGamesTests
 * builds each game's children under that scene and hands them to the game in StartLevel's setup
 * action, then taps, drags and runs time. The theories pair a count of mistakes with the stars
 * expected.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>What the mini-game tests share: a GAME object for the level's scene, its parts and the result.</summary>
public abstract class MiniGameScene : GameScene
{
	/// <summary>
	/// xUnit builds the test class anew for each test, so every test gets its own GAME object, and
	/// every helper parents its parts under it.
	/// </summary>
	protected readonly GameObject scene;

	protected MiniGameScene() { scene = new GameObject("GAME"); }

	/// <summary>An object that a tap can hit: a box collider around its position.</summary>
	protected static GameObject Item(GameObject parent, string name, float x, float y, string tag = "Untagged")
	{
		GameObject go = Child(parent, name);
		go.transform.localPosition = new Vector3(x, y, 0);
		// A 40 by 40 box, so items placed 100 apart, as these tests place them, never share a tap.
		go.AddComponent<BoxCollider>().size = new Vector3(40, 40, 1);
		go.tag = tag;
		return go;
	}

	/// <summary>Adds a component with its fields set before Awake, as a scene holds it.</summary>
	protected static T Configured<T>(GameObject go, System.Action<T> set) where T : Component
	{
		// The object ends active even if it was inactive before the call.
		go.SetActive(false);
		T c = go.AddComponent<T>();
		set(c);
		go.SetActive(true);
		return c;
	}

	protected static void AssertResult(int stars)
	{
		// Any star count above 0 expects the win menu and a fail streak of 0. Zero stars expects
		// the fail menu and a streak of 1, so the level must start with no earlier fails.
		Assert.NotNull(OpenedMenu(stars > 0 ? "MENU-WIN" : "MENU-FAIL"));
		string id = Game.GetCurrLevel().id;
		Assert.Equal(stars, ACCOUNT.GetStars(id));
		Assert.Equal(stars > 0 ? 0 : 1, ACCOUNT.GetFailsInRow(id));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// 441 samples at 44100 per second is a 0.01 second clip.
	/// </summary>
	protected static AudioClip Clip(string name) { return AudioClip.Create(name, 441, 1, 44100, false); }

	/// <summary>
	/// Each call returns a new 8 by 8 sprite without a texture, so sprites are told apart by
	/// object, as eat.Contains does.
	/// </summary>
	protected static Sprite NewSprite() { return Sprite.Create(null, new Rect(0, 0, 8, 8), Vector2.zero, 1); }

	protected static AnimationClip Anim(string name, float length)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}

	protected static GameObject Faded(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		// The renderer and its own material give the object the alpha that the tests read through
		// ObjBase.GetAlpha.
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		return go;
	}

	/// <summary>Holds the mouse down on the object, moves it over frames to the world point and releases it there.</summary>
	protected static void Drag(GameObject obj, Vector3 to)
	{
		Vector3 from = Camera.main.WorldToScreenPoint(obj.transform.position), end = Camera.main.WorldToScreenPoint(to);
		// One frame first, then three frames held at the start before moving. The ten steps go a
		// tenth of the way each: from screen x 0 to 200, the pointer passes 20, 40 and so on up to
		// 200. Two frames pass at the end point before release.
		Engine.Frame();
		Input.mousePosition = from;
		Input.SetMouseButton(0, true);
		Engine.Frames(3);
		for (int i = 1; i <= 10; i++)
		{
			Input.mousePosition = from + (end - from) * (i / 10f);
			Engine.Frame();
		}
		Engine.Frames(2);
		Input.SetMouseButton(0, false);
		Engine.Frames(3);
	}
}

/// <summary>The tap and choose mini-games, each played from its level's start through taps and messages.</summary>
public class TapGamesTests : MiniGameScene
{
	// ---- GameActions ----

	List<GameActionsButton> StartActions()
	{
		// Three buttons at x -200, 0 and 200, each with an Animator and the trigger act. The list
		// order is the order the tests treat as correct.
		List<GameActionsButton> buttons = new List<GameActionsButton>();
		for (int i = 0; i < 3; i++)
		{
			GameActionsButton b = Item(scene, "action-" + i, -200 + 200 * i, 0).AddComponent<GameActionsButton>();
			b.animator = b.gameObject.AddComponent<Animator>();
			b.actionTrigger = "act";
			buttons.Add(b);
		}
		ProgressBar bar = Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		StartLevel<GameActions>("scene-2", scene, g => { g.buttons = buttons; g.progressFail = bar; });
		return buttons;
	}

	[Fact]
	public void ActionsTappedInListOrderWin()
	{
		List<GameActionsButton> buttons = StartActions();
		foreach (GameActionsButton b in buttons)
		{
			Tap(b.gameObject);
			Engine.RunSeconds(0.6f);
			Tap(b.gameObject); // again while it shrinks: not a mistake
		}
		AssertResult(3);
		// Each animator received act only once, so the second tap on a shrinking button did not
		// fire it again.
		Assert.All(buttons, b => Assert.Equal(new[] { "act" }, b.animator.triggers));
	}

	[Theory]
	[InlineData(1, 2)]
	[InlineData(2, 1)]
	[InlineData(3, 0)]
	public void ActionsWrongTapsCostStarsAndTheThirdFails(int wrong, int stars)
	{
		List<GameActionsButton> buttons = StartActions();
		// Tapping buttons[2] first is out of order, so each such tap is a mistake. If stars
		// remain, the buttons are then tapped in order to finish.
		for (int i = 0; i < wrong; i++) Tap(buttons[2].gameObject);
		if (stars > 0) foreach (GameActionsButton b in buttons) Tap(b.gameObject);
		AssertResult(stars);
	}

	// ---- GameEatNoeat ----

	List<Sprite> eat = new List<Sprite> { NewSprite(), NewSprite() };
	/// <summary>
	/// Kept so the tests can read the eat triggers after the level has run.
	/// </summary>
	Animator person;

	GameObject[] StartEatNoeat(int rounds)
	{
		// Five items at x -200 to 200 under an ITEMS animator. The game chooses which are active
		// and which sprite each shows, so the tests find items through Shown.
		Animator container = Child(scene, "ITEMS").AddComponent<Animator>();
		GameObject[] items = new GameObject[5];
		for (int i = 0; i < 5; i++) (items[i] = Item(container.gameObject, "item-" + i, -200 + 100 * i, 0)).AddComponent<SpriteRenderer>();
		person = Child(scene, "person").AddComponent<Animator>();
		// The mouth child is tagged ITEM and has its own SpriteRenderer; after feeding, the test
		// expects it to show one of the edible sprites.
		Child(person.gameObject, "mouth").tag = "ITEM";
		person.transform.GetChild(0).gameObject.AddComponent<SpriteRenderer>();
		ProgressBar progress = Bar<ProgressBar>(scene, "PROGRESS"), fails = Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		StartLevel<GameEatNoeat>("scene-9", scene, g =>
		{
			g.progress = progress; g.progressFail = fails; g.itemsContainer = container; g.rounds = rounds;
			g.spritesEat = eat; g.spritesNoEat = new List<Sprite> { NewSprite(), NewSprite(), NewSprite(), NewSprite() };
			g.eatAudio = new List<AudioClip> { Clip("yum") }; g.noEatAudio = new List<AudioClip> { Clip("bad") };
			g.persons = new List<Animator> { person };
		});
		return items;
	}

	GameObject Shown(GameObject[] items, bool edible)
	{
		// The first active item whose sprite is (or is not, for edible false) one of the two
		// edible sprites; null if none matches.
		return System.Array.Find(items, i => i.activeSelf && eat.Contains(i.GetComponent<SpriteRenderer>().sprite) == edible);
	}

	[Fact]
	public void EatNoeatEdibleTapsFeedThePersonAndWinAfterTheRounds()
	{
		GameObject[] items = StartEatNoeat(2);
		for (int round = 0; round < 2; round++)
		{
			Tap(Shown(items, true));
			// Waits 3 seconds after each feed before looking for the next edible item.
			Engine.RunSeconds(3);
		}
		// Taps on inedible items after the win change nothing: the result stays at 3 stars.
		for (int i = 0; i < 3; i++) Tap(Shown(items, false)); // after the win: no mistakes, no fail
		AssertResult(3);
		Assert.Equal(new[] { "eat", "eat" }, person.triggers.ToArray());
		Assert.Contains(person.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite, eat);
	}

	[Theory]
	[InlineData(1, 2)]
	[InlineData(2, 1)]
	[InlineData(3, 0)]
	public void EatNoeatInedibleTapsCostStarsAndTheThirdFails(int wrong, int stars)
	{
		GameObject[] items = StartEatNoeat(1);
		for (int i = 0; i < wrong; i++)
		{
			Tap(Shown(items, false));
			Engine.RunSeconds(1.5f);
		}
		if (stars > 0) Tap(Shown(items, true));
		AssertResult(stars);
	}

	// ---- GameMathSumm ----

	static readonly System.Reflection.FieldInfo pictureName = typeof(SpriteTextureMap2D).GetField("pictureName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

	/// <summary>The pictures that the groups in these places show, sorted: what the player counts.</summary>
	static string Pics(params GameObject[] places)
	{
		// Reads the pictures under each place's first child. Places showing apple and pear,apple
		// give apple,apple,pear, and sorting makes the comparison ignore order.
		List<string> pics = new List<string>();
		foreach (GameObject place in places)
			foreach (GameObject pic in ObjBase.GetChilds(place.transform.GetChild(0).gameObject))
				pics.Add((string)pictureName.GetValue(pic.GetComponent<SpriteTextureMap2D>()));
		pics.Sort();
		return string.Join(",", pics);
	}

	GameObject places;

	void StartMathSumm(string startRoundMessage = null)
	{
		// Three places: Answer reads the first two as the groups to add and the third as the
		// proposed sum.
		places = Child(scene, "PLACES");
		for (int i = 0; i < 3; i++) Child(places, "place-" + i);
		Button(scene, "button-yes", -100, -300);
		Button(scene, "button-no", 100, -300);
		Bar<ProgressBar>(scene, "PROGRESS");
		GameObject[] protos = new GameObject[5];
		// Prefab set-n holds n+1 pic children, so the five prototypes give groups of 1 to 5
		// pictures.
		for (int n = 0; n < 5; n++)
		{
			protos[n] = Engine.NewPrefab("set-" + n);
			for (int i = 0; i <= n; i++) Child(protos[n], "pic-" + i).AddComponent<SpriteTextureMap2D>();
		}
		StartLevel<GameMathSumm>("scene-4", scene, g =>
		{
			g.setProtos = protos; g.itemPicNames = new[] { "apple", "pear", "plum" }; g.messageToStartRound = startRoundMessage;
			g.onCorrectAudio = Clip("right"); g.onWrongAudio = Clip("wrong");
		});
	}

	/// <summary>Answers as a player who counts the groups, rightly or wrongly.</summary>
	void Answer(bool right)
	{
		Transform p = places.transform;
		// sum is true when the third group's sorted pictures equal the first two together. A right
		// answer taps yes on a true sum and no on a false one; a wrong answer swaps the two.
		bool sum = Pics(p.GetChild(2).gameObject) == Pics(p.GetChild(0).gameObject, p.GetChild(1).gameObject);
		Tap(Find(sum == right ? "button-yes" : "button-no"));
		Engine.RunSeconds(0.1f);
	}

	/// <summary>Answers the rounds, the first ones wrong.</summary>
	void PlayMathSumm(int wrong)
	{
		StartMathSumm();
		// Gives 15 answers, the first wrong ones wrong; with wrong 4, rounds 0 to 3 are wrong and
		// 4 to 14 right.
		for (int round = 0; round < 15; round++) Answer(round >= wrong);
	}

	[Fact]
	public void MathSummRightAnswersWinAfterTheRounds()
	{
		PlayMathSumm(0);
		AssertResult(3);
	}

	/// <summary>
	/// One wrong answer keeps 2 stars, four keep 1, and the fifth wrong answer fails the level.
	/// </summary>
	[Theory]
	[InlineData(1, 2)]
	[InlineData(4, 1)]
	[InlineData(5, 0)]
	public void MathSummWrongAnswersUseUpRoundsCostStarsAndTheFifthFails(int wrong, int stars)
	{
		PlayMathSumm(wrong);
		AssertResult(stars);
	}

	[Fact]
	public void MathSummRoundsOpenOnTheStartRoundMessage()
	{
		StartMathSumm("ROUND-GO");
		ProgressBar progress = Find("PROGRESS").GetComponent<ProgressBar>();
		Answer(true);
		// Before ROUND-GO is sent, an answer does not count toward progress.
		Assert.Equal(0, progress.GetCount());
		ObjBase.SendMessageUp("ROUND-GO");
		Answer(true);
		Answer(true);
		// After ROUND-GO, only one of the next two answers counted, so each round waits for the
		// message.
		Assert.Equal(1, progress.GetCount());
		ObjBase.SendMessageUp("ROUND-GO");
		Answer(true);
		Assert.Equal(2, progress.GetCount());
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameHiddenObject ----

	/// <summary>Two items to find and three obstacles among the ITEMS, on a level timed 10/30/60 s.</summary>
	GameObject[] StartHiddenObject()
	{
		GameObject items = Child(scene, "ITEMS");
		GameObject[] found = new GameObject[5];
		for (int i = 0; i < 5; i++) found[i] = Item(items, "item-" + i, -200 + 100 * i, 0, i < 2 ? "Untagged" : "OBSTACLE");
		Bar<ProgressBar>(scene, "PROGRESS");
		Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		// Items 0 and 1 are the untagged finds, and items 2 to 4 carry the OBSTACLE tag.
		StartLevel<GameHiddenObject>("scene-0A", scene, g => g.onFoundAudios = new[] { Clip("found") });
		return found;
	}

	[Fact]
	public void HiddenObjectEachItemFoundOnceWinsOnTime()
	{
		GameObject[] items = StartHiddenObject();
		// One obstacle tap and a second tap on an already found item do not lower the result:
		// finishing quickly still gives 3 stars.
		Tap(items[2]);
		Tap(items[0]);
		Tap(items[0]);
		Engine.RunSeconds(2);
		Assert.Null(Find("MENU-WIN"));
		Tap(items[1]);
		AssertResult(3);
	}

	[Fact]
	public void HiddenObjectThirdObstacleFails()
	{
		GameObject[] items = StartHiddenObject();
		for (int i = 2; i < 5; i++) Tap(items[i]);
		AssertResult(0);
	}

	[Fact]
	public void HiddenObjectAfterTwoFailsInARowAnItemLeftPulsesPastTheGoldTime()
	{
		// Two failed results before the start make the fail streak 2.
		ACCOUNT.AddResults("scene-0A", 0);
		ACCOUNT.AddResults("scene-0A", 0);
		GameObject[] items = StartHiddenObject();
		Tap(items[0]);
		// At 9 seconds the remaining item 1 has no ObjectScale. At 11 seconds, past the 10 second
		// mark, it has one, while the found item 0 does not.
		Engine.RunSeconds(9);
		Assert.Null(items[1].GetComponent<ObjectScale>());
		Engine.RunSeconds(2);
		Assert.NotNull(items[1].GetComponent<ObjectScale>());
		Assert.Null(items[0].GetComponent<ObjectScale>());
		Assert.Empty(Engine.exceptions);
	}

	// ---- GameHiddenObjects ----

	GameObject[] dots = new GameObject[2];

	/// <summary>
	/// Two items at x -200 and 100 with a dot for each under PROGRESS. With walker set, each item
	/// gets a 0.5 second take clip and a WALKER object is added.
	/// </summary>
	GameObject[] StartHiddenObjects(bool walker)
	{
		GameObject items = Child(scene, "ITEMS"), progress = Child(scene, "PROGRESS");
		GameObject[] found = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			found[i] = Item(items, "item-" + i, -200 + 300 * i, -100);
			if (walker) found[i].AddComponent<GameHiddenObjects_Item>().takeAnimationClip = Anim("take", 0.5f);
			dots[i] = Faded(progress, "dot-" + i);
		}
		if (walker) Child(scene, "WALKER");
		StartLevel<GameHiddenObjects>("scene-0A", scene, g => { g.walkerIdleClip = Anim("idle", 1); g.walkerGoClip = Anim("go", 1); });
		return found;
	}

	[Fact]
	public void HiddenObjectsWalkerTakesEachTappedItemAndItsDotFades()
	{
		GameObject[] items = StartHiddenObjects(true);
		Tap(items[1]);
		Engine.RunSeconds(3);
		// After 3 seconds, the tapped item's dot is at alpha 0 and the other still at 1, and the
		// walker stands within 1 of the item's x.
		Assert.Equal(0, ObjBase.GetAlpha(dots[1]));
		Assert.Equal(1, ObjBase.GetAlpha(dots[0]));
		Assert.Equal(items[1].transform.position.x, Find("WALKER").transform.position.x, 1);
		Tap(items[0]);
		AssertResult(3);
	}

	[Fact]
	public void HiddenObjectsWithoutWalkerItemsFlyOffAndWin()
	{
		GameObject[] items = StartHiddenObjects(false);
		Tap(items[0]);
		// One item found out of two is not yet a win.
		Engine.RunSeconds(1);
		Assert.Null(Find("MENU-WIN"));
		Tap(items[1]);
		AssertResult(3);
		Assert.Equal(0, ObjBase.GetAlpha(dots[0]));
	}

	// ---- GameQuest ----

	[Fact]
	public void QuestItemsDoneInTheirOrderWin()
	{
		GameObject routeObj = Child(scene, "ROUTE");
		float[,] nodes = { { 0, -200 }, { -250, 0 }, { 250, 100 } };
		for (int i = 0; i < 3; i++) Child(routeObj, "node-" + i).transform.localPosition = new Vector3(nodes[i, 0], nodes[i, 1], 0);
		Route route = Configured<Route>(routeObj, r => r.linesNames = new[] { "0-1", "0-2" });
		GameObject personObj = Child(scene, "person");
		personObj.AddComponent<Animator>();
		GameQuest_Person person = personObj.AddComponent<GameQuest_Person>();
		person.speed = 500;
		GameQuest_Item[] items = new GameQuest_Item[2];
		for (int i = 0; i < 2; i++)
		{
			items[i] = Item(scene, "item-" + i, nodes[i + 1, 0], nodes[i + 1, 1] - 60).AddComponent<GameQuest_Item>();
			items[i].point = Item(scene, "point-" + i, nodes[i + 1, 0], nodes[i + 1, 1]);
			items[i].person = person;
			items[i].person_trigger = "take-" + i;
			items[i].action = Child(scene, "action-" + i).AddComponent<Animator>();
		}
		items[0].person_item = Child(person.gameObject, "stick");
		items[0].person_item.SetActive(false);
		// Item 1 requires item 0 to be done first, and tapping it earlier shows its notready
		// message.
		items[1].itemsRequired = new List<GameQuest_Item> { items[0] };
		items[1].message_notready_key = "scene3-stone-notready";
		PanelMessage panel = Child(scene, "PANEL").AddComponent<PanelMessage>();
		Text(panel.gameObject, "txt");
		ProgressBar progress = Bar<ProgressBar>(scene, "PROGRESS");
		StartLevel<GameQuest>("scene-3", scene, g => { g.route = route; g.items = new List<GameQuest_Item>(items); g.panelMessage = panel; g.progress = progress; });

		// The early tap on item 1 should make the person play notready and show that key's text in
		// the panel.
		Tap(items[1].gameObject);
		Assert.True(RunUntil(() => person.animator.triggers.Contains("notready"), 5));
		Assert.Equal("Чтобы поддеть камень нужна крепкая палка!", ObjBase.findWithNameDeep(panel.gameObject, "txt").GetComponent<ObjectText>().Text);
		Assert.False(items[1].IsDone);
		Tap(items[0].gameObject);
		Assert.True(RunUntil(() => items[0].person_item.activeSelf, 5));
		Assert.Equal(new[] { "action" }, items[0].action.triggers.ToArray());
		Tap(items[1].gameObject);
		AssertResult(3);
		// Expected order: a walk to item 1 and notready, a walk to item 0 and take-0, then a walk
		// back to item 1 and take-1. Each walk is preceded by idle and ends in idle.
		Assert.Equal(new[] { "idle", "walk", "idle", "notready", "walk", "idle", "take-0", "walk", "idle", "take-1" }, person.animator.triggers.ToArray());
	}

	// ---- GameSpotSearch ----

	[Fact]
	public void SpotSearchSpotsDraggedTogetherOverTheRequestedBookCatchIt()
	{
		// Two draggable spots 60 apart near the bottom, and three books at x -250, 0 and 250 with
		// y 100.
		GameObject spotsObj = Child(scene, "SPOTS"), booksObj = Child(scene, "BOOKS");
		GameObject[] spots = new GameObject[2], books = new GameObject[3];
		for (int i = 0; i < 2; i++) spots[i] = Item(spotsObj, "spot-" + i, -300 + 60 * i, -250);
		foreach (GameObject spot in spots) spot.AddComponent<ObjectDrag>().backForceOn = false;
		for (int i = 0; i < 3; i++) (books[i] = Item(booksObj, "book-" + i, -250 + 250 * i, 100)).AddComponent<ObjectInfo>().txt_rus = "книга " + i;
		Child(scene, "cloud-task");
		ObjectText task = Text(scene, "txt-task").GetComponent<ObjectText>();
		Bar<ProgressBar>(scene, "PROGRESS");
		StartLevel<GameSpotSearch>("scene-0A", scene);

		// The asked book is the one whose Russian label matches the task text.
		GameObject asked = System.Array.Find(books, b => b.GetComponent<ObjectInfo>().txt_rus == task.Text);
		GameObject other = System.Array.Find(books, b => b != asked);
		// With both spots over a book that was not asked for, the task stays the same and that
		// book keeps y 100.
		Drag(spots[0], other.transform.position);
		Drag(spots[1], other.transform.position + new Vector3(30, 0, 0));
		Assert.Equal(asked.GetComponent<ObjectInfo>().txt_rus, task.Text);
		Assert.Equal(100, other.transform.position.y);
		for (int round = 0; round < 3; round++)
		{
			asked = System.Array.Find(books, b => b.GetComponent<ObjectInfo>().txt_rus == task.Text);
			Drag(spots[0], asked.transform.position);
			Assert.Equal(100, asked.transform.position.y);
			// Spot 1 lands 30 to the right of the same book, so both spots are over it. After 1.5
			// seconds the book is expected at y 384, and the next task names another book.
			Drag(spots[1], asked.transform.position + new Vector3(30, 0, 0));
			Engine.RunSeconds(1.5f);
			Assert.Equal(384, asked.transform.position.y);
		}
		AssertResult(3);
	}
}
