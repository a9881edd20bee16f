// Stand-in for the Unity engine (UnityEngine): the player loop (lifecycle messages by name, coroutines, Invoke,
// trigger physics, level builds, destruction) and the hierarchy cloner behind Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable SYSLIB0050 // TypeAttributes.Serializable / IsNotSerialized mirror the engine's serializer rules

namespace UnityEngine
{
	internal static class Engine
	{
		// Engine messages of one script type (most-derived declaration, any visibility).
		internal sealed class Messages
		{
			/// <summary>
			/// Only these messages are looked up and sent; Unity also sends others such as
			/// OnTriggerStay and OnCollisionEnter, which scripts never receive here.
			/// </summary>
			public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy;
			public MethodInfo OnTriggerEnter, OnTriggerExit, OnApplicationPause, OnApplicationQuit;
		}

		sealed class InvokeEntry
		{
			public MonoBehaviour Target;
			public MethodInfo Method;
			public double Due;
			public int Frame;
			public bool Cancelled;
		}

		sealed class AsyncEntry
		{
			public AsyncOperation Operation;
			public string Level;
			public int Frame;
		}

		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		const double FixedStep = 0.02;

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly Dictionary<string, Action> s_Levels = new Dictionary<string, Action>();
		internal static bool s_Loading;
		internal static double s_Time;
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Collider> s_Colliders = new List<Collider>();
		static readonly List<Animation> s_Animations = new List<Animation>();
		static List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<GameObject> s_BuildPending = new List<GameObject>();
		static readonly List<AsyncEntry> s_Async = new List<AsyncEntry>();
		static HashSet<(Collider, Collider)> s_Contacts = new HashSet<(Collider, Collider)>();
		static readonly Dictionary<Type, Messages> s_MessageCache = new Dictionary<Type, Messages>();
		static readonly Dictionary<(Type, string), MethodInfo> s_InvokeCache = new Dictionary<(Type, string), MethodInfo>();
		static int s_BuildDepth;
		static bool s_InFrame;
		static bool s_Dirty;
		static double s_FixedTime;
		static double s_FixedAccum;

