/*
 * Checks bitmap-font text layout, atlas sprites, frame animations and number sprites against tiny
 * atlases that the tests register. Frame writes one frame entry, and RegisterAtlas wraps entries
 * in a plist TextAsset and registers it together with a material. The constructor registers the
 * font atlas that every text test uses. Text builds an inactive ObjectText that the test
 * activates; Glyphs walks Tree to list each glyph sprite's width and offset, which the asserts
 * compare with worked layouts. The animation tests step the engine by frames or up to a Time.time
 * and read the width of the frame shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Bitmap-font text, atlas sprites, frame animations and number sprites, drawn from small plist
/// atlases that the tests register (the project ships no art).
/// </summary>
public class TextSpriteTests : SceneTest
{
	/// <summary>A TexturePacker frame: its rect in the texture, its size and offset.</summary>
	static string Frame(string name, float w, float h, float x = 0, float y = 0, float ox = 0, float oy = 0)
	{
		// Values use default number formatting, so whole numbers give strings such as {20,20} and
		// {{0,0},{20,20}}.
		return "<key>" + name + "</key><dict><key>spriteOffset</key><string>{" + ox + "," + oy + "}</string><key>spriteSize</key><string>{"
			+ w + "," + h + "}</string><key>textureRect</key><string>{{" + x + "," + y + "},{" + w + "," + h + "}}</string><key>textureRotated</key><false/></dict>";
	}

	/// <summary>The atlas plist under the material's name and the material under "materials/".</summary>
	static Material RegisterAtlas(string material, params string[] frames)
	{
		// Frames are placed inside the frames dict in the order given.
		Resources.Register(material, new TextAsset("<?xml version=\"1.0\"?><plist version=\"1.0\"><dict><key>frames</key><dict>"
			+ string.Concat(frames) + "</dict></dict></plist>"));
		Material mat = new Material();
		Resources.Register("materials/" + material, mat);
		return mat;
	}

	/// <summary>The base font at size 100: I 10 wide (the space), A 20, B 30, all 20 high.</summary>
	public TextSpriteTests()
	{
		RegisterAtlas("font", Frame("char-73.png", 10, 20), Frame("char-65.png", 20, 20), Frame("char-66.png", 30, 20));
	}

	/// <summary>A scene text at size 50 with its fields set before Awake, as a scene load does.</summary>
	static T Text<T>(string en, string ru, int width = -1, FONT.Align align = FONT.Align.CENTER, FONT.VAlign valign = FONT.VAlign.TOP) where T : ObjectText
	{
		GameObject go = new GameObject("txt");
		go.transform.position = new Vector3(100, 50, 0);
		// Kept inactive so the fields set below are in place before Awake lays out the glyphs.
		go.SetActive(false);
		T text = go.AddComponent<T>();
		text.setText(en, ru);
		text.setSize(50);
		text.setWidth(width);
		text.setAlign(align);
		text.setVAlign(valign);
		return text;
	}

	/// <summary>The glyphs of a text: their width and position from the text's origin.</summary>
	static List<Vector3> Glyphs(ObjectText text)
	{
		return Tree(text.gameObject).Select(g => g.GetComponent<SpriteTextureMap2D>()).Where(s => s != null).Select(s => new Vector3(s.getSize().x,
			s.transform.position.x - text.transform.position.x, s.transform.position.y - text.transform.position.y)).ToList();
	}

	/// <summary>The object and its descendants, depth first in child order.</summary>
	static IEnumerable<GameObject> Tree(GameObject go)
	{
		yield return go;
		for (int i = 0; i < go.transform.childCount; i++)
			foreach (GameObject g in Tree(go.transform.GetChild(i).gameObject)) yield return g;
	}

	[Fact]
	public void SceneTextIsOneGlyphACharacterAndIsDrawnAgainInTheNewLanguage()
	{
		ObjectText text = Text<ObjectText>("B", "AB A");
		text.gameObject.SetActive(true);
		Assert.Equal(new[] { new Vector3(10, -15, -5), new Vector3(15, -2.5f, -5), new Vector3(10, 15, -5) }, Glyphs(text));

		text.setAlpha(0.5f);
		Assert.All(Tree(text.gameObject).Skip(2), g => Assert.Equal(0.5f, g.GetComponent<Renderer>().material.color.a));
		// The shared font material keeps alpha 1, so setAlpha changed only the materials of the
		// renderers themselves.
		Assert.Equal(1f, ResourceManager.getMaterial("font").color.a);

		PUBLIC.language = Language.English;
		Engine.Frame();
		// The English B alone is 15 wide, centred at 0.
		Assert.Equal(new[] { new Vector3(15, 0, -5) }, Glyphs(text));
		Assert.Empty(Engine.exceptions);
	}

	[Theory]
	[InlineData(FONT.Align.CENTER, FONT.VAlign.TOP, -7.5f, -5, 0, -15)]
	[InlineData(FONT.Align.LEFT, FONT.VAlign.MIDDLE, 5, 5, 5, -5)]
	[InlineData(FONT.Align.RIGHT, FONT.VAlign.BOTTOM, -20, 15, -5, 5)]
	public void LinesAreAlignedAndTheBlockVerticallyAligned(FONT.Align align, FONT.VAlign valign, float x1, float y1, float x2, float y2)
	{
		ObjectText text = Text<ObjectText>("", "AB\nA", -1, align, valign);
		text.gameObject.SetActive(true);
		List<Vector3> glyphs = Glyphs(text);
		Assert.Equal(new Vector3(10, x1, y1), glyphs[0]);
		Assert.Equal(new Vector3(10, x2, y2), glyphs[2]);
	}

	[Fact]
	public void WrappedTextBreaksByWordsJustifiesFullLinesAndStacksParagraphs()
	{
		// "AB A" (35 of 43, above 80 %) is stretched to 43; "AB" stays 25 wide; "A" is the second paragraph.
		ObjectText text = Text<ObjectText>("", "AB A AB\\A", 43);
		text.gameObject.SetActive(true);
		// The 8 extra all go into the one space, widening it from 5 to 13. So on the 43-wide line
		// A spans -21.5..-11.5, B -11.5..3.5 and the last A 11.5..21.5. The centred AB sits on the
		// next line at y -15, and the lone A at y -25.
		Assert.Equal(new[] { new Vector3(10, -16.5f, -5), new Vector3(15, -4, -5), new Vector3(10, 16.5f, -5),
			new Vector3(10, -7.5f, -15), new Vector3(15, 5, -15), new Vector3(10, 0, -25) }, Glyphs(text));
	}

	[Fact]
	public void MaterialTextUsesItsOwnAtlasAndAMissingGlyphIsBlank()
	{
		Material red = RegisterAtlas("red", Frame("char-73.png", 8, 16), Frame("char-65.png", 16, 16));
		red.mainTexture = new Texture2D(64, 64);
		ObjectTextMaterial text = Text<ObjectTextMaterial>("", "AZ A", 100);
		text.FontMaterial = red;
		text.gameObject.SetActive(true);
		// At size 50 the red atlas gives A 8 and space 4, and the missing Z has width 0. AZ A is
		// 20 wide, -10..10, so the A centres are at -6 and 6 and the Z sits at -2. At 20 of 100
		// wide the line is not stretched.
		Assert.Equal(new[] { new Vector3(8, -6, -4), new Vector3(0, -2, -4), new Vector3(8, 6, -4) }, Glyphs(text));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void MenuSetsTextsPricesAndPicturesByChildName()
	{
		RegisterAtlas("interface", Frame("coin-ingame.png", 30, 30), Frame("coin-real.png", 40, 30), Frame("star-full.png", 50, 50));
		GameObject menu = new GameObject("MENU");
		GameObject price = Child(menu, "price");
		ResourceManager.createSprite("interface", "coin-ingame", "coin").transform.parent = price.transform;
		ObjectText txt = Child(price, "txt").AddComponent<ObjectText>();
		GameObject plain = Child(menu, "txt");

		// With real set to 2, the coin picture switches to coin-real (40 by 30) and the price text
		// shows 2.
		MenuClass.SetPrice(menu, "price", new Money() { real = 2, ingame = 5 });
		Assert.Equal(new Vector2(40, 30), ObjBase.findWithNameDeep(menu, "coin").GetComponent<SpriteTextureMap2D>().getSize());
		Assert.Equal("2", txt.TextRus);

		MenuClass.SetText(menu, "txt", "AB");
		Assert.Equal(2, Glyphs(txt).Count);
		// The ObjectText named txt under price takes AB as two glyphs, and the plain txt child
		// ends up inactive.
		Assert.False(plain.activeSelf);
		MenuClass.SetPicture(menu, "coin", "star-full.png");
		Assert.Equal(new Vector2(50, 50), ObjBase.findWithNameDeep(menu, "coin").GetComponent<SpriteTextureMap2D>().getSize());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AtlasFrameGivesTheSpriteItsSizeCoordinatesAndOffsetAndAMissingOneIsBlank()
	{
		// A frame at (64,128) in the texture, 40 by 30, with offset (2,-3).
		RegisterAtlas("interface", Frame("star-full.png", 40, 30, 64, 128, 2, -3));
		SpriteTextureMap2D star = ResourceManager.createSprite("interface", "star-full").GetComponent<SpriteTextureMap2D>();
		Assert.Equal(new Vector2(40, 30), star.getSize());
		Assert.Equal(new Rect(64, 128, 40, 30), star.TextureCoords);
		Assert.Equal(new Vector2(2, -3), star.getOffset());

		// A name not in the atlas, or an atlas never registered, leaves the sprite at size zero.
		star.setPictureName("star-none.png");
		Assert.Equal(Vector2.zero, star.getSize());
		Assert.Equal(Vector2.zero, ResourceManager.createSprite("no-atlas", "star-full").GetComponent<SpriteTextureMap2D>().getSize());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AnimationCadersStepSprite2DThroughTheFramesRowByRowAndWrap()
	{
		GameObject go = new GameObject("anim");
		Sprite2D sprite = go.AddComponent<Sprite2D>();
		sprite.TextureCoords = new Rect(0, 0, 64, 64);
		sprite.setSize(new Vector2(64, 64));
		AnimationCaders caders = go.AddComponent<AnimationCaders>();
		// Each step moves 64 plus a 2 gap: x runs 0, 66, 132, then wraps to the next row at y 66.
		// After cadersNumber 6 frames, the seventh is back at (0,0).
		caders.texSize = new Vector2(256, 256);
		caders.cadersNumber = 6;
		caders.speed = 50; // a frame a step of 0.02 s
		List<Vector2> shown = new List<Vector2>();
		for (int i = 0; i < 7; i++)
		{
			Engine.Frame();
			shown.Add(new Vector2(sprite.TextureCoords.x, sprite.TextureCoords.y));
		}
		// Three 64-wide frames and their 2-wide gaps fit in 256; a fourth would end at 262.
		Assert.Equal(new[] { new Vector2(0, 0), new Vector2(66, 0), new Vector2(132, 0), new Vector2(0, 66), new Vector2(66, 66), new Vector2(132, 66), new Vector2(0, 0) }, shown);
		// Stepping through the frames leaves the sprite's size at 64 by 64.
		Assert.Equal(new Vector2(64, 64), sprite.Size);
	}

	/// <summary>An object with an AnimatedSprite over frames fly0..fly2 (10, 11 and 12 wide).</summary>
	static AnimatedSprite Animated(GameObject go)
	{
		go.AddComponent<MeshRenderer>().sharedMaterial = RegisterAtlas("anim", Frame("fly0.png", 10, 10), Frame("fly1.png", 11, 10), Frame("fly2.png", 12, 10));
		go.AddComponent<SpriteTextureMap2D>();
		AnimatedSprite anim = go.AddComponent<AnimatedSprite>();
		anim.cadersName = "fly";
		anim.lastCader = 2;
		anim.lastCaderDelay = 0.3f;
		return anim;
	}

	static float Shown(GameObject go)
	{
		return go.GetComponent<SpriteTextureMap2D>().getSize().x;
	}

	/// <summary>
	/// Steps whole frames until Time.time reaches time, so it can overshoot by up to one frame.
	/// </summary>
	static void RunTo(float time)
	{
		while (Time.time < time) Engine.Frame();
	}

	[Fact]
	public void AnimatedSpriteShowsFramesHoldsTheLastAndItsObjectIsDestroyedAtTheEnd()
	{
		GameObject go = new GameObject("splash");
		go.SetActive(false);
		Animated(go).playOnAwake = true;
		go.AddComponent<ObjectDestroyOnFinish>();
		go.SetActive(true);
		List<float> shown = new List<float>();
		// Each sample time falls inside one frame: fly0, fly1, fly2, then fly2 still held during
		// the 0.3 second lastCaderDelay.
		foreach (float t in new[] { 0.05f, 0.17f, 0.27f, 0.47f })
		{
			RunTo(t);
			shown.Add(Shown(go));
		}
		Assert.Equal(new float[] { 10, 11, 12, 12 }, shown);
		RunTo(0.6f);
		// Compares with == because Unity's equality treats a destroyed object as null.
		Assert.True(go == null);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void LoopingSpriteStartsAgainUntilStopped()
	{
		AnimatedSprite anim = Animated(new GameObject("mouth"));
		anim.isLoop = true;
		anim.Play();
		// By 0.58 seconds the loop has come back round to fly0.
		RunTo(0.58f);
		Assert.Equal(10, Shown(anim.gameObject));
		Assert.True(anim.isPlaying());
		anim.Stop();
		Engine.Frames(30);
		Assert.False(anim.isPlaying());
		// Stop leaves the frame shown when it stopped, fly0.
		Assert.Equal(10, Shown(anim.gameObject));
	}

	[Fact]
	public void SlideShowPlaysTheSlideAndATapAfterItsEndShowsTheNext()
	{
		GameObject slide = Engine.NewPrefab("slide-a");
		Animated(slide);
		Resources.Register("slide-a", slide);
		Resources.Register("slide-b", Engine.NewPrefab("slide-b"));
		GameObject go = new GameObject("SLIDES");
		go.SetActive(false);
		ObjectSlideShow show = go.AddComponent<ObjectSlideShow>();
		show.slideNames = new[] { "slide-a", "slide-b" };
		show.playOnAwake = true;
		go.SetActive(true);
		RunTo(0.5f);
		AnimatedSprite playing = GameObject.Find("slide-a(Clone)").GetComponent<AnimatedSprite>();
		Assert.True(playing.isPlaying());
		// A tap while the slide is still playing keeps slide-a. Once the slide has ended, by 1
		// second, a tap replaces slide-a's clone with slide-b's.
		show.activateOnTap();
		Assert.NotNull(GameObject.Find("slide-a(Clone)"));

		RunTo(1);
		show.activateOnTap();
		Engine.Frame();
		Assert.Null(GameObject.Find("slide-a(Clone)"));
		Assert.NotNull(GameObject.Find("slide-b(Clone)"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void NumberIsOneDigitSpriteADigitOneSpriteWidthApart()
	{
		RegisterAtlas("interface", Frame("num-0.png", 20, 30), Frame("num-3.png", 21, 30), Frame("num-5.png", 22, 30));
		SpriteNumber2D number = ResourceManager.createSpriteNumber2D(305, "num-");
		number.transform.position = new Vector3(100, 0, 0);
		List<Vector2> digits = Tree(number.gameObject).Skip(1).Select(g => new Vector2(Shown(g), g.transform.position.x)).ToList();
		// 305 gives digits 3, 0 and 5 from x 100, each starting one width after the last: 100,
		// 100+21 = 121, 121+20 = 141.
		Assert.Equal(new[] { new Vector2(21, 100), new Vector2(20, 121), new Vector2(22, 141) }, digits);

		number.setValue(0);
		Assert.Equal(20, Shown(number.transform.GetChild(0).gameObject));
		// setValue(0) leaves a single digit child, and createNumberSpr(-1) returns null.
		Assert.Equal(2, Tree(number.gameObject).Count());
		Assert.Null(ResourceManager.createNumberSpr(-1));
	}
}
