using UnityEngine;

/// <summary>
/// A quad sprite showing one frame of a plist atlas; the atlas is the one named after the
/// renderer's material. A missing atlas or frame gives a blank sprite of size zero.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class SpriteTextureMap2D : MonoBehaviour
{
	[SerializeField]
	private string pictureName;
	[SerializeField]
	private Vector2 size;
	[SerializeField]
	private Vector2 offset;
	[SerializeField]
	private Rect textureCoords;
	/// <summary>
	/// The pivot as a fraction of the size; the middle by default.
	/// </summary>
	[SerializeField]
	private Vector2 zeroOffset = new Vector2(0.5f, 0.5f);

	private float alpha = 1;

	/// <summary>
	/// The frame's rect in the atlas texture, in pixels.
	/// </summary>
	public Rect TextureCoords
	{
		get { return textureCoords; }
	}

	public TextureMapPlist getTexMap()
	{
		Renderer r = GetComponent<Renderer>();
		if (r == null || r.sharedMaterial == null)
			return null;
		return ResourceManager.getAtlas(r.sharedMaterial.name);
	}

	public void setPictureName(string frameName)
	{
		pictureName = frameName;
		Redraw();
	}

	/// <summary>
	/// Takes size, offset and texture coordinates from the atlas frame again.
	/// </summary>
	public void Redraw()
	{
		TextureMapPlist atlas = getTexMap();
		TextureMapItem item = atlas != null ? atlas.getItem(pictureName) : null;
		if (item != null)
		{
			size = item.spriteSize;
			offset = item.spriteOffset;
			textureCoords = item.textureRect;
		}
		else
		{
			size = Vector2.zero;
			offset = Vector2.zero;
			textureCoords = new Rect();
		}
	}

	public Vector2 getSize()
	{
		return size;
	}

	public void setSize(Vector2 size)
	{
		this.size = size;
	}

	public Vector2 getOffset()
	{
		return offset;
	}

	public void setZeroOffset(Vector2 pivotFraction)
	{
		zeroOffset = pivotFraction;
	}

	public void setAlpha(float a)
	{
		alpha = a;
		Renderer r = GetComponent<Renderer>();
		if (r != null && r.sharedMaterial != null)
		{
			Color c = r.material.color;
			c.a = a;
			r.material.color = c;
		}
	}

	/// <summary>
	/// The material's alpha, which fades change; the last alpha set when there is no material.
	/// </summary>
	public float getAlpha()
	{
		Renderer r = GetComponent<Renderer>();
		if (r != null && r.sharedMaterial != null)
			return r.material.color.a;
		return alpha;
	}
}
