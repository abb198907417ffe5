using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One frame of a plist atlas: where it lies in the texture, its size and its offset. Reads the
/// TexturePacker keys textureRect, spriteSize and spriteOffset, or the older frame and offset.
/// </summary>
public class TextureMapItem
{
	public Rect textureRect;
	public Vector2 spriteSize;
	public Vector2 spriteOffset;

	public TextureMapItem(){ }

	public void init(string frameName, Hashtable frameData)
	{
		float[] rect = parseNumbers(frameData["textureRect"] ?? frameData["frame"]);
		if (rect.Length == 4)
			textureRect = new Rect(rect[0], rect[1], rect[2], rect[3]);
		float[] size = parseNumbers(frameData["spriteSize"]);
		spriteSize = size.Length == 2 ? new Vector2(size[0], size[1]) : new Vector2(textureRect.width, textureRect.height);
		float[] offset = parseNumbers(frameData["spriteOffset"] ?? frameData["offset"]);
		if (offset.Length == 2)
			spriteOffset = new Vector2(offset[0], offset[1]);
	}

	/// <summary>
	/// The numbers of a plist value such as "{{2,4},{64,32}}" or "{-1,3}".
	/// </summary>
	private static float[] parseNumbers(object value)
	{
		string str = value as string;
		if (str == null)
			return new float[0];
		string[] parts = str.Replace("{", "").Replace("}", "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		float[] numbers = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++)
			numbers[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
		return numbers;
	}
}
