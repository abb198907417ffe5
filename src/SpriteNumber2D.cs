using UnityEngine;

/// <summary>
/// A number drawn from digit sprites prefix+digit of the "interface" atlas, one digit a sprite width
/// apart, under this object.
/// </summary>
public class SpriteNumber2D : ResourceManager
{
	private string prefix = "num-";
	private GameObject digits;

	public void setPrefixName(string skinPrefix)
	{
		prefix = skinPrefix;
	}

	public void setValue(int n)
	{
		if (digits != null)
			ObjBase.Delete(digits);
		digits = createNumberSprExtra(n, prefix);
		if (digits != null)
		{
			digits.transform.position = transform.position;
			digits.transform.parent = transform;
		}
	}
}
