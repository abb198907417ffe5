/*
 * Checks the layout helpers against the screen and camera: ObjectFitToScreen resizes sprites and
 * scales plain objects to the screen width, and ObjectUpperBanner pins an object to the camera's
 * bottom edge.
 */
using UnityEngine;
using Xunit;

public class LayoutTests : MotionScene
{
	[Fact]
	public void FitToScreenStretchesSpritesAndObjectsToTheScreen()
	{
		// At 1366 wide against the 1024 by 768 layout, the sprite grows to 1366 by 768. The sky
		// keeps its height because fitY is off. The frame's x scale becomes 2 × 1366 / 1024 ≈
		// 2.668.
		Screen.width = 1366;
		GameObject bg = Obj("bg");
		Sprite2D sprite = bg.AddComponent<Sprite2D>();
		sprite.setSize(new Vector2(1024, 768));
		Add<ObjectFitToScreen>(bg);
		GameObject sky = Obj("sky");
		SpriteTextureMap2D map = sky.AddComponent<SpriteTextureMap2D>();
		map.setSize(new Vector2(100, 50));
		Add<ObjectFitToScreen>(sky, f => f.fitY = false);
		GameObject frame = Obj("frame");
		frame.transform.localScale = new Vector3(2, 1, 1);
		Add<ObjectFitToScreen>(frame);
		Engine.Frame();
		Assert.Equal(new Vector2(1366, 768), sprite.getSize());
		Assert.Equal(new Vector2(1366, 50), map.getSize());
		Near(new Vector3(2 * 1366 / 1024f, 1, 1), frame.transform.localScale, 0.001f);
		// Going back to 1024 restores the original sizes, so the fit starts from the first size
		// and scale each frame rather than piling up.
		Screen.width = 1024;
		Engine.Frame();
		Assert.Equal(new Vector2(1024, 768), sprite.getSize());
		Near(new Vector3(2, 1, 1), frame.transform.localScale, 0.001f);
	}

	[Fact]
	public void UpperBannerKeepsItsObjectOnTheScreensBottomEdge()
	{
		GameObject bar = Obj("bottom-bar", 100, 0);
		Add<ObjectUpperBanner>(bar);
		Engine.Frame();
		// An orthographic size of 384 puts the bottom edge at y = -384; raising it to 500 moves
		// the banner to -500, keeping its x.
		Assert.Equal(new Vector3(100, -384, 0), bar.transform.localPosition);
		cam.GetComponent<Camera>().orthographicSize = 500;
		Engine.Frame();
		Near(new Vector3(100, -500, 0), bar.transform.localPosition, 0.01f);
	}
}
