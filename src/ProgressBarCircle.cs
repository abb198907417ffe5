/*
 * Shows the count through a "_Cutoff" float on the material of a child found by name, and can also
 * write a caption to an ObjectText child. init runs from Awake and sets ready, so the setters
 * redraw at once. The string overloads let callers show text other than the number.
 */
using UnityEngine;

public class ProgressBarCircle : ProgressBar 
{
	public string circleName = "circle";
	public string txtName = "txt";


	private GameObject circle;
	private ObjectText txt;

	void Awake()
	{
		init ();
	}

	void Start()
	{
		if (!ready) 
		{
			init();
		}

		ready = true;
	}

	private void init()
	{
		circle = findWithNameDeep (circleName);

		GameObject goTxt = findWithNameDeep (txtName);
		if(goTxt != null)
		{
			txt = goTxt.GetComponent<ObjectText>();
		}
		
		ready = true;
	}

	public void SetCount(int count, string strCount)
	{
		currCount = count;
		if (!ready) 
		{
			init();
		}

		Redraw (count, strCount, invertedScale);
	}

	protected override void Redraw(float count, bool invert)
	{
		UnityEngine.Debug.Log ("--- " + count);

		Redraw (count, count.ToString(), invert);
	}

	protected void Redraw(float count, string strCount, bool invert)
	{
		// Inverted shows the remainder: maxCount 10 and count 3 give n = 7 and a cutoff of 0.7.
		int n = Mathf.RoundToInt (count);
		if (invert) 
		{
			n = Mathf.RoundToInt(maxCount - count);
		}

		// The value is never below 0.02, so a zero count still passes a small cutoff.
		float k = Mathf.Max (0.02f, n / (float)maxCount);

		circle.GetComponent<Renderer>().material.SetFloat ("_Cutoff", k);

		if (txt != null) 
		{
			txt.setTextAll (strCount);
			txt.redraw();
		}
	}

	public void Init(int maxCount, int count, string strCount)
	{
		if (maxCount > 0)
		{
			this.maxCount = maxCount;
			currCount = count;
		}
		
		if (ready)
		{
			Redraw (count, strCount, invertedScale);
		}
	}



}
