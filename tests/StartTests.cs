/*
 * Checks start-up. The loading screen, built from its txt, txt-percent and star children, ends by
 * loading main. The account survives a save and reload with its stars, fail streak and version.
 * Localized strings resolve per language, and an unknown key comes back as itself.
 */
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
	[Fact]
	public void LoadingScreenEndsInSceneMain()
	{
		GameObject screen = new GameObject("LOADING");
		Child(screen, "txt").AddComponent<ObjectText>();
		Child(screen, "txt-percent").AddComponent<ObjectText>();
		Child(screen, "star");
		screen.AddComponent<START>();
		// Child 0 is txt, the first child added.
		ObjectText txt = screen.transform.GetChild(0).GetComponent<ObjectText>();

		Engine.Frame();
		// After the first frame the star child is gone and txt shows the Russian loading text.
		Assert.Null(ObjBase.findWithNameDeep(screen, "star"));
		Assert.Equal("ЗАГРУЗКА...", txt.TextRus);
		Engine.Frames(100);

		Assert.Equal("main", Application.loadedLevelName);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AccountComesBackFromItsFileWithResultsAndVersion()
	{
		ACCOUNT.AddResults("scene-1", 2);
		ACCOUNT.AddResults("scene-2", 0);
		// Two failed results in a row make a fail streak of 2 for scene-2.
		ACCOUNT.AddResults("scene-2", 0);
		ACCOUNT.SetVersion(RecordAccount.Version.LITE);
		ACCOUNT.Save();

		ReloadAccount();

		Assert.Equal(2, ACCOUNT.GetStars("scene-1"));
		Assert.Equal(0, ACCOUNT.GetStars("scene-2"));
		Assert.Equal(2, ACCOUNT.GetFailsInRow("scene-2"));
		Assert.Equal(RecordAccount.Version.LITE, ACCOUNT.GetVersion());
		Assert.DoesNotContain("scene-1", System.IO.File.ReadAllText("0-account.xml"));
	}

	[Fact]
	public void LocalizedStringInEachLanguageAndUnknownKeyAsItself()
	{
		Assert.Equal("ЗАГРУЗКА...", RecordLocalization.getStringLoc("loading").getString());
		PUBLIC.language = Language.English;
		Assert.Equal("LOADING...", RecordLocalization.getStringLoc("loading").getString());
		Assert.Equal("no-such-key", RecordLocalization.getStringLoc("no-such-key").getString());
	}
}
