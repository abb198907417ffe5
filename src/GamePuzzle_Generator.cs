/*
 * Cuts the source sprite's texture into an x_count by y_count grid of size-sized sprites, lays
 * them out centred under this object, then sets isReady and calls onComplete, which must be
 * assigned before Start runs.
 */
using UnityEngine;

public class GamePuzzle_Generator : MonoBehaviour
{
	public Sprite source;
	public Vector2 size;
	public int x_count;
	public int y_count;

	bool isReady;

	public System.Action onComplete;

	void Start()
	{
		for (int x = 0; x < x_count; ++x)
		{
			for (int y = 0; y < y_count; ++y)
			{
				// Texture rects are centred on the texture: a 200x100 texture with size 50x50,
				// x_count 4 and y_count 2 gives x 0..150 and y 0..50 pixels.
				float dX = x * size.x - x_count * size.x / 2;
				float dY = y * size.y - y_count * size.y / 2;
				Vector2 dB = new Vector2(dX, dY);
				SpriteRenderer item = CreateItem(size, dB, source.texture);
				item.transform.SetParent(transform);
				// Positions such as -75, -25, 25, 75 for four 50-wide pieces; 1 pixel per unit in
				// CreateItem makes each sprite span that spacing.
				dX = x * size.x - (x_count-1) * size.x / 2;
				dY = y * size.y - (y_count-1) * size.y / 2;
				item.transform.localPosition = new Vector3(dX, dY, 0);
				item.gameObject.name = "item-" + x + "-" + y;
			}
		}
		
		isReady = true;
		if (onComplete != null) onComplete();
	}

	SpriteRenderer CreateItem(Vector2 size, Vector2 place, Texture2D texture)
	{
		Vector2 dv = place + new Vector2(texture.width, texture.height)/2;
		Rect r = new Rect(dv, size);
	
		Sprite s = Sprite.Create(texture, r, new Vector2(0.5f, 0.5f), 1);
		SpriteRenderer ss = new GameObject().AddComponent<SpriteRenderer>();
		ss.sprite = s;
		return ss;
	}

	public bool IsReady() {
		return isReady;
	}
	

}
