/*
 * Tests the progress bar components. Each test builds objects with the scene helpers, adds a
 * component and runs frames or seconds so it can set up and animate, then checks its children. The
 * visuals covered are cloned segments, an arrow, numbered children, a circle fill with text,
 * stacked copies, scaled or slid fillers, tagged objects, markers and a timer. Lit and X read the
 * active children in child order, and Cutoff reads a material value through reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Progress bars: segments cloned from prototypes and the other visuals that prefabs pick.</summary>
public class ProgressBarTests : ObjectsScene
{
	/// <summary>Which segments are lit, in order (the active clones; the prototypes are hidden).</summary>
	static bool[] Lit(ProgressBar bar)
	{
		// A segment counts as lit when its name contains "-on"; the array follows the order of the
		// active children.
		return ObjBase.GetChilds(bar.gameObject).Where(g => g.activeSelf).Select(g => g.name.Contains("-on")).ToArray();
	}

	/// <summary>
	/// Local x of each active child of parent, in child order, for checking how segments were laid
	/// out.
	/// </summary>
	static float[] X(GameObject parent)
	{
		return ObjBase.GetChilds(parent).Where(g => g.activeSelf).Select(g => g.transform.localPosition.x).ToArray();
	}

	/// <summary>A bar of children name1..nameN (given out of order) with renderers, for the assembled bars.</summary>
	static T Assembled<T>(string name, int n) where T : ProgressBar
	{
		GameObject go = Child(null, name);
		// Children are made from n down to 1, so their order is the reverse of their numbers and
		// each sits at x = i * 10; tests can then show that the component goes by the number in
		// the name.
		for (int i = n; i >= 1; i--) Obj(name + i, i * 10, 0, go);
		return go.AddComponent<T>();
	}

	static float Cutoff(Material mat)
	{
		// Reads the non-public instance field "properties" of Material and treats it as a
		// name-to-value dictionary to fetch _Cutoff.
		FieldInfo f = typeof(Material).GetField("properties", BindingFlags.Instance | BindingFlags.NonPublic);
		return (float)((Dictionary<string, object>)f.GetValue(mat))["_Cutoff"];
	}

	[Fact]
	public void BarLaysOutItsSegmentsAndLightsTheCount()
	{
		ProgressBar bar = Bar<ProgressBar>(null, "fish");
		bar.Init(4);
		Engine.Frame();
		Assert.Equal(new[] { false, false, false, false }, Lit(bar));
		// Four segments spaced 10 apart are centred on 0: -15, -5, 5, 15.
		Assert.Equal(new float[] { -15, -5, 5, 15 }, X(bar.gameObject));
		// SetCount(2) followed by AddCount() lights three segments in order.
		bar.SetCount(2);
		bar.AddCount();
		Assert.Equal(new[] { true, true, true, false }, Lit(bar));
		bar.DecCount();
		Assert.Equal(2, bar.GetCount());
		// A second Init rebuilds the bar with two segments, both lit.
		bar.Init(2, 2);
		Assert.Equal(new[] { true, true }, Lit(bar));
	}

	[Fact]
	public void BarKeepsACrossedSegmentAndFillsATimedAddOverItsTime()
	{
		ProgressBar bar = Bar<ProgressBar>(null, "fails");
		bar.align = ProgressBar.Align.LEFT;
		bar.invertedScale = true;
		bar.Init(4);
		Engine.Frame();
		// With LEFT alignment the first segment sits at 0 and the rest follow at steps of 10.
		Assert.Equal(new float[] { 0, 10, 20, 30 }, X(bar.gameObject));
		bar.SetCross(0);
		// This child is kept so the end of the test can check that the same object survives the
		// later count changes.
		GameObject crossed = bar.transform.GetChild(2).gameObject;
		// Adds 2 over 1 second; at 0.5 s the count is about 1, and after 1.1 s it has settled at
		// exactly 2.
		bar.AddCount(2, 1);
		Engine.RunSeconds(0.5f);
		Assert.Equal(1, bar.GetCount(), 1);
		Engine.RunSeconds(0.6f);
		Assert.Equal(2f, bar.GetCount());
		Assert.Equal(new[] { true, false, true, true }, Lit(bar));
		bar.SetCount(4);
		// A timed negative add goes from 4 down to 2 within 0.3 s, so it has finished by 0.4 s.
		bar.AddCount(-2, 0.3f);
		Engine.RunSeconds(0.4f);
		Assert.Equal(2f, bar.GetCount());
		Assert.Equal(new[] { true, false, true, true }, Lit(bar));
		Assert.Same(crossed, bar.transform.GetChild(2).gameObject);
		Assert.Equal(1, crossed.transform.childCount);
	}

	[Fact]
	public void AnalogTurnsItsArrowWithTheCount()
	{
		GameObject go = Child(null, "dial");
		GameObject arrow = Child(go, "arrow");
		ProgressBarAnalog bar = go.AddComponent<ProgressBarAnalog>();
		bar.Init(10);
		Engine.Frame();
		// The angle is 45 - 90 * count / max: 0 gives 45 and 2.5 of 10 gives 22.5. A count of 20
		// is held at 10, giving -45, which reads back as 315.
		Assert.Equal(45, arrow.transform.eulerAngles.z, 2);
		bar.SetCount(2.5f);
		Assert.Equal(22.5f, arrow.transform.eulerAngles.z, 2);
		bar.SetCount(20);
		Assert.Equal(315, arrow.transform.eulerAngles.z, 2);
	}

	[Fact]
	public void AssembledLightsItsChildrenInTheOrderOfTheirNumbers()
	{
		ProgressBarAssembled bar = Assembled<ProgressBarAssembled>("apple", 3);
		Engine.Frame();
		bar.SetCount(2);
		// With 2 of 3, apple1 and apple2 are fully opaque and apple3 is dimmed to 0.3, even though
		// they were created in reverse order.
		Assert.Equal(new[] { 1, 1, 0.3f }, new[] { 1, 2, 3 }.Select(i => Alpha(Find("apple" + i))));
	}

	[Fact]
	public void AssembledOneLightsAndPulsesOnlyTheCountsChild()
	{
		ProgressBarAssembledOne bar = Assembled<ProgressBarAssembledOne>("step", 3);
		Engine.Frame();
		bar.SetCount(2);
		GameObject second = Find("step2");
		// Only the child numbered by the count is opaque; the others stay at 0.3.
		Assert.Equal(new[] { 0.3f, 1, 0.3f }, new[] { 1, 2, 3 }.Select(i => Alpha(Find("step" + i))));
		Engine.RunSeconds(0.5f);
		// After half a second the lit child has pulsed down to a scale of 0.9.
		Assert.Equal(0.9f, second.transform.localScale.x, 2);
		bar.SetCount(3);
		// Moving the count to 3 puts step2 back to scale one and lights step3.
		Assert.Equal(Vector3.one, second.transform.localScale);
		Assert.Equal(1, Alpha(Find("step3")));
	}

	[Fact]
	public void CircleFillsByTheCountAndShowsItsText()
	{
		GameObject go = Child(null, "PROGRESS-CIRCLE");
		GameObject circle = Obj("circle", 0, 0, go);
		ObjectText txt = Text(go, "txt").GetComponent<ObjectText>();
		ProgressBarCircle bar = go.AddComponent<ProgressBarCircle>();
		bar.Init(10, 3, "0:03");
		// 3 of 10 gives a cutoff of 0.3, and the text argument goes into the txt child.
		Assert.Equal(0.3f, Cutoff(circle.GetComponent<Renderer>().material), 4);
		Assert.Equal("0:03", txt.TextRus);
		bar.invertedScale = true;
		bar.SetCount(10, "10");
		// With invertedScale, a full count of 10 of 10 gives a cutoff of 0.02.
		Assert.Equal(0.02f, Cutoff(circle.GetComponent<Renderer>().material), 4);
		Assert.Equal("10", txt.TextRus);
	}

	[Fact]
	public void CollectorStacksACopyOfEachAddedThingAndEmptiesOnReset()
	{
		GameObject go = Child(null, "catch");
		Child(go, "placeholder");
		ProgressBarCollector bar = go.AddComponent<ProgressBarCollector>();
		Engine.Frame();
		GameObject fish = Obj("fish", 300, 300);
		bar.AddCount(fish);
		bar.AddCount(fish);
		Assert.Equal(2, bar.GetCount());
		// Two adds of the same object give exactly two children, at y 0 and y 30, the second also
		// moved -0.1 in z.
		Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(0, 30, -0.1f) }, ObjBase.GetChilds(go).Select(g => g.transform.localPosition));
		bar.Reset();
		// Reset leaves the bar with no children and a count of zero.
		Assert.Equal(0, go.transform.childCount);
		Assert.Equal(0, bar.GetCount());
	}

	[Fact]
	public void ScaleScalesItsFillerToTheShareOverItsTime()
	{
		GameObject go = Child(null, "jar");
		GameObject fill = Child(go, "fill");
		// The filler's starting scale of 2 stands for a full bar.
		fill.transform.localScale = new Vector3(2, 2, 2);
		ProgressBarScale bar = go.AddComponent<ProgressBarScale>();
		bar.scaleTime = 0.5f;
		bar.Init(4, 1);
		Engine.RunSeconds(0.6f);
		// Count 1 of 4 scales it to a quarter of 2, which is 0.5, once scaleTime has passed.
		Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), fill.transform.localScale);
		bar.SetCount(8);
		Engine.RunSeconds(0.6f);
		// A count of 8 against a max of 4 is held at full, so the scale goes back to 2.
		Assert.Equal(new Vector3(2, 2, 2), fill.transform.localScale);
	}

	[Fact]
	public void SliderMovesItsPointerAlongItsWidth()
	{
		GameObject go = Child(null, "track");
		GameObject pointer = Child(go, "pointer");
		ProgressBarSlider bar = go.AddComponent<ProgressBarSlider>();
		bar.Init(10);
		Engine.Frame();
		Assert.Equal(-50, pointer.transform.localPosition.x);
		bar.SetCount(7.5f);
		// x = -50 + 100 * count / max: 0 gives -50 and 7.5 of 10 gives 25.
		Assert.Equal(25, pointer.transform.localPosition.x);
	}

	[Fact]
	public void SliderLineStretchesItsFillerAlongXOnly()
	{
		GameObject go = Child(null, "line");
		GameObject fill = Child(go, "fill");
		fill.transform.localScale = new Vector3(4, 2, 1);
		ProgressBarSliderLine bar = go.AddComponent<ProgressBarSliderLine>();
		bar.Init(8);
		Engine.Frame();
		bar.SetCount(2);
		// Only x follows the share, 4 * 2 / 8 = 1, while y and z keep 2 and 1; a count of 20 is
		// held at the full 4.
		Assert.Equal(new Vector3(1, 2, 1), fill.transform.localScale);
		bar.SetCount(20);
		Assert.Equal(new Vector3(4, 2, 1), fill.transform.localScale);
	}

	[Fact]
	public void TagsShowTheTaggedObjectsInProportionLessTheCrosses()
	{
		GameObject[] leaves = Enumerable.Range(1, 4).Select(i => Child(null, "leaf" + i)).ToArray();
		foreach (GameObject leaf in leaves) leaf.tag = "ITEM";
		ProgressBarTags bar = Child(null, "tree").AddComponent<ProgressBarTags>();
		bar.Init(2);
		Engine.Frame();
		Assert.All(leaves, l => Assert.False(l.activeSelf));
		bar.SetCount(1);
		// Count 1 of 2 shows half of the four tagged objects, the first two.
		Assert.Equal(new[] { true, true, false, false }, leaves.Select(l => l.activeSelf));
		bar.SetCross(0);
		// With segment 0 crossed, a count of 2 still shows only two objects.
		bar.SetCount(2);
		Assert.Equal(new[] { true, true, false, false }, leaves.Select(l => l.activeSelf));
	}

	[Fact]
	public void FishkiPlaceTheMarkersByTheirValuesAndEnlargeTheLeader()
	{
		GameObject go = Child(null, "race");
		GameObject me = Child(go, "fishka1");
		GameObject rival = Child(go, "fishka2");
		me.transform.localPosition = rival.transform.localPosition = new Vector3(-100, 20, 0);
		ProgressFishki fishki = go.AddComponent<ProgressFishki>();
		// Both markers start at x = -100. Values 50 and 80 move them to 0 and 60, consistent with
		// x = -100 + 2 * value, and y stays at 20. The higher value keeps scale one while the
		// other is halved.
		fishki.SetValues(new float[] { 50, 80 });
		Assert.Equal(new Vector3(0, 20, 0), me.transform.localPosition);
		Assert.Equal(new Vector3(60, 20, 0), rival.transform.localPosition);
		Assert.Equal(Vector3.one * 0.5f, me.transform.localScale);
		Assert.Equal(Vector3.one, rival.transform.localScale);
	}

	[Fact]
	public void TimerSpreadsItsSegmentsOverTheDistanceBetweenItsPrototypes()
	{
		ProgressTimer timer = Bar<ProgressTimer>(null, "time");
		timer.Init(5, 5);
		Engine.Frame();
		// Five segments run from -4 to 4 in steps of 2, and all are lit at count 5 of 5.
		Assert.Equal(new float[] { -4, -2, 0, 2, 4 }, X(timer.gameObject));
		Assert.Equal(new[] { true, true, true, true, true }, Lit(timer));
	}
}
