/*
 * Queries LEVELS together with ACCOUNT's saved results and unlocks: which levels are free, how
 * next and previous move within a game type, which level comes first without a star, when a game
 * type opens, and how cutting and restoring the main levels changes lookups.
 */
using Xunit;

/// <summary>LEVELS with ACCOUNT: free and unlocked levels, next and previous, progress, open sets, the cut.</summary>
public class LevelsTests : SceneTest
{
	/// <summary>
	/// One star on each of the first `count` main levels.
	/// </summary>
	static void StarFirstMainLevels(int count)
	{
		for (int i = 0; i < count; i++) ACCOUNT.AddResults(LEVELS.GetLevel(GameType.MAIN, i).id, 1);
	}

	[Fact]
	public void FreeLevelsAreTheFirstAllowanceUntilAnAdUnlocksTheNext()
	{
		Assert.True(LEVELS.IsFreeLevel("scene-2A"));
		Assert.False(LEVELS.IsFreeLevel("scene-3"));
		Assert.True(LEVELS.IsFreeLevel("scene-tetris-5"));

		// After the two unlock calls and a reload from storage, the count reads 10: scene-5
		// becomes free and scene-5A does not. A later call with 99 still leaves scene-5A not free.
		ACCOUNT.UpdateLevelsUnlocked(6);
		ACCOUNT.UpdateLevelsUnlocked(1);
		ReloadAccount();

		Assert.Equal(10, ACCOUNT.GetLevelsUnlocked());
		Assert.True(LEVELS.IsFreeLevel("scene-5"));
		Assert.False(LEVELS.IsFreeLevel("scene-5A"));
		ACCOUNT.UpdateLevelsUnlocked(99);
		Assert.False(LEVELS.IsFreeLevel("scene-5A"));
	}

	[Fact]
	public void NextAndPreviousStayWithinTheirSet()
	{
		Assert.Equal("scene-1", LEVELS.GetNextLevel("scene-0A").id);
		Assert.Null(LEVELS.GetNextLevel("scene-12"));
		Assert.Equal("scene-memory-2", LEVELS.GetNextLevel("scene-memory-1").id);
		Assert.Equal("scene-0A", LEVELS.GetPreviousLevel("scene-1").id);
		Assert.Null(LEVELS.GetPreviousLevel("scene-puzzle-1"));
		Assert.Equal(GameType.PUZZLE, LEVELS.GetGameType("scene-puzzle-1"));
		Assert.Equal(0, LEVELS.GetLevelIndex("scene-puzzle-1"));
	}

	[Fact]
	public void FirstLevelWithoutAStarIgnoresFailsAndCountsGaps()
	{
		// This is the index of the first main level without a star. The fail on scene-1 does not
		// count as a star, and scene-1A's stars beyond that gap do not move it. With all 24
		// starred it becomes -1.
		Assert.Equal(0, LEVELS.GetLastLevelIndex(GameType.MAIN));
		ACCOUNT.AddResults("scene-0A", 3);
		ACCOUNT.AddResults("scene-1", 0);
		ACCOUNT.AddResults("scene-1A", 2);
		Assert.Equal(1, LEVELS.GetLastLevelIndex(GameType.MAIN));
		StarFirstMainLevels(24);
		Assert.Equal(-1, LEVELS.GetLastLevelIndex(GameType.MAIN));
		Assert.Equal(0, LEVELS.GetLastLevelIndex(GameType.TETRIS));
	}

	[Theory]
	[InlineData(0, false)]
	[InlineData(7, false)]
	[InlineData(8, true)]
	public void TetrisOpensOnceEightMainLevelsHaveStars(int starred, bool tetris)
	{
		// Tetris needs stars on eight main levels. Main is always open here, and puzzle and memory
		// stay closed in every case.
		StarFirstMainLevels(starred);
		Assert.True(LEVELS.IsGameTypeAvailable(GameType.MAIN));
		Assert.Equal(tetris, LEVELS.IsGameTypeAvailable(GameType.TETRIS));
		Assert.False(LEVELS.IsGameTypeAvailable(GameType.PUZZLE));
		Assert.False(LEVELS.IsGameTypeAvailable(GameType.MEMORY));
	}

	[Fact]
	public void CutLevelsHidesTheMainLevelsPastTheLargestAllowanceUntilRestored()
	{
		// The default cut ends the main levels at scene-5, so lookups, visual lookups and next all
		// stop there, while tetris is untouched. Stars on the first 10 main levels then leave none
		// without a star, so the cut set holds 10.
		LEVELS.CutLevels();

		Assert.Equal("scene-5", LEVELS.GetLevel("scene-5").id);
		Assert.Null(LEVELS.GetLevel("scene-5A"));
		Assert.Null(LEVELS.GetLevelByVisual("scene-5A"));
		Assert.Null(LEVELS.GetNextLevel("scene-5"));
		Assert.Equal("scene-tetris-2", LEVELS.GetNextLevel("scene-tetris-1").id);
		Assert.Equal(GameType.TETRIS, LEVELS.GetGameType("scene-tetris-1"));
		StarFirstMainLevels(10);
		Assert.Equal(-1, LEVELS.GetLastLevelIndex(GameType.MAIN));

		// A cut to 5 followed by a cut to 8 still hides scene-4A, so a later, larger cut does not
		// bring levels back. Only RestoreLevels does, after which scene-11 is again the first main
		// level without a star.
		LEVELS.CutLevels(5);
		LEVELS.CutLevels(8);
		Assert.Equal("scene-4", LEVELS.GetLevel("scene-4").id);
		Assert.Null(LEVELS.GetLevel("scene-4A"));
		LEVELS.RestoreLevels();
		Assert.Equal("scene-5A", LEVELS.GetNextLevel("scene-5").id);
		Assert.Equal(10, LEVELS.GetLastLevelIndex(GameType.MAIN));
	}
}
