/*
 * Checks small helpers one at a time: Randomizer, IdDataList, Index's text form, HexHelper,
 * AudioClipSet and PanelMessage. The last two need frames, so they run through the engine set up
 * by MotionScene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HelpersTests : MotionScene
{
	[Fact]
	public void RandomizerDrawsEveryValueOnceBeforeRefilling()
	{
		// The range excludes its upper bound: five draws from (2, 7) give 2 to 6, each once.
		Randomizer rnd = new Randomizer(2, 7);
		HashSet<int> seen = new HashSet<int>();
		for (int i = 0; i < 5; i++) Assert.True(seen.Add(rnd.GetRandom()));
		Assert.Equal(new HashSet<int> { 2, 3, 4, 5, 6 }, seen);
	}

	[Fact]
	public void RandomizerNeverRepeatsAcrossARefillAndGivesZeroForAnEmptyRange()
	{
		// With only 0 and 1 in the pool, every draw must differ from the one before, even across a
		// refill, so the draws alternate.
		Randomizer two = new Randomizer(2);
		int last = two.GetRandom();
		for (int i = 0; i < 50; i++)
		{
			int next = two.GetRandom();
			Assert.Equal(1 - last, next);
			last = next;
		}
		// Both an empty range and a minimum above the maximum give 0 instead of throwing.
		Assert.Equal(0, new Randomizer(0).GetRandom());
		Assert.Equal(0, new Randomizer(5, 3).GetRandom());
	}

	[Fact]
	public void IdDataListKeepsOneEntryAnIdAndComparesByIds()
	{
		IdDataList list = new IdDataList();
		list.Add(7, 1f);
		// A second entry for id 7 is dropped, both here and in the array below, so id 7 keeps its
		// first time of 1.
		list.Add(7, 2f);
		list.Add(new IdData[] { new IdData { id = 7, time = 3f }, new IdData { id = 9, time = 4f } });
		Assert.Equal(2, list.Count());
		Assert.Equal(1f, list.GetTime(7));
		IdData[] other = { new IdData { id = 9 }, new IdData { id = 5 } };
		// Compare returns the entries of other whose ids are not in the list: 9 is present, so
		// only 5 comes back.
		Assert.Equal(new int[] { 5 }, Array.ConvertAll(list.Compare(other), d => d.id));
		// Against an empty list, the very same array is returned.
		Assert.Same(other, new IdDataList().Compare(other));
		// Id 7 (time 1) goes at time 2, while id 9 (time 4) stays until Remove(other) takes it.
		list.RemoveAtTime(2f);
		Assert.Equal(-1, list.GetIndex(7));
		list.Remove(other);
		Assert.Equal(0, list.Count());
	}

	[Fact]
	public void IndexNamesItsCell()
	{
		Assert.Equal("{i=2, j=5}", new Index { i = 2, j = 5 }.ToString());
	}

	[Fact]
	public void HexHelperReadsEitherCaseAndWritesUpperCase()
	{
		byte[] bytes = HexHelper.HexStringToByteArray("0aFf10");
		Assert.Equal(new byte[] { 0x0A, 0xFF, 0x10 }, bytes);
		Assert.Equal("0AFF10", HexHelper.ToHexString(bytes));
		// An odd number of hex digits cannot form whole bytes and throws.
		Assert.Throws<ArgumentException>(() => HexHelper.HexStringToByteArray("abc"));
	}

	[Fact]
	public void AudioClipSetPlaysTheNextClipOnlyWhenTheLastHasEnded()
	{
		GameObject go = Obj("dirt");
		// Each clip holds 4410 samples at 44100 Hz, which is 0.1 s.
		AudioClip a = AudioClip.Create("scrub-a", 4410, 1, 44100, false), b = AudioClip.Create("scrub-b", 4410, 1, 44100, false);
		AudioClipSet set = new AudioClipSet { audioClips = new AudioClip[] { a, b }, objBase = go.AddComponent<ObjBase>() };
		set.Play();
		AudioSource source = go.GetComponent<AudioSource>();
		AudioClip first = source.clip;
		Assert.True(source.isPlaying);
		Engine.Frame();
		// A Play while the clip is still sounding does not restart it, so its time keeps running
		// above zero.
		set.Play();
		Assert.True(source.time > 0);
		// 0.3 s is longer than the 0.1 s clip, so playback has ended.
		Engine.RunSeconds(0.3f);
		Assert.False(source.isPlaying);
		set.Play();
		Assert.True(source.isPlaying);
		Assert.NotSame(first, source.clip);
	}

	[Fact]
	public void PanelMessageShowsItsTextAboveThePersonForAWhile()
	{
		GameObject panel = Obj("PANEL-MESSAGE");
		ObjectText txt = Text(panel, "txt").GetComponent<ObjectText>();
		PanelMessage message = Add<PanelMessage>(panel);
		panel.SetActive(false);
		message.transform.position = new Vector3(50, 100, 0);
		message.Show("не готово");
		Assert.True(panel.activeSelf);
		Assert.Equal("не готово", txt.TextRus);
		// The panel stays up at 2.9 s and is hidden by 3.1 s.
		Engine.RunSeconds(2.9f);
		Assert.True(panel.activeSelf);
		Engine.RunSeconds(0.2f);
		Assert.False(panel.activeSelf);
	}
}
