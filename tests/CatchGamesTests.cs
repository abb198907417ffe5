using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The catch and dodge mini-games, played from the start of their level.</summary>
public class CatchGamesTests : GameScene
{
	readonly GameObject scene;

	public CatchGamesTests() { scene = new GameObject("GAME"); }

	void AssertResult(int stars, string menu)
	{
		Assert.NotNull(OpenedMenu(menu));
		Assert.Equal(stars, ACCOUNT.GetStars("scene-1"));
		Assert.Empty(Engine.exceptions);
	}

	void Bars(params string[] names)
	{
		foreach (string name in names) Bar<ProgressBar>(scene, name);
	}

	void Buttons(params string[] names)
	{
		for (int i = 0; i < names.Length; i++) Button(scene, names[i], -450 + 300 * i, -350);
	}

	// GameBall: every bounce counts; a ball off screen is lost.

	GameObject Ball()
	{
		Bars("PROGRESS", "PROGRESS-FAIL");
		GameObject ball = Child(scene, "ball");
		ball.AddComponent<ObjectRigidBody>();
		StartLevel<GameBall>("scene-1", scene, g => { g.countMax = 3; });
		return ball;
	}

	/// <summary>The physics engine's part: the ball hits the paddle or a wall and leaves it.</summary>
	static void Bounce(GameObject ball)
	{
		ball.SendMessage("OnCollisionEnter", new Collision(null, null));
		ball.SendMessage("OnCollisionExit", new Collision(null, null));
		Engine.Frame();
	}

	[Fact]
	public void BallWinsAfterCountMaxBounces()
	{
		GameObject ball = Ball();
		ball.transform.position = new Vector3(0, 2000, 0); // over the top it falls back: no ball is lost
		Engine.Frame();
		ball.transform.position = Vector3.zero;
		for (int i = 0; i < 3; i++) Bounce(ball);
		AssertResult(3, "MENU-WIN");
	}

	[Theory]
	[InlineData(1, 2, "MENU-WIN")]
	[InlineData(2, 1, "MENU-WIN")]
	[InlineData(3, 0, "MENU-FAIL")]
	public void BallLostOffScreenIsPutBackAndCostsAStar(int losses, int stars, string menu)
	{
		GameObject ball = Ball();
		for (int i = 0; i < losses; i++)
		{
			ball.transform.position = new Vector3(0, -2000, 0);
			Engine.Frame();
		}
		if (losses < 3)
		{
			Assert.Equal(Vector3.zero, ball.transform.position);
			for (int i = 0; i < 3; i++) Bounce(ball);
		}
		AssertResult(stars, menu);
	}

	// GameItemsCatch: items fly down past the CATCHER, which the Jumper moves with button-left/right.

	GameObject catcher;

	void ItemsCatch()
	{
		Bars("PROGRESS", "PROGRESS-FAIL");
		Child(Child(scene, "ITEMS"), "apple").AddComponent<BoxCollider>().transform.localPosition = new Vector3(0, 300, 0);
		catcher = Child(scene, "CATCHER");
		catcher.transform.localPosition = new Vector3(-100, -200, 0);
		catcher.AddComponent<GameItemsCatch_Jumper>();
		Buttons("button-left", "button-right");
		scene.AddComponent<Heard>();
		StartLevel<GameItemsCatch>("scene-1", scene, g =>
		{
			g.flyAxis = new Vector2(0, -1);
			g.countMax = 2;
			g.onCatchAudios = g.onLostAudios = new AudioClip[1];
			g.onCatchMessage = "Caught";
			g.onLostMessage = "Lost";
		});
	}

	/// <summary>The physics engine's part: the falling item touches the catcher where they meet.</summary>
	void CatchItem()
	{
		GameObject item = null;
		Assert.True(RunUntil(() => (item = Find("apple(Clone)")) != null && (item.transform.position - catcher.transform.position).magnitude < 30));
		catcher.SendMessage("OnCollisionEnter", new Collision(item.GetComponent<Collider>(), null));
		Engine.Frame();
	}

