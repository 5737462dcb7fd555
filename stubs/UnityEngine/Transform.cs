// Stand-in for the game engine (not the engine's code): Transform — hierarchy, local and world pose, point and
// direction conversion, Translate/Rotate/LookAt, Find.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return _parent; }
			set
			{
				if ((object)value == _parent) return;
				for (Transform t = value; (object)t != null; t = t._parent)
					if (t == this) { Debug.LogError("Can't make '" + name + "' a child of itself or of its own child"); return; }
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParentRaw(value);
				position = p;
				rotation = r;
				localScale = (object)value == null ? s : Div(s, value.lossyScale);
				Engine.RefreshTree(this);
			}
		}
		internal void SetParentRaw(Transform p)
		{
			if ((object)_parent != null) _parent.children.Remove(this);
			_parent = p;
			if ((object)p != null) p.children.Add(this);
		}

		public Transform root { get { Transform t = this; while ((object)t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return children.Count; } }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}

		public Vector3 position
		{
			get { return (object)_parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return (object)_parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return (object)_parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		/// <summary>
		/// This stub has only a getter; Unity's eulerAngles can also be set.
		/// </summary>
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return (object)_parent == null ? m : _parent.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Div(Vector3.one, localScale))
					* Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(localRotation), Vector3.one)
					* Matrix4x4.TRS(-localPosition, Quaternion.identity, Vector3.one);
				return (object)_parent == null ? m : m * _parent.worldToLocalMatrix;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localRotation * Vector3.Scale(localScale, p) + localPosition;
			return (object)_parent == null ? v : _parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)_parent != null) p = _parent.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		/// <summary>
		/// relativeTo is ignored, so the move is always along this transform's own axes. Unity
		/// moves along world axes for Space.World.
		/// </summary>
		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += TransformDirection(translation);
		}
		/// <summary>
		/// relativeTo is ignored here too, so the turn is always about local axes. Unity turns
		/// about world axes for Space.World.
		/// </summary>
		public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self) { Turn(Quaternion.Euler(eulerAngles)); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		void Turn(Quaternion q)
		{
			localRotation = Quaternion.Normalize(localRotation * q);
		}
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}
}
