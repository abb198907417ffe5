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

		Engine.Frame();
		GameObject asked = System.Array.Find(items, i => "принеси " + i.name == informer.Text);
		GameObject other = System.Array.Find(items, i => i != asked);
		Vector3 home = other.transform.position;
		Drag(other, targets[System.Array.IndexOf(items, other)].transform.position);
		Engine.RunSeconds(0.5f);
		Assert.Equal(home, other.transform.position);
		Assert.True(other.activeSelf);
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
}