	void MissItem()
	{
		ProgressBar bar = Find("PROGRESS-FAIL").GetComponent<ProgressBar>();
		float left = bar.GetCount();
		Assert.True(RunUntil(() => bar.GetCount() < left || Find("MENU-FAIL") != null));
	}

	[Fact]
	public void ItemsCatchWinsWhenTheJumperCatchesCountMax()
	{
		ItemsCatch();
		Tap(Find("button-right"));
		Engine.RunSeconds(1.1f);
		Assert.Equal(0, catcher.transform.position.x, 3);
		CatchItem();
		CatchItem();
		AssertResult(3, "MENU-WIN");
		Assert.Single(scene.GetComponent<Heard>().got, "Caught");
	}

	/// <summary>A level never won allows one miss more (failCountMax 3 + 1).</summary>
	[Theory]
	[InlineData(0, 1, 2, "MENU-WIN")]
	[InlineData(0, 3, 1, "MENU-WIN")]
	[InlineData(0, 4, 0, "MENU-FAIL")]
	[InlineData(1, 3, 1, "MENU-FAIL")]
	public void ItemsCatchMissesCostStarsUpToTheLimit(int savedStars, int misses, int stars, string menu)
	{
		if (savedStars > 0) ACCOUNT.AddResults("scene-1", savedStars);
		ItemsCatch();
		for (int i = 0; i < misses; i++) MissItem();
		if (menu == "MENU-WIN")
		{
			Tap(Find("button-right"));
			CatchItem();
			CatchItem();
		}
		AssertResult(stars, menu);
		Assert.Contains("Lost", scene.GetComponent<Heard>().got);
	}

	/// <summary>Three fails in a row slow the items down: the second item takes longer to reach the catcher.</summary>
	[Theory]
	[InlineData(0, 1.2f, 1.75f)]
	[InlineData(3, 1.75f, 2.1f)]
	public void ItemsCatchFailsInARowSlowTheItems(int fails, float min, float max)
	{
		for (int i = 0; i < fails; i++) ACCOUNT.AddResults("scene-1", 0);
		ItemsCatch();
		Tap(Find("button-right"));
		CatchItem();
		Assert.True(RunUntil(() => Find("apple(Clone)") != null));
		float launched = Time.time;
		CatchItem();
		Assert.InRange(Time.time - launched, min, max);
	}

	// GameCatchMulti: a row of three catchers shifts right and wraps; each toy lands on a point and must
	// meet the catcher of its own index. The hint marks that catcher, the pointer the point.

	static AudioClip Clip(string name) { return AudioClip.Create(name, 100, 1, 1000, false); }

	static int Crosses()
	{
		int n = 0;
		foreach (Transform t in Object.FindObjectsOfType(typeof(Transform))) if (t.name.StartsWith("SPR-icon-close")) n++;
		return n;
	}

	void CatchMulti()
	{
		string[] catchers = new string[3], bars = new string[3];
		GameObject points = Child(scene, "POINTS"), toys = Child(scene, "TOYS");
		for (int i = 0; i < 3; i++)
		{
			Child(points, "point-" + i).transform.localPosition = new Vector3(-200 + 200 * i, -200, 0);
			Child(toys, "toy-" + i).transform.localPosition = new Vector3(-300, 300, 0);
			ObjectAnimationPlayer catcher = Child(scene, catchers[i] = "catcher-" + i).AddComponent<ObjectAnimationPlayer>();
			catcher.clips = new AnimationClip[0];
			catcher.messagesToStart = new string[0];
			GameObject bar = Child(scene, bars[i] = "bar-" + i);
			bar.transform.localPosition = new Vector3(-200 + 200 * i, 350, 0);
			for (int j = 0; j < 2; j++) Child(bar, "slot-" + j);
			bar.AddComponent<ProgressBarAssembled>();
		}
		Bars("PROGRESS");
		Buttons("button-right");
		StartLevel<GameCatchMulti>("scene-1", scene, g =>
		{
			g.catchersNames = catchers;
			g.catchersProgress = bars;
			g.pointerProto = Engine.NewPrefab("pointer");
			g.catcherPointerProto = Engine.NewPrefab("hint");
			g.onCatchAudio = Clip("catch");
			g.onLostAudio = Clip("lost");
		});
	}

