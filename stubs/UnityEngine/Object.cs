// Stand-in for the Unity engine (UnityEngine): Object, Component, Behaviour, MonoBehaviour, attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		int m_InstanceId = ++s_NextId;
		string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }

		public int GetInstanceID() { return m_InstanceId; }

		/// <summary>
		/// The short type name is used in this stub, so a GameObject prints as "Player
		/// (GameObject)"; Unity writes the namespace too, as in "Player (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, true, position, rotation);
		}

		public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }

		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null) && target is Component) go = ((Component)target).gameObject;
			if (!ReferenceEquals(go, null)) go.transform.root.gameObject.m_DontDestroy = true;
		}

		internal Object ShallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceId = ++s_NextId;
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		internal override string GetName() { return ReferenceEquals(m_GameObject, null) ? "" : m_GameObject.name; }
		internal override void SetName(string value) { if (!ReferenceEquals(m_GameObject, null)) m_GameObject.name = value; }

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(); }

		// Copies engine-side state when a hierarchy is cloned (scripts copy their serialized fields instead).
		internal virtual void CopyFrom(Component source, Cloner cloner) { }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (!ReferenceEquals(mb, null)) Engine.RefreshEnabled(mb);
			}
		}

		internal override void CopyFrom(Component source, Cloner cloner) { m_Enabled = ((Behaviour)source).m_Enabled; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_Live;          // OnEnable ran and OnDisable did not since
		internal Engine.Messages m_Messages;

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
		public void CancelInvoke() { Engine.CancelInvokes(this); }
		public bool IsInvoking() { return Engine.HasInvokes(this); }
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour m_Owner;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal int m_ResumeFrame;
		internal double m_ResumeTime;
		internal object m_WaitFor;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		/// <summary>
		/// This stub takes one required type only, and AddComponent adds just that one; Unity's
		/// RequireComponent also has constructors taking two or three types and adds each of them.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
