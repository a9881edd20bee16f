// Stand-in for the Unity engine (UnityEngine): Transform (local values stored, world values computed through the parents).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = ReferenceEquals(m_Parent, null) ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = ReferenceEquals(m_Parent, null) ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			// Multiplies the scales component by component and ignores parent rotation, unlike
			// Unity, whose lossyScale accounts for rotated, non-uniformly scaled parents.
			get { return ReferenceEquals(m_Parent, null) ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return ReferenceEquals(m_Parent, null) ? local : m_Parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = ReferenceEquals(m_Parent, null) ? p : m_Parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		// Setting the parent keeps the world position, rotation and (roughly) scale; null makes it a root.
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (ReferenceEquals(value, m_Parent)) return;
				for (Transform t = value; !ReferenceEquals(t, null); t = t.m_Parent)
				{
					if (ReferenceEquals(t, this)) { Debug.LogError("Cannot parent a transform under its own child"); return; }
				}
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				bool wasPrefab = m_GameObject.IsPrefab;
				SetParentRaw(value);
				position = pos;
				rotation = rot;
				Vector3 ps = ReferenceEquals(m_Parent, null) ? Vector3.one : m_Parent.lossyScale;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				Engine.PrefabStateChanged(m_GameObject, wasPrefab);
			}
		}

		internal void SetParentRaw(Transform value)
		{
			if (!ReferenceEquals(m_Parent, null)) m_Parent.m_Children.Remove(this);
			m_Parent = value;
			if (!ReferenceEquals(value, null)) value.m_Children.Add(this);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (!ReferenceEquals(t.m_Parent, null)) t = t.m_Parent;
				return t;
			}
		}



		// Direct child by name; "a/b" walks down the path.
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.m_GameObject.name == part) { found = child; break; }
				}
				if (ReferenceEquals(found, null)) return null;
				current = found;
			}
			return current;
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
		}

		internal override void CopyFrom(Component source, Cloner cloner)
		{
			Transform s = (Transform)source;
			m_LocalPosition = s.m_LocalPosition;
			m_LocalRotation = s.m_LocalRotation;
			m_LocalScale = s.m_LocalScale;
		}
	}
}