	/// <summary>Lets the first toys fall where they will, then keeps the hinted catcher under the pointer.</summary>
	void PlayCatchMulti(int misses)
	{
		while (Find("MENU-WIN") == null && Find("MENU-FAIL") == null && Time.time < 200)
		{
			Engine.Frame();
			GameObject pointer = Find("pointer(Clone)"), hint = Find("hint(Clone)");
			if (Crosses() >= misses && pointer != null && Mathf.Abs(hint.transform.position.x - pointer.transform.position.x) > 1) Tap(Find("button-right"));
		}
	}

	[Fact]
	public void CatchMultiWinsWhenEveryToyMeetsItsCatcher()
	{
		CatchMulti();
		PlayCatchMulti(0);
		AssertResult(3, "MENU-WIN");
	}

	/// <summary>A miss is crossed out on PROGRESS and still uses up its round; the fifth fails.</summary>
	[Theory]
	[InlineData(1, 2, "MENU-WIN")]
	[InlineData(4, 1, "MENU-WIN")]
	[InlineData(5, 0, "MENU-FAIL")]
	public void CatchMultiMissesCostStarsAndFiveFail(int misses, int stars, string menu)
	{
		CatchMulti();
		PlayCatchMulti(misses);
		Assert.Equal(misses, Crosses());
		AssertResult(stars, menu);
	}

	// GameCatchSishki: SOVA walks its BAG between the two stops under the ITEM-tagged cones; the
	// test plays each item's clip, which drops its child from y 300 to -400 in 2 s.

	readonly Dictionary<GameObject, float> falls = new Dictionary<GameObject, float>();

	static Animation Clip2s(GameObject go)
	{
		Animation anim = go.AddComponent<Animation>();
		anim.clip = new AnimationClip { name = "fall", length = 2 };
		anim.AddClip(anim.clip, "fall");
		return anim;
	}

	void Sishki()
	{
		GameObject items = Child(scene, "SHISHKI");
		foreach (float x in new float[] { -200, 200, 0 })
		{
			GameObject item = Child(items, "item-" + (x + 200));
			item.transform.localPosition = new Vector3(x, 0, 0);
			Child(item, "cone").tag = x == 0 ? "Untagged" : "ITEM";
			Clip2s(item);
		}
		GameObject sova = Child(scene, "SOVA");
		sova.transform.localPosition = new Vector3(0, -200, 0);
		Child(sova, "BAG");
		Clip2s(sova);
		sova.AddComponent<ObjectAnimator>();
		Child(scene, "arrow");
		Child(scene, "cross");
		Bars("PROGRESS", "PROGRESS-FAIL");
		Buttons("button-left", "button-right");
		StartLevel<GameCatchSishki>("scene-1", scene, g => g.maxCount = 3);
	}

	/// <summary>
	/// Plays the cones' clips and walks the bag to the lowest falling ITEM cone until the misses
	/// shown on PROGRESS-FAIL reach the given number, and away from it before.
	/// </summary>
	void PlaySishki(int misses)
	{
		ProgressBar fails = Find("PROGRESS-FAIL").GetComponent<ProgressBar>();
		GameObject sova = Find("SOVA");
		while (Find("MENU-WIN") == null && Find("MENU-FAIL") == null && Time.time < 200)
		{
			Engine.Frame();
			GameObject lowest = null;
			foreach (GameObject item in ObjBase.GetChilds(scene, "SHISHKI"))
			{
				Transform cone = item.transform.GetChild(0);
				if (!item.activeSelf || !item.GetComponent<Animation>().isPlaying) { falls.Remove(item); continue; }
				if (!falls.ContainsKey(item)) falls[item] = Time.time;
				cone.localPosition = new Vector3(0, 300 - 350 * (Time.time - falls[item]), 0);
				if (cone.tag == "ITEM" && cone.position.y > -300 && (lowest == null || cone.position.y < lowest.transform.position.y)) lowest = cone.gameObject;
			}
			if (lowest == null || sova.GetComponent<iTween>() != null) continue;
			bool under = Mathf.Abs(lowest.transform.position.x - sova.transform.position.x) < 1;
			if (under != (5 - fails.GetCount() >= misses)) Tap(Find(sova.transform.position.x < 0 ? "button-right" : "button-left"));
		}
	}

