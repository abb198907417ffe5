using UnityEngine;

/// <summary>
/// A message bubble: Show puts the text in its "txt" child and shows it for showTime seconds.
/// </summary>
public class PanelMessage : ObjBase
{
	public float showTime = 3.0f;

	private float hideTime = -1;

	public void Show(string text)
	{
		gameObject.SetActive(true);
		MenuClass.SetText(gameObject, "txt", text);
		hideTime = Time.time + showTime;
	}

	void Update()
	{
		if (hideTime >= 0 && Time.time >= hideTime)
		{
			hideTime = -1;
			gameObject.SetActive(false);
		}
	}
}
