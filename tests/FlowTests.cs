using UnityEngine;
using Xunit;

public class FlowTests : GameScene
{
	[Fact]
	public void WinSavesStarsOpensWinMenuAndNextOpensNextLevel()
	{
		GameObject scene = new GameObject("GAME");
		StartLevel<Game>("scene-0A", scene, g => g.messageToWin = "DONE");
		ObjBase.SendMessageUp("DONE");
		GameObject win = OpenedMenu("MENU-WIN");
		Assert.Equal(3, ACCOUNT.GetStars("scene-0A"));
		Tap(ObjBase.findWithNameDeep(win, "button-next"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "scene-1", 10));
		Assert.Empty(Engine.exceptions);
	}
}