	[Fact]
	public void SishkiWinsWhenTheBagCatchesMaxCountCones()
	{
		Sishki();
		PlaySishki(0);
		AssertResult(3, "MENU-WIN");
	}

	/// <summary>A missed ITEM cone is a mistake; an untagged one is not; the fifth mistake fails.</summary>
	[Theory]
	[InlineData(1, 2, "MENU-WIN")]
	[InlineData(5, 0, "MENU-FAIL")]
	public void SishkiMissedConesCostStarsAndFiveFail(int misses, int stars, string menu)
	{
		Sishki();
		PlaySishki(misses);
		Assert.Equal(5 - misses, Find("PROGRESS-FAIL").GetComponent<ProgressBar>().GetCount());
		AssertResult(stars, menu);
	}

	// GameItemsCollect: five ITEMS sleep, light up (yellow to red), then fall; a tap collects a lit one.

	void ItemsCollect()
	{
		GameObject items = Child(scene, "ITEMS");
		for (int i = 0; i < 5; i++)
		{
			GameObject item = Child(items, "item-" + i);
			item.transform.localPosition = new Vector3(-300 + 150 * i, 0, 0);
			item.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		}
		Bars("PROGRESS", "PROGRESS-FAIL");
		StartLevel<GameItemsCollect>("scene-1", scene, g => g.onTakeSound = new AudioClip[1]);
	}

	/// <summary>Lets the first items that light up fall, and taps every later one as it lights up.</summary>
	void PlayItemsCollect(int misses)
	{
		List<GameObject> seen = new List<GameObject>();
		while (Find("MENU-WIN") == null && Find("MENU-FAIL") == null && Time.time < 100)
		{
			Engine.Frame();
			foreach (GameObject item in ObjBase.GetChilds(scene, "ITEMS") ?? new GameObject[0])
			{
				if (seen.Contains(item) || item.GetComponent<Renderer>().material.color.g == Color.yellow.g) continue;
				seen.Add(item);
				if (seen.Count > misses) Tap(item);
			}
		}
	}

	[Fact]
	public void ItemsCollectWinsWhenEveryItemIsTappedOnceLit()
	{
		ItemsCollect();
		PlayItemsCollect(0);
		AssertResult(3, "MENU-WIN");
	}

	/// <summary>A fallen item is crossed out and costs a star; all five fallen fail.</summary>
	[Theory]
	[InlineData(1, 2, "MENU-WIN")]
	[InlineData(4, 1, "MENU-WIN")]
	[InlineData(5, 0, "MENU-FAIL")]
	public void ItemsCollectFallenItemsCostStarsAndFiveFail(int misses, int stars, string menu)
	{
		ItemsCollect();
		PlayItemsCollect(misses);
		Assert.Equal(misses, Crosses());
		AssertResult(stars, menu);
	}

	// GameStonefall: stones fall straight down onto three places; the WALKER steps between them.

