// Stand-in for the Unity engine (UnityEngine): GameObject (Unity 3.x activation model: `active` is the object's own flag).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		internal bool m_IsPrefab;       // set on a prefab root; everything under it is prefab too
		internal bool m_DontDestroy;
		internal bool m_Dying;
		internal bool m_Pending;        // waiting for the end of a build to wake
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			m_IsPrefab = prefab;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.Register(this);
		}

		public Transform transform { get { return m_Transform; } }

		/// <summary>
		/// Any int is stored here, unlike Unity, which accepts only layers 0 to 31 and rejects
		/// others with an error.
		/// </summary>
		public int layer { get; set; }

		public bool active
		{
			get { return m_Active; }
			set
			{
				if (m_Active == value) return;
				m_Active = value;
				Engine.ActivationChanged(new List<GameObject> { this }, value);
			}
		}

		// True while the object takes part in the running scene (not destroyed, active, not a prefab).
		internal bool IsLive { get { return !m_Destroyed && m_Active && !IsPrefab; } }

		internal bool IsPrefab { get { return m_Transform.root.m_GameObject.m_IsPrefab; } }

		public void SetActiveRecursively(bool state)
		{
			List<GameObject> all = new List<GameObject>();
			Collect(all);
			foreach (GameObject go in all) go.m_Active = state;
			Engine.ActivationChanged(all, state);
		}

		internal void Collect(List<GameObject> into)
		{
			into.Add(this);
			foreach (Transform child in m_Transform.m_Children) child.m_GameObject.Collect(into);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			}
			if (componentType == typeof(Transform)) return m_Transform;
			Component c = (Component)Activator.CreateInstance(componentType, true);
			if (c is MonoBehaviour) Cloner.FillDefaults(c, componentType, 0);
			Attach(c);
			Engine.ComponentAdded(this, c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			Engine.TrackComponent(c);
		}

		/// <summary>
		/// The name is compared whole in this stub, so a name with slashes matches only an object
		/// whose name holds those slashes; Unity reads such a name as a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.s_Objects)
			{
				if (go.IsLive && go.name == name) return go;
			}
			return null;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && c is T) list.Add((T)c);
			}
			return list.ToArray();
		}

		// Depth first, self included; components of inactive objects are skipped (their children are still searched).
		public Component GetComponentInChildren(Type type)
		{
			if (m_Active)
			{
				Component c = GetComponent(type);
				if (c != null) return c;
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				Component c = child.m_GameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<GameObject> all = new List<GameObject>();
			Collect(all);
			List<T> list = new List<T>();
			foreach (GameObject go in all)
			{
				if (go.m_Active || includeInactive) list.AddRange(go.GetComponents<T>());
			}
			return list.ToArray();
		}
	}
}
