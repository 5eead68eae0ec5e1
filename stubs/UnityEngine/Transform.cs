// Stand-in of the Unity engine (the host; not rebuilt): Transform, with a true parent-child matrix
// (a child of an object scaled (1, len, 1) lands where Unity puts it).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		//setting the parent keeps the world position, rotation and scale
		public Transform parent { get { return parentT; } set { SetParent(value, true); } }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			attach(newParent);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = newParent is null ? Vector3.one : newParent.lossyScale;
				localScl = new Vector3(divide(scale.x, ps.x), divide(scale.y, ps.y), divide(scale.z, ps.z));
			}
			gameObject.awakeTree();
		}

		static float divide(float a, float b) { return b == 0 ? a : a / b; }

		internal void attach(Transform newParent)
		{
			if (!(parentT is null)) parentT.children.Remove(this);
			parentT = newParent;
			if (!(newParent is null)) newParent.children.Add(this);
		}

		internal Matrix localToWorld {
			get {
				Matrix local = Matrix.TRS(localPos, localRot, localScl);
				return parentT is null ? local : parentT.localToWorld * local;
			}
		}

		public Vector3 position {
			get { return parentT is null ? localPos : parentT.localToWorld.MultiplyPoint(localPos); }
			set { localPos = parentT is null ? value : parentT.localToWorld.inverse.MultiplyPoint(value); }
		}

		public Quaternion rotation {
			get { return parentT is null ? localRot : parentT.rotation * localRot; }
			set { localRot = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		/// <summary>
		/// This is the plain product of local scales, with rotation ignored. Unity takes the lossy
		/// scale from the world matrix, so the two differ under a rotated, unevenly scaled parent.
		/// </summary>
		public Vector3 lossyScale { get { return parentT is null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); } }

		public void Rotate(float xAngle, float yAngle, float zAngle) { localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public Vector3 InverseTransformPoint(Vector3 point) { return localToWorld.inverse.MultiplyPoint(point); }
	}

	//affine matrix: the world axes of x, y and z (scaled) and the translation
	internal struct Matrix
	{
		public Vector3 c0, c1, c2, t;

		public static Matrix TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			return new Matrix { c0 = q * new Vector3(s.x, 0, 0), c1 = q * new Vector3(0, s.y, 0), c2 = q * new Vector3(0, 0, s.z), t = pos };
		}

		public Vector3 MultiplyVector(Vector3 v) { return c0 * v.x + c1 * v.y + c2 * v.z; }

		public Vector3 MultiplyPoint(Vector3 v) { return MultiplyVector(v) + t; }

		public static Matrix operator *(Matrix a, Matrix b)
		{
			return new Matrix { c0 = a.MultiplyVector(b.c0), c1 = a.MultiplyVector(b.c1), c2 = a.MultiplyVector(b.c2), t = a.MultiplyPoint(b.t) };
		}

		public Matrix inverse {
			get {
				Vector3 r0 = Vector3.Cross(c1, c2), r1 = Vector3.Cross(c2, c0), r2 = Vector3.Cross(c0, c1);
				float det = Vector3.Dot(c0, r0);
				if (det == 0) return new Matrix();
				r0 /= det; r1 /= det; r2 /= det;
				Matrix inv = new Matrix { c0 = new Vector3(r0.x, r1.x, r2.x), c1 = new Vector3(r0.y, r1.y, r2.y), c2 = new Vector3(r0.z, r1.z, r2.z) };
				inv.t = -inv.MultiplyVector(t);
				return inv;
			}
		}
	}
}