	void Stonefall()
	{
		GameObject stones = Child(scene, "ITEMS"), explosions = Child(scene, "EXPLOSIONS");
		for (int i = 0; i < 2; i++)
		{
			Child(stones, "stone-" + i).SetActive(false);
			Child(explosions, "explosion-" + i).AddComponent<ObjectExplosion>();
		}
		Clip2s(Child(scene, "WALKER"));
		Bars("PROGRESS", "PROGRESS-FAIL");
		Buttons("button-left", "button-right");
		scene.AddComponent<Heard>();
		StartLevel<GameStonefall>("scene-1", scene, g =>
		{
			g.sourcePoints = new[] { new Vector2(-200, 300), new Vector2(0, 300), new Vector2(200, 300) };
			g.placePoints = new[] { new Vector2(-200, -200), new Vector2(0, -200), new Vector2(200, -200) };
			g.countMax = 6;
			g.onWrongMessage = "Wrong";
		});
	}

	/// <summary>Steps under the first stones until PROGRESS-FAIL shows the given hits, and away from the later ones.</summary>
	void PlayStonefall(int hits)
	{
		ProgressBar fails = Find("PROGRESS-FAIL").GetComponent<ProgressBar>();
		GameObject walker = Find("WALKER");
		while (Find("MENU-WIN") == null && Find("MENU-FAIL") == null && Time.time < 100)
		{
			Engine.Frame();
			GameObject stone = Find("stone-0") ?? Find("stone-1");
			if (stone == null || walker.GetComponent<iTween>() != null) continue;
			float x = walker.transform.position.x, dx = stone.transform.position.x - x;
			bool hit = 5 - fails.GetCount() < hits;
			if (hit != (Mathf.Abs(dx) < 1)) Tap(Find((hit ? dx > 0 : x <= 0) ? "button-right" : "button-left"));
		}
	}

	[Fact]
	public void StonefallWinsWhenTheWalkerDodgesCountMaxStones()
	{
		Stonefall();
		PlayStonefall(0);
		AssertResult(3, "MENU-WIN");
		Assert.DoesNotContain("Wrong", scene.GetComponent<Heard>().got);
	}

	/// <summary>A stone that lands on the walker is a mistake and sends onWrongMessage; the fifth fails.</summary>
	[Theory]
	[InlineData(1, 2, "MENU-WIN")]
	[InlineData(5, 0, "MENU-FAIL")]
	public void StonefallHitsCostStarsAndFiveFail(int hits, int stars, string menu)
	{
		Stonefall();
		PlayStonefall(hits);
		AssertResult(stars, menu);
		Assert.Equal(hits, scene.GetComponent<Heard>().got.FindAll(m => m == "Wrong").Count);
	}

	// GameDefence: aliens come from two places and walk to the person; a tap flings one away.

	void Defence()
	{
		GameObject places = Child(scene, "PLACES");
		Child(places, "place-0").transform.localPosition = new Vector3(-400, 200, 0);
		Child(places, "place-1").transform.localPosition = new Vector3(400, 200, 0);
		Animator person = Child(scene, "person").AddComponent<Animator>();
		person.transform.localPosition = new Vector3(0, -200, 0);
		GameObject alien = Engine.NewPrefab("alien");
		alien.AddComponent<BoxCollider>().size = new Vector3(80, 80, 1);
		ProgressBar progress = Bar<ProgressBar>(scene, "PROGRESS");
		StartLevel<GameDefence>("scene-1", scene, g =>
		{
			g.progress = progress;
			g.persons = new List<Animator> { person };
			g.alienProto = alien;
			g.aliensPlaces = places;
			g.gameTime = 20;
			g.alienOutSounds = new List<AudioClip> { Clip("out") };
			g.personsDamageSounds = new List<AudioClip> { Clip("ouch") };
		});
	}

	/// <summary>
	/// Lets the aliens attack until the life on the interface circle drops to defendAt, then taps
	/// each one, again if it is still there after its 0.5 s flight out (another one was on top).
	/// </summary>
	void PlayDefence(float defendAt)
	{
		ProgressBar life = Find("PROGRESS-CIRCLE").GetComponent<ProgressBar>();
		Dictionary<GameObject, float> tapped = new Dictionary<GameObject, float>();
		while (Find("MENU-WIN") == null && Find("MENU-FAIL") == null && Time.time < 100)
		{
			Engine.Frame();
			if (life.GetCount() > defendAt) continue;
			foreach (GameObject alien in ObjBase.GetChilds(scene))
			{
				if (alien.name != "alien(Clone)" || !alien.activeInHierarchy || tapped.ContainsKey(alien) && Time.time - tapped[alien] < 0.6f) continue;
				tapped[alien] = Time.time;
				Tap(alien);
			}
		}
	}

