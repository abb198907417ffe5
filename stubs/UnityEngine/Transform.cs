// Stand-in for the Unity engine's Transform: the hierarchy in child order, local and world position, rotation
// and scale with Unity's maths, and the point and direction conversions the project calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 lp = Vector3.zero;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = Quaternion.Normalized(value); } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }

		public Vector3 position
		{
			get { return parentTransform == null ? lp : parentTransform.localToWorldMatrix.MultiplyPoint3x4(lp); }
			set { lp = parentTransform == null ? value : parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? lr : parentTransform.rotation * lr; }
			set { lr = Quaternion.Normalized(parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value); }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		/// <summary>
		/// The stub multiplies local scales down the parent chain and ignores rotation, unlike
		/// Unity's lossyScale, which comes from the world matrix and differs under rotated,
		/// unevenly scaled parents; SetParent keeps world scale only in this sense.
		/// </summary>
		internal Vector3 lossyScale { get { return parentTransform == null ? ls : Vector3.Scale(parentTransform.lossyScale, ls); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls);
				return parentTransform == null ? m : parentTransform.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }

		public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		/// <summary>The world position, rotation and scale are kept, as Unity does.</summary>
		public void SetParent(Transform newParent)
		{
			if (newParent == parentTransform) return;
			for (Transform t = newParent; t != null; t = t.parentTransform)
			{
				if (t == this) return;
			}
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			position = wp;
			rotation = wr;
			if (newParent != null)
			{
				Vector3 ps = newParent.lossyScale;
				ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			else
			{
				ls = ws;
			}
			Engine.Reparented(gameObject);
		}

		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformVector(Vector3 v) { return localToWorldMatrix.MultiplyVector(v); }

		public void Rotate(Vector3 eulers) { localRotation = lr * Quaternion.Euler(eulers); }
		public void Rotate(Vector3 axis, float angle) { localRotation = lr * Quaternion.AngleAxis(angle, axis); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, Vector3.up);
		}
	}
}