		internal static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Levels.Clear();
			s_Behaviours.Clear();
			s_Colliders.Clear();
			s_Animations.Clear();
			s_PendingStart.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			s_BuildPending.Clear();
			s_Async.Clear();
			s_Contacts.Clear();
			s_BuildDepth = 0;
			s_Loading = false;
			s_InFrame = false;
			s_Time = s_FixedTime = s_FixedAccum = 0;
			Time.s_Time = Time.s_FixedTime = Time.s_DeltaTime = 0f;
			Time.s_InFixed = false;
			Time.s_FrameCount = 0;
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type type, string name, Type[] args)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, Declared, null, args, null);
				if (m != null) return m;
			}
			return null;
		}

		static Messages GetMessages(Type type)
		{
			Messages m;
			if (s_MessageCache.TryGetValue(type, out m)) return m;
			Type[] none = Type.EmptyTypes;
			Type[] collider = new Type[] { typeof(Collider) };
			m = new Messages
			{
				Awake = FindMethod(type, "Awake", none),
				OnEnable = FindMethod(type, "OnEnable", none),
				Start = FindMethod(type, "Start", none),
				FixedUpdate = FindMethod(type, "FixedUpdate", none),
				Update = FindMethod(type, "Update", none),
				LateUpdate = FindMethod(type, "LateUpdate", none),
				OnDisable = FindMethod(type, "OnDisable", none),
				OnDestroy = FindMethod(type, "OnDestroy", none),
				OnTriggerEnter = FindMethod(type, "OnTriggerEnter", collider),
				OnTriggerExit = FindMethod(type, "OnTriggerExit", collider),
				OnApplicationPause = FindMethod(type, "OnApplicationPause", new Type[] { typeof(bool) }),
				OnApplicationQuit = FindMethod(type, "OnApplicationQuit", none),
			};
			s_MessageCache[type] = m;
			return m;
		}

		// Calls a script method; an exception is logged and the caller goes on.
		static object Call(MonoBehaviour mb, MethodInfo method, params object[] args)
		{
			if (method == null || mb.m_Destroyed) return null;
			try
			{
				return method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogError("Exception in " + mb.GetType().Name + "." + method.Name + " on '" + mb.name + "': " + e);
				return null;
			}
		}

		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_Awoken || !mb.m_GameObject.IsLive) continue;
				if (message == "OnApplicationPause") Call(mb, mb.m_Messages.OnApplicationPause, arg);
				else Call(mb, mb.m_Messages.OnApplicationQuit);
			}
		}

		// ---- registration and activation ----

		internal static void Register(GameObject go)
		{
			s_Objects.Add(go);
			if (s_BuildDepth > 0) MarkPending(go);
		}

		static void MarkPending(GameObject go)
		{
			if (go.m_Pending) return;
			go.m_Pending = true;
			s_BuildPending.Add(go);
		}

		internal static void TrackComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (!ReferenceEquals(mb, null))
			{
				mb.m_Messages = GetMessages(mb.GetType());
				s_Behaviours.Add(mb);
			}
			else if (c is Collider) s_Colliders.Add((Collider)c);
			else if (c is Animation) s_Animations.Add((Animation)c);
		}

		// A script added to a live object outside a build wakes at once (only that script).
		internal static void ComponentAdded(GameObject go, Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (ReferenceEquals(mb, null)) return;
			if (s_BuildDepth > 0) { MarkPending(go); return; }
			if (!go.IsLive) return;
			mb.m_Awoken = true;
			s_PendingStart.Add(mb);
			Call(mb, mb.m_Messages.Awake);
			RefreshEnabled(mb);
		}

		// Awake (once) on every script of the live objects, then OnEnable on the enabled ones; deferred while building.
		static void Wake(List<GameObject> objects)
		{
			if (s_BuildDepth > 0)
			{
				foreach (GameObject go in objects) MarkPending(go);
				return;
			}
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (ReferenceEquals(mb, null) || mb.m_Destroyed || mb.m_Awoken || !go.IsLive) continue;
					mb.m_Awoken = true;
					s_PendingStart.Add(mb);
					Call(mb, mb.m_Messages.Awake);
				}
			}
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (ReferenceEquals(mb, null) || mb.m_Destroyed || !mb.m_Awoken || mb.m_Live || !mb.m_Enabled || !go.IsLive) continue;
					mb.m_Live = true;
					Call(mb, mb.m_Messages.OnEnable);
				}
			}
		}

		// OnDisable to the object's scripts that are live
		static void DisableScripts(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (ReferenceEquals(mb, null) || !mb.m_Live) continue;
				mb.m_Live = false;
				Call(mb, mb.m_Messages.OnDisable);
			}
		}

		static void Deactivate(List<GameObject> objects)
		{
			HashSet<GameObject> set = new HashSet<GameObject>(objects);
			foreach (GameObject go in objects)
			{
				if (!go.IsLive) DisableScripts(go);
			}
			foreach (Coroutine co in s_Coroutines)
			{
				if (set.Contains(co.m_Owner.m_GameObject) && !co.m_Owner.m_GameObject.IsLive) co.m_Done = true;
			}
		}

		internal static void ActivationChanged(List<GameObject> objects, bool state)
		{
			if (state) Wake(objects);
			else Deactivate(objects);
		}

		internal static void PrefabStateChanged(GameObject go, bool wasPrefab)
		{
			bool isPrefab = go.IsPrefab;
			if (isPrefab == wasPrefab) return;
			List<GameObject> all = new List<GameObject>();
			go.Collect(all);
			ActivationChanged(all, !isPrefab);
		}

		internal static void RefreshEnabled(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			if (mb.m_Enabled && !mb.m_Live && mb.m_Awoken && mb.m_GameObject.IsLive)
			{
				mb.m_Live = true;
				Call(mb, mb.m_Messages.OnEnable);
			}
			else if (!mb.m_Enabled && mb.m_Live)
			{
				mb.m_Live = false;
				Call(mb, mb.m_Messages.OnDisable);
			}
		}

		// ---- builds and levels ----

		internal static void BeginBuild() { s_BuildDepth++; }

		internal static void EndBuild()
		{
			s_BuildDepth--;
			if (s_BuildDepth > 0 || s_BuildPending.Count == 0) return;
			List<GameObject> list = new List<GameObject>(s_BuildPending);
			s_BuildPending.Clear();
			foreach (GameObject go in list) go.m_Pending = false;
			Wake(list);
		}

		internal static void Build(Action build)
		{
			BeginBuild();
			bool ok = false;
			try
			{
				build();
				ok = true;
			}
			finally
			{
				if (ok) EndBuild();
				else s_BuildDepth--;
			}
		}

		internal static void BuildLevel(string name)
		{
			Action build;
			if (name == null || !s_Levels.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Build(build);
		}

		internal static void LoadLevel(string name)
		{
			if (name == null || !s_Levels.ContainsKey(name))
			{
				BuildLevel(name);
				return;
			}
			s_Loading = true;
			try
			{
				Host.Frame();
				foreach (GameObject go in s_Objects.ToArray())
				{
					if (!go.m_Destroyed && ReferenceEquals(go.transform.m_Parent, null) && !go.m_IsPrefab && !go.m_DontDestroy) DestroyNow(go);
				}
				s_Contacts.Clear();
			}
			finally
			{
				s_Loading = false;
			}
			BuildLevel(name);
		}

		internal static void AddAsync(AsyncOperation op, string level)
		{
			s_Async.Add(new AsyncEntry { Operation = op, Level = level, Frame = Time.s_FrameCount });
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			s_DestroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (!ReferenceEquals(go, null))
			{
				DestroyObject(go);
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
				return;
			}
			Component comp = obj as Component;
			if (!ReferenceEquals(comp, null))
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if (!ReferenceEquals(mb, null))
				{
					if (mb.m_Live) { mb.m_Live = false; Call(mb, mb.m_Messages.OnDisable); }
					if (mb.m_Awoken) Call(mb, mb.m_Messages.OnDestroy);
				}
				comp.m_Destroyed = true;
				comp.m_GameObject.m_Components.Remove(comp);
				s_Dirty = true;
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyObject(GameObject root)
		{
			if (root.m_Dying) return;
			List<GameObject> all = new List<GameObject>();
			root.Collect(all);
			foreach (GameObject go in all) go.m_Dying = true;
			foreach (GameObject go in all) DisableScripts(go);
			foreach (GameObject go in all)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (!ReferenceEquals(mb, null) && mb.m_Awoken) Call(mb, mb.m_Messages.OnDestroy);
				}
			}
			foreach (GameObject go in all)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			root.transform.SetParentRaw(null);
			s_Dirty = true;
		}

		// ---- Invoke and coroutines ----

		internal static void AddInvoke(MonoBehaviour mb, string name, float time)
		{
			MethodInfo m;
			(Type, string) key = (mb.GetType(), name);
			if (!s_InvokeCache.TryGetValue(key, out m))
			{
				m = FindMethod(mb.GetType(), name, Type.EmptyTypes);
				s_InvokeCache[key] = m;
			}
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			s_Invokes.Add(new InvokeEntry { Target = mb, Method = m, Due = CurrentTime + time, Frame = Time.s_FrameCount });
		}

		static double CurrentTime { get { return Time.s_InFixed ? s_FixedTime : s_Time; } }

		internal static void CancelInvokes(MonoBehaviour mb)
		{
			foreach (InvokeEntry e in s_Invokes)
			{
				if (ReferenceEquals(e.Target, mb)) e.Cancelled = true;
			}
			s_Invokes.RemoveAll(e => e.Cancelled);
		}

		internal static bool HasInvokes(MonoBehaviour mb)
		{
			foreach (InvokeEntry e in s_Invokes)
			{
				if (ReferenceEquals(e.Target, mb) && !e.Cancelled) return true;
			}
			return false;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (mb.m_Destroyed || !mb.m_GameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = mb };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in s_Coroutines)
			{
				if (ReferenceEquals(co.m_Owner, mb)) co.m_Done = true;
			}
		}

		// Runs the coroutine up to its next yield and records what it waits for.
		static void Step(Coroutine co)
		{
			while (true)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogError("Exception in coroutine of " + co.m_Owner.GetType().Name + " on '" + co.m_Owner.name + "': " + e);
					co.m_Done = true;
					return;
				}
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
					continue;
				}
				object y = top.Current;
				co.m_ResumeFrame = Time.s_FrameCount + 1;
				co.m_ResumeTime = 0;
				co.m_WaitFor = null;
				if (y is IEnumerator) { co.m_Stack.Push((IEnumerator)y); continue; }
				// Only WaitForSeconds, Coroutine, AsyncOperation and WWW are actually waited on.
				// Any other yielded value, including null, WaitForFixedUpdate and
				// WaitForEndOfFrame, resumes on the next frame's coroutine pass. Unity resumes
				// WaitForFixedUpdate after the fixed step and WaitForEndOfFrame at the end of the
				// same frame.
				if (y is WaitForSeconds) co.m_ResumeTime = CurrentTime + ((WaitForSeconds)y).m_Seconds;
				else if (y is Coroutine || y is AsyncOperation || y is WWW) co.m_WaitFor = y;
				return;
			}
		}

		static bool Waiting(Coroutine co)
		{
			object w = co.m_WaitFor;
			if (w == null) return false;
			if (w is Coroutine) return !((Coroutine)w).m_Done;
			if (w is AsyncOperation) return !((AsyncOperation)w).isDone;
			return !((WWW)w).isDone;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.IsLive) { co.m_Done = true; continue; }
				if (Time.s_FrameCount < co.m_ResumeFrame || s_Time + 1e-6 < co.m_ResumeTime || Waiting(co)) continue;
				Step(co);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.Cancelled || Time.s_FrameCount <= e.Frame || s_Time + 1e-6 < e.Due) continue;
				e.Cancelled = true;
				if (!e.Target.m_Destroyed) Call(e.Target, e.Method);
			}
			s_Invokes.RemoveAll(e => e.Cancelled || e.Target.m_Destroyed);
		}

		// ---- the frame ----

		static void RunStarts()
		{
			if (s_PendingStart.Count == 0) return;
			List<MonoBehaviour> list = s_PendingStart;
			s_PendingStart = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in list)
			{
				if (mb.m_Destroyed || mb.m_Started) continue;
				if (!mb.m_Live) { s_PendingStart.Add(mb); continue; }
				mb.m_Started = true;
				IEnumerator routine = Call(mb, mb.m_Messages.Start) as IEnumerator;
				if (routine != null && !mb.m_Destroyed && mb.m_GameObject.IsLive) StartCoroutine(mb, routine);
			}
		}

		static void RunUpdates(int which)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Live || !mb.m_Started || mb.m_Destroyed) continue;
				Messages m = mb.m_Messages;
				Call(mb, which == 0 ? m.FixedUpdate : which == 1 ? m.Update : m.LateUpdate);
			}
		}

		internal static void Frame(float dt)
		{
			if (s_InFrame)
			{
				Debug.LogError("Host.Frame called from inside a frame; ignored.");
				return;
			}
			s_InFrame = true;
			try
			{
				Time.s_FrameCount++;
				s_Time += dt;
				Time.s_Time = (float)s_Time;
				Time.s_DeltaTime = dt;
				RunStarts();
				s_FixedAccum += dt;
				// The number of fixed steps run per frame has no cap here, while Unity limits the
				// catch-up with its maximum allowed timestep.
				while (s_FixedAccum >= FixedStep - 1e-7)
				{
					s_FixedAccum -= FixedStep;
					s_FixedTime += FixedStep;
					Time.s_FixedTime = (float)s_FixedTime;
					Time.s_InFixed = true;
					try
					{
						RunUpdates(0);
						TriggerStep();
					}
					finally
					{
						Time.s_InFixed = false;
					}
					RunStarts();
				}
				RunUpdates(1);
				RunCoroutines();
				RunInvokes();
				foreach (Animation anim in s_Animations.ToArray())
				{
					if (!anim.m_Destroyed && anim.enabled && anim.m_GameObject.IsLive) anim.Advance(dt);
				}
				RunUpdates(2);
				foreach (AsyncEntry a in s_Async.ToArray())
				{
					if (Time.s_FrameCount <= a.Frame) continue;
					s_Async.Remove(a);
					if (a.Level != null) BuildLevel(a.Level);
					a.Operation.m_Done = true;
				}
				Object[] doomed = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in doomed) DestroyNow(o);
				if (s_Dirty)
				{
					s_Dirty = false;
					s_Objects.RemoveAll(o => o.m_Destroyed);
					s_Behaviours.RemoveAll(o => o.m_Destroyed);
					s_Colliders.RemoveAll(o => o.m_Destroyed);
					s_Animations.RemoveAll(o => o.m_Destroyed);
				}
			}
			finally
			{
				s_InFrame = false;
			}
		}

		// ---- trigger physics ----

		static GameObject Body(Collider c)
		{
			for (Transform t = c.transform; !ReferenceEquals(t, null); t = t.m_Parent)
			{
				if (t.m_GameObject.GetComponent<CharacterController>() != null) return t.m_GameObject;
			}
			return null;
		}

		static bool Usable(Collider c) { return !c.m_Destroyed && c.enabled && c.m_GameObject.IsLive; }

		static (Collider, Collider) Pair(Collider a, Collider b) { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); }

		// Enter/exit for overlapping spheres where one is a trigger and one side belongs to a CharacterController's object.
		static void TriggerStep()
		{
			// This stub never sends OnTriggerStay. It also counts a collider as part of a body
			// only when that collider or an ancestor carries a CharacterController, whereas Unity
			// also counts a Rigidbody.
			List<Collider> all = new List<Collider>();
			List<GameObject> bodies = new List<GameObject>();
			foreach (Collider c in s_Colliders)
			{
				if (!Usable(c)) continue;
				all.Add(c);
				bodies.Add(Body(c));
			}
			HashSet<(Collider, Collider)> current = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				if (ReferenceEquals(bodies[i], null)) continue;
				Collider a = all[i];
				Vector3 ca = a.WorldCenter;
				float ra = a.WorldRadius;
				for (int j = 0; j < all.Count; j++)
				{
					Collider b = all[j];
					if (i == j || ReferenceEquals(bodies[j], bodies[i]) || (!a.isTrigger && !b.isTrigger)) continue;
					if (Physics.GetIgnoreLayerCollision(a.m_GameObject.layer, b.m_GameObject.layer)) continue;
					float r = ra + b.WorldRadius;
					if ((b.WorldCenter - ca).sqrMagnitude < r * r) current.Add(Pair(a, b));
				}
			}
			List<(Collider, Collider)> exits = new List<(Collider, Collider)>();
			foreach ((Collider, Collider) p in s_Contacts)
			{
				if (!current.Contains(p) && Usable(p.Item1) && Usable(p.Item2)) exits.Add(p);
			}
			HashSet<(Collider, Collider)> old = s_Contacts;
			s_Contacts = current;
			foreach ((Collider, Collider) p in current)
			{
				if (old.Contains(p)) continue;
				SendTrigger(p.Item1, p.Item2, true);
				SendTrigger(p.Item2, p.Item1, true);
			}
			foreach ((Collider, Collider) p in exits)
			{
				SendTrigger(p.Item1, p.Item2, false);
				SendTrigger(p.Item2, p.Item1, false);
			}
		}

		static void SendTrigger(Collider self, Collider other, bool enter)
		{
			if (self.m_Destroyed || !self.m_GameObject.IsLive) return;
			foreach (Component c in self.m_GameObject.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (ReferenceEquals(mb, null) || !mb.m_Awoken) continue;
				Call(mb, enter ? mb.m_Messages.OnTriggerEnter : mb.m_Messages.OnTriggerExit, other);
			}
		}
	}

	// Clones a hierarchy: components are created fresh (field initializers run), then engine state and the scripts'
	// serialized fields are copied; references into the source hierarchy are pointed into the clone. Null strings,
	// arrays, lists and serializable classes come out empty, as the engine's serializer makes them.
	internal sealed class Cloner
	{
		readonly Dictionary<Object, Object> m_Map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
		readonly List<(Component, Component)> m_Pairs = new List<(Component, Component)>();

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (ReferenceEquals(source, null) && original is Component) source = ((Component)original).m_GameObject;
			if (ReferenceEquals(source, null))
			{
				Object copy = original is Material ? new Material((Material)original) : original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Engine.BeginBuild();
			try
			{
				Cloner cloner = new Cloner();
				GameObject root = cloner.CloneTree(source, null);
				cloner.CopyAll();
				root.name = source.name + "(Clone)";
				root.transform.localPosition = place ? position : source.transform.position;
				root.transform.localRotation = place ? rotation : source.transform.rotation;
				return ReferenceEquals(original, source) ? root : cloner.m_Map[original];
			}
			finally
			{
				Engine.EndBuild();
			}
		}

		GameObject CloneTree(GameObject source, Transform parent)
		{
			GameObject clone = new GameObject(source.name);
			clone.m_Active = source.m_Active;
			clone.layer = source.layer;
			m_Map[source] = clone;
			m_Map[source.transform] = clone.transform;
			clone.transform.CopyFrom(source.transform, this);
			if (!ReferenceEquals(parent, null)) clone.transform.SetParentRaw(parent);
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				clone.Attach(copy);
				m_Map[c] = copy;
				m_Pairs.Add((c, copy));
			}
			foreach (Transform child in source.transform.m_Children.ToArray()) CloneTree(child.m_GameObject, clone.transform);
			return clone;
		}

		void CopyAll()
		{
			foreach ((Component source, Component copy) in m_Pairs)
			{
				copy.CopyFrom(source, this);
				if (source is MonoBehaviour) CopyFields(source, copy, source.GetType(), 0);
			}
		}

		internal Object Remap(Object o)
		{
			Object mapped;
			return !ReferenceEquals(o, null) && m_Map.TryGetValue(o, out mapped) ? mapped : o;
		}

		static bool Foreign(Type t) { return t.Assembly == typeof(object).Assembly || t.Assembly == typeof(Object).Assembly; }

		static bool PlainSerializable(Type t)
		{
			return (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !Foreign(t);
		}

		static bool Serializable(Type t)
		{
			return typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string)
				|| (t.IsValueType && t.Namespace == "UnityEngine") || PlainSerializable(t);
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && !Foreign(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
				}
			}
		}

		// As the engine's serializer leaves them on a new script: no null strings, arrays, lists or serializable classes.
		internal static void FillDefaults(object target, Type type, int depth)
		{
			Cloner cloner = null;
			foreach (FieldInfo f in SerializedFields(type))
			{
				if (f.GetValue(target) != null || f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				if (cloner == null) cloner = new Cloner();
				bool ok;
				object value = cloner.CopyValue(null, f.FieldType, depth, out ok);
				if (ok) f.SetValue(target, value);
			}
		}

		void CopyFields(object source, object target, Type type, int depth)
		{
			foreach (FieldInfo f in SerializedFields(type))
			{
				bool ok;
				object value = CopyValue(f.GetValue(source), f.FieldType, depth, out ok);
				if (ok) f.SetValue(target, value);
			}
		}

		object CopyValue(object value, Type type, int depth, out bool ok)
		{
			ok = true;
			if (typeof(Object).IsAssignableFrom(type)) return Remap((Object)value);
			if (type == typeof(string)) return value ?? "";
			if (type.IsPrimitive || type.IsEnum) return value;
			if (type.IsValueType && type.Namespace == "UnityEngine") return value;
			if (depth > 7) { ok = false; return null; }
			bool dummy;
			if (type.IsArray && type.GetArrayRank() == 1 && Serializable(type.GetElementType()))
			{
				if (value == null) return Array.CreateInstance(type.GetElementType(), 0);
				Type et = type.GetElementType();
				Array src = (Array)value;
				Array copy = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++) copy.SetValue(CopyValue(src.GetValue(i), et, depth + 1, out dummy), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Serializable(type.GetGenericArguments()[0]))
			{
				if (value == null) return Activator.CreateInstance(type);
				Type et = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)value) copy.Add(CopyValue(e, et, depth + 1, out dummy));
				return copy;
			}
			if (PlainSerializable(type))
			{
				object copy = type.IsValueType ? value : (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
				if (value == null) FillDefaults(copy, type, depth + 1);
				else CopyFields(value, copy, type, depth + 1);
				return copy;
			}
			ok = false;
			return null;
		}
	}
}