	[Fact]
	public void DefenceWinsWhenThePersonSurvivesGameTime()
	{
		Defence();
		PlayDefence(100);
		AssertResult(3, "MENU-WIN");
		Assert.Empty(Find("person").GetComponent<Animator>().triggers.FindAll(t => t == "alarm"));
	}

	/// <summary>Attacking aliens drain life: half or more left gives 2 stars, any left 1, none fails.</summary>
	[Theory]
	[InlineData(80, 2, "MENU-WIN")]
	[InlineData(40, 1, "MENU-WIN")]
	[InlineData(0, 0, "MENU-FAIL")]
	public void DefenceAttacksDrainLifeToStarsOrFail(float defendAt, int stars, string menu)
	{
		Defence();
		PlayDefence(defendAt);
		AssertResult(stars, menu);
		Assert.Contains("alarm", Find("person").GetComponent<Animator>().triggers);
	}

	// GameArcPlants: plants travel from left to right; some carry a growing OBSTACLE weed to tap.

	void ArcPlants()
	{
		GameObject plant = Child(Child(scene, "ARC"), "plant");
		GameObject weed = Child(plant, "weed");
		weed.tag = "OBSTACLE";
		weed.AddComponent<BoxCollider>().size = new Vector3(60, 60, 1);
		Animator person = Child(scene, "person").AddComponent<Animator>();
		person.transform.localPosition = new Vector3(0, -200, 0);
		ProgressBar progress = Bar<ProgressBar>(scene, "PROGRESS"), fails = Bar<ProgressBar>(scene, "PROGRESS-FAIL");
		StartLevel<GameArcPlants>("scene-1", scene, g =>
		{
			g.gameTime = 20;
			g.persons = new List<Animator> { person };
			g.progress = progress;
			g.progressFail = fails;
			g.protos = new List<GameObject> { plant };
			g.posFrom = new Vector3(-400, 0, 0);
			g.posTo = new Vector3(400, 0, 0);
			g.scaleFrom = g.scaleTo = Vector3.one;
			g.catchAudio = new List<AudioClip> { Clip("catch") };
			g.failAudio = new List<AudioClip> { Clip("fail") };
		});
	}

	/// <summary>Lets the first weeds grow past their catch time, and taps each later one 2.7 s after it came, just in time.</summary>
	void PlayArcPlants(int misses)
	{
		List<GameObject> seen = new List<GameObject>();
		List<float> seenAt = new List<float>();
		while (Find("MENU-WIN") == null && Find("MENU-FAIL") == null && Time.time < 100)
		{
			Engine.Frame();
			foreach (GameObject weed in GameObject.FindGameObjectsWithTag("OBSTACLE"))
			{
				if (weed.GetComponent<TouchObject>() == null) continue;
				int i = seen.IndexOf(weed);
				if (i < 0) { seen.Add(weed); seenAt.Add(Time.time); }
				else if (i >= misses && Time.time - seenAt[i] >= 2.7f) Tap(weed);
			}
		}
	}

	[Fact]
	public void ArcPlantsWinsWhenEveryWeedIsTappedInTime()
	{
		ArcPlants();
		PlayArcPlants(0);
		AssertResult(3, "MENU-WIN");
		Assert.Contains("up-right", Find("person").GetComponent<Animator>().triggers);
	}

	/// <summary>A weed left past obstacleCatchTime is a mistake; the fifth fails before the game time ends.</summary>
	[Theory]
	[InlineData(1, 2, "MENU-WIN")]
	[InlineData(5, 0, "MENU-FAIL")]
	public void ArcPlantsMissedWeedsCostStarsAndFiveFail(int misses, int stars, string menu)
	{
		ArcPlants();
		PlayArcPlants(misses);
		AssertResult(stars, menu);
		Assert.Equal(misses, Find("person").GetComponent<Animator>().triggers.FindAll(t => t == "fail").Count);
	}

