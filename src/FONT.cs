using UnityEngine;

/// <summary>
/// Bitmap-font text: a text becomes an object whose children are one atlas sprite a character,
/// laid out on lines and aligned around the object's origin. Glyphs are drawn at a base size of
/// 100 and scaled to the size asked for.
/// </summary>
public static class FONT
{
	public enum FontType
	{
		BASE,
		NONE,
		GLOW_WHITE
	};

	public enum Align
	{
		CENTER,
		LEFT,
		RIGHT
	};

	public enum VAlign
	{
		TOP,
		MIDDLE,
		BOTTOM
	};

	private const int SIZE_BASE = 100;

	/// <summary>
	/// The material, and so the atlas, of each font type.
	/// </summary>
	private static string getMaterialName(FontType fontType)
	{
		switch (fontType)
		{
		case FontType.GLOW_WHITE:
			return "font-glow-white";
		default:
			return "font";
		}
	}

	/// <summary>
	/// The atlas frame of a character, by its code: 'A' is "char-65.png".
	/// </summary>
	public static string getPicName(char c)
	{
		return "char-" + (int)c + ".png";
	}

	/// <summary>
	/// The space of the base font at this size: the size of its 'I'.
	/// </summary>
	public static Vector2 getSpaceSize(int size)
	{
		TextureMapItem item = ResourceManager.getAtlas(getMaterialName(FontType.BASE)).getItem(getPicName('I'));
		if (item == null)
			return Vector2.zero;
		return item.spriteSize * ((float)size / SIZE_BASE);
	}

	public static GameObject getText(int size, FontType fontType, Align align, VAlign valign, string text)
	{
		string materialName = getMaterialName(fontType);
		return getText(size, materialName, materialName, align, valign, SIZE_BASE, text);
	}

	/// <summary>
	/// Lines split on '\n' stack downward. A space advances by the width of 'I'; a character missing
	/// from the atlas gives a blank glyph of size zero. Horizontally a line
	/// is centred on the origin, starts at it (LEFT) or ends at it (RIGHT); vertically the block
	/// hangs below the origin (TOP), is centred on it, or stands on it (BOTTOM).
	/// </summary>
	public static GameObject getText(int size, string materialName, string textureName, Align align, VAlign valign, int sizeBase, string text)
	{
		GameObject textObj = new GameObject("text");
		TextureMapPlist atlas = ResourceManager.getAtlas(materialName);
		float scale = (float)size / sizeBase;
		TextureMapItem space = atlas.getItem(getPicName('I'));
		float spaceWidth = space != null ? space.spriteSize.x * scale : 0;
		float lineHeight = space != null ? space.spriteSize.y * scale : 0;

		string[] lines = (text != null ? text : string.Empty).Split('\n');
		float blockHeight = lineHeight * lines.Length;
		float top = 0;
		if (valign == VAlign.MIDDLE)
			top = blockHeight / 2;
		else if (valign == VAlign.BOTTOM)
			top = blockHeight;

		for (int n = 0; n < lines.Length; n++)
		{
			string line = lines[n];
			float lineWidth = 0;
			foreach (char c in line)
			{
				TextureMapItem item = atlas.getItem(getPicName(c));
				lineWidth += c == ' ' ? spaceWidth : (item != null ? item.spriteSize.x * scale : 0);
			}
			float x = 0;
			if (align == Align.CENTER)
				x = -lineWidth / 2;
			else if (align == Align.RIGHT)
				x = -lineWidth;
			float y = top - lineHeight * n - lineHeight / 2;

			foreach (char c in line)
			{
				if (c == ' ')
				{
					x += spaceWidth;
					continue;
				}
				TextureMapItem item = atlas.getItem(getPicName(c));
				Vector2 glyphSize = item != null ? item.spriteSize * scale : Vector2.zero;
				GameObject glyph = ResourceManager.createSprite(materialName, getPicName(c), "char-" + c);
				glyph.GetComponent<SpriteTextureMap2D>().setSize(glyphSize);
				glyph.transform.parent = textObj.transform;
				glyph.transform.localPosition = new Vector3(x + glyphSize.x / 2, y, 0);
				x += glyphSize.x;
			}
		}
		return textObj;
	}
}
