using System;
using UnityEngine;

/// <summary>
/// Flies a copy of an object to a target over time, scaling it to scale times its size; on arrival
/// the copy is deleted and onComplete gets param. Without a target the copy scales where it stands.
/// With hideSource the object itself is hidden as its copy leaves.
/// </summary>
public class FlyToTarget : MonoBehaviour
{
	private GameObject target;
	private float time;
	private Action<object> onComplete;
	private object param;
	private float scale;

	private float startTime;
	private Vector3 startPos;
	private Vector3 startScale;

	public static void GoTo(GameObject obj, GameObject target, float time, Action<object> onComplete, object param, float scale, bool hideSource = false)
	{
		GameObject copy = Instantiate(obj, obj.transform.position, obj.transform.rotation) as GameObject;
		copy.transform.parent = obj.transform.parent;
		copy.transform.position = obj.transform.position;
		copy.transform.localScale = obj.transform.localScale;
		copy.SetActive(true);
		FlyToTarget fly = copy.AddComponent<FlyToTarget>();
		fly.target = target;
		fly.time = time;
		fly.onComplete = onComplete;
		fly.param = param;
		fly.scale = scale;
		fly.startTime = Time.time;
		fly.startPos = copy.transform.position;
		fly.startScale = copy.transform.localScale;
		if (hideSource)
			obj.SetActive(false);
	}

	void Update()
	{
		float p = time > 0 ? Mathf.Min(1, (Time.time - startTime) / time) : 1;
		if (target != null)
			transform.position = startPos + (target.transform.position - startPos) * p;
		transform.localScale = startScale * (1 + (scale - 1) * p);
		if (p >= 1)
		{
			ObjBase.Delete(gameObject);
			if (onComplete != null)
				onComplete(param);
		}
	}
}