	// GameCraftDive: plants grow in three PLANTS slots one at a time; PLAYER steps to the growing
	// one and takes it (button-take) before it withers; the fish (OBSTACLE) bumps the body.

	void CraftDive()
	{
		GameObject plants = Child(scene, "PLANTS");
		for (int i = 0; i < 3; i++) Child(plants, "plant-" + i).transform.localPosition = new Vector3(-200 + 200 * i, -100, 0);
		GameObject player = Child(scene, "PLAYER");
		player.transform.localPosition = new Vector3(0, -200, 0);
		Child(player, "body");
		Child(scene, "fish").tag = "OBSTACLE";
		Find("fish").transform.localPosition = new Vector3(0, 300, 0);
		Bars("PROGRESS", "PROGRESS-FAIL");
		Buttons("button-left", "button-right", "button-take");
		GameObject splash = Engine.NewPrefab("splash");
		splash.AddComponent<ObjectExplosion>();
		StartLevel<GameCraftDive>("scene-1", scene, g =>
		{
			g.maxCount = 6;
			g.clipTake = new AnimationClip { name = "take", length = 0.4f };
			g.waterSplashProto = splash;
		});
	}

	/// <summary>
	/// Lets the first plants wither and brings the fish onto the body the given number of times,
	/// a second apart; takes every later plant as it grows.
	/// </summary>
	void PlayCraftDive(int lost, int bumps)
	{
		GameObject player = Find("PLAYER"), fish = Find("fish");
		List<GameObject> grown = new List<GameObject>();
		int appeared = 0;
		float lastBump = 0;
		while (Find("MENU-WIN") == null && Find("MENU-FAIL") == null && Time.time < 100)
		{
			Engine.Frame();
			if (bumps > 0 && Time.time - lastBump > 1.1f)
			{
				fish.transform.position = Find("body").transform.position;
				Engine.Frame();
				fish.transform.position = new Vector3(0, 300, 0);
				bumps--;
				lastBump = Time.time;
			}
			foreach (GameObject plant in ObjBase.GetChilds(scene, "PLANTS"))
			{
				if (plant.transform.localScale.x == 0) grown.Remove(plant);
				else if (!grown.Contains(plant)) { grown.Add(plant); appeared++; }
			}
			if (grown.Count == 0 || appeared <= lost || player.GetComponent<iTween>() != null) continue;
			float dx = grown[grown.Count - 1].transform.position.x - player.transform.position.x;
			Tap(Find(Mathf.Abs(dx) < 1 ? "button-take" : dx > 0 ? "button-right" : "button-left"));
		}
	}

	[Fact]
	public void CraftDiveWinsWhenThePlayerTakesMaxCountPlants()
	{
		CraftDive();
		PlayCraftDive(0, 0);
		AssertResult(3, "MENU-WIN");
		Assert.Equal(0, Crosses());
	}

	/// <summary>A withered plant (crossed out) and a bump each cost a star; five mistakes fail.</summary>
	[Theory]
	[InlineData(1, 0, 2, "MENU-WIN")]
	[InlineData(0, 2, 1, "MENU-WIN")]
	[InlineData(5, 0, 0, "MENU-FAIL")]
	[InlineData(0, 5, 0, "MENU-FAIL")]
	public void CraftDiveWitheredPlantsAndBumpsCostStarsAndFiveFail(int lost, int bumps, int stars, string menu)
	{
		CraftDive();
		PlayCraftDive(lost, bumps);
		Assert.Equal(lost, Crosses());
		AssertResult(stars, menu);
	}

	// GameHarvestHoney: MOUNTAIN holds three HONEY cells 200 apart with eight pieces each and a bee
	// at each cell's height; button-down/up scroll it so PERS (fixed) faces the next or previous cell.

