using UnityEngine;

/// <summary>
/// A quad sprite showing the TextureCoords rect of its material's texture at Size, in pixels.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class Sprite2D : MonoBehaviour
{
	[SerializeField]
	private Vector2 size;
	[SerializeField]
	private Rect textureCoords;

	private float alfa = 1;

	public Rect TextureCoords
	{
		get { return textureCoords; }
		set { textureCoords = value; }
	}

	public Vector2 Size
	{
		get { return size; }
	}

	/// <summary>
	/// The quad shows the current TextureCoords; with nothing drawn here only the values are kept.
	/// </summary>
	public void UpdateMesh()
	{
		if (size == Vector2.zero)
			size = new Vector2(textureCoords.width, textureCoords.height);
	}

	public void Redraw()
	{
		UpdateMesh();
		setAlfa(getAlfa());
	}

	public Vector2 getSize()
	{
		return size;
	}

	public void setSize(Vector2 size)
	{
		this.size = size;
		UpdateMesh();
	}

	public float getAlfa()
	{
		Renderer r = GetComponent<Renderer>();
		if (r != null && r.sharedMaterial != null)
			return r.material.color.a;
		return alfa;
	}

	public void setAlfa(float a)
	{
		alfa = a;
		Renderer r = GetComponent<Renderer>();
		if (r != null && r.sharedMaterial != null)
		{
			Color c = r.material.color;
			c.a = a;
			r.material.color = c;
		}
	}
}