	void HarvestHoney()
	{
		GameObject mountain = Child(scene, "MOUNTAIN"), honey = Child(mountain, "HONEY"), bees = Child(mountain, "BEES");
		for (int i = 0; i < 3; i++)
		{
			GameObject cell = Child(honey, "cell-" + i);
			cell.transform.localPosition = new Vector3(0, 200 * i, 0);
			for (int j = 0; j < 8; j++) Child(cell, "piece-" + j);
			Child(bees, "bee-" + i).transform.localPosition = new Vector3(-600, 200 * i, 0);
		}
		Child(scene, "PERS");
		Bars("PROGRESS", "PROGRESS-FAIL");
		Buttons("button-up", "button-down", "button-take");
		StartLevel<GameHarvestHoney>("scene-1", scene, g =>
		{
			g.clipPersGoUp = new AnimationClip { name = "go", length = 0.3f };
			g.clipPersHarvest = new AnimationClip { name = "harvest", length = 0.2f };
			g.clipPersUnderAttack = new AnimationClip { name = "sting", length = 0.5f };
		});
	}

	/// <summary>
	/// Stands still until PROGRESS-FAIL shows the given stings; then moves off the level of a
	/// flying bee, harvests the facing cell, or scrolls to a cell with honey when no bee flies.
	/// </summary>
	void PlayHarvestHoney(int stings)
	{
		ProgressBar fails = Find("PROGRESS-FAIL").GetComponent<ProgressBar>();
		GameObject mountain = Find("MOUNTAIN");
		while (Find("MENU-WIN") == null && Find("MENU-FAIL") == null && Time.time < 100)
		{
			Engine.Frame();
			if (5 - fails.GetCount() < stings || mountain.GetComponent<iTween>() != null) continue;
			int cell = Mathf.RoundToInt(-mountain.transform.position.y / 200);
			bool flying = false, danger = false;
			foreach (GameObject bee in ObjBase.GetChilds(scene, "BEES"))
			{
				if (bee.transform.localPosition.x < -599) continue;
				flying = true;
				danger |= Mathf.Abs(bee.transform.position.y) < 150;
			}
			int richest = 0;
			for (int i = 0; i < 3; i++) if (Find("cell-" + i).transform.childCount > 0) richest = i;
			if (danger) Tap(Find(cell < 2 ? "button-down" : "button-up"));
			else if (Find("cell-" + cell).transform.childCount > 0) Tap(Find("button-take"));
			else if (!flying) Tap(Find(richest > cell ? "button-down" : "button-up"));
		}
	}

	[Fact]
	public void HarvestHoneyWinsWhenAllHoneyIsTakenDodgingTheBees()
	{
		HarvestHoney();
		Vector3 silver = Find("star-dot-2").transform.localPosition, gold = Find("star-dot-3").transform.localPosition;
		Assert.Equal(-54, Mathf.Atan2(silver.y, silver.x) * 180 / Mathf.PI, 1);
		Assert.Equal(18, Mathf.Atan2(gold.y, gold.x) * 180 / Mathf.PI, 1);
		PlayHarvestHoney(0);
		AssertResult(3, "MENU-WIN");
		Assert.Contains(ObjBase.GetChilds(scene, "BEES"), bee => bee.GetComponent<ObjectJump2D>() != null);
	}

	/// <summary>A bee that reaches PERS stings: a mistake; the fifth fails once the sting clip has played.</summary>
	[Theory]
	[InlineData(1, 2, "MENU-WIN")]
	[InlineData(5, 0, "MENU-FAIL")]
	public void HarvestHoneyStingsCostStarsAndFiveFail(int stings, int stars, string menu)
	{
		HarvestHoney();
		PlayHarvestHoney(stings);
		AssertResult(stars, menu);
	}
}

/// <summary>Hears the messages that ROOT broadcasts down, as the scene's other objects do.</summary>
public class Heard : MonoBehaviour
{
	public readonly List<string> got = new List<string>();
	void CatchMessage(string message) { got.Add(message); }
}
