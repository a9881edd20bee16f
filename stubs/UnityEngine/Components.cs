// Stand-in for the Unity engine (UnityEngine): colliders, renderers, materials, camera, legacy animation, Java bridge.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Every collider is a sphere here (center, radius in local space; the radius scales with the largest lossy scale axis).
	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get; set; }

		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual float LocalRadius { get { return 0.5f; } }

		internal Vector3 WorldCenter { get { return transform.TransformPoint(LocalCenter); } }

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return LocalRadius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!m_Enabled) return false;
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float q = oc.sqrMagnitude - r * r;
			float disc = b * b - q;
			if (disc < 0f) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0f) t = -b + (float)Math.Sqrt(disc);
			if (t < 0f || t > distance) return false;
			Vector3 p = ray.GetPoint(t);
			hitInfo.point = p;
			hitInfo.distance = t;
			hitInfo.normal = (p - c).normalized;
			hitInfo.collider = this;
			return true;
		}

		internal override void CopyFrom(Component source, Cloner cloner)
		{
			Collider s = (Collider)source;
			m_Enabled = s.m_Enabled;
			isTrigger = s.isTrigger;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override float LocalRadius { get { return radius; } }

		internal override void CopyFrom(Component source, Cloner cloner)
		{
			base.CopyFrom(source, cloner);
			SphereCollider s = (SphereCollider)source;
			center = s.center;
			radius = s.radius;
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override float LocalRadius { get { return radius; } }

		// Nothing blocks the motion here.
		public void Move(Vector3 motion) { transform.position = transform.position + motion; }

		internal override void CopyFrom(Component source, Cloner cloner)
		{
			base.CopyFrom(source, cloner);
			CharacterController s = (CharacterController)source;
			center = s.center;
			radius = s.radius;
			height = s.height;
		}
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		internal bool m_Undrawn;
		Material[] m_Materials = new Material[0];
		bool m_Instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// Visibility here depends only on the enabled flag, the internal undrawn flag and the
		/// object being live, whereas Unity reports whether any camera actually renders this
		/// renderer.
		/// </summary>
		public bool isVisible { get { return m_Enabled && !m_Undrawn && gameObject.IsLive; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { SetFirst(value); }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// Reading gives this renderer its own copies of the materials (made once).
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { SetFirst(value); }
		}

		public Material[] materials
		{
			get { Instance(); return (Material[])m_Materials.Clone(); }
			set { sharedMaterials = value; m_Instanced = true; }
		}

		void SetFirst(Material value)
		{
			if (m_Materials.Length == 0) m_Materials = new Material[1];
			m_Materials[0] = value;
		}

		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			for (int i = 0; i < m_Materials.Length; i++)
			{
				if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
			}
		}

		internal override void CopyFrom(Component source, Cloner cloner)
		{
			Renderer s = (Renderer)source;
			m_Enabled = s.m_Enabled;
			m_Materials = (Material[])s.m_Materials.Clone();
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			foreach (KeyValuePair<string, Vector2> kv in source.m_Offsets) m_Offsets[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, Vector2> kv in source.m_Scales) m_Scales[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, float> kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
		}

		public Color color { get; set; } = Color.white;

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_Scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }

		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
	}

	public class Camera : Behaviour
	{
		public float fov { get; set; } = 60f;

		public static Camera main
		{
			get
			{
				// This stub returns the first live object's enabled Camera in registration order,
				// with no tag check, unlike Unity, which picks an enabled camera tagged
				// MainCamera.
				foreach (GameObject go in Engine.s_Objects)
				{
					if (go.IsLive)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				}
				return null;
			}
		}

		// Perspective ray through a screen pixel (origin bottom left).
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			float w = Math.Max(1, Screen.width), h = Math.Max(1, Screen.height);
			float x = (2f * position.x / w - 1f) * tan * (w / h);
			float y = (2f * position.y / h - 1f) * tan;
			Transform t = transform;
			// The ray starts at the camera's own position here, while Unity starts it on the near
			// clip plane.
			return new Ray(t.position, t.rotation * new Vector3(x, y, 1f));
		}

		internal override void CopyFrom(Component source, Cloner cloner)
		{
			base.CopyFrom(source, cloner);
			fov = ((Camera)source).fov;
		}
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1,
	}

	public class AnimationClip : Object
	{
		internal float m_Length;

		public float length { get { return m_Length; } }
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		internal AnimationClip m_Clip;
		string m_Name;

		internal AnimationState(string name, AnimationClip clip)
		{
			m_Name = name;
			m_Clip = clip;
			wrapMode = clip.wrapMode;
		}

		public string name { get { return m_Name; } }
		public AnimationClip clip { get { return m_Clip; } }
		public float length { get { return m_Clip.length; } }
		public bool enabled { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		internal AnimationState Copy()
		{
			AnimationState s = new AnimationState(m_Name, m_Clip);
			s.enabled = enabled; s.speed = speed; s.time = time; s.weight = weight;
			s.layer = layer; s.wrapMode = wrapMode; s.blendMode = blendMode;
			return s;
		}

		// Moves time on; a non-looping state stops (and rewinds) after its length, ClampForever holds the end.
		internal void Advance(float dt, WrapMode animationWrap)
		{
			if (!enabled) return;
			time += dt * speed;
			WrapMode mode = wrapMode == WrapMode.Default ? animationWrap : wrapMode;
			float len = length;
			// PingPong wraps exactly like Loop in this stub, so time never runs backwards, unlike
			// Unity, where PingPong plays the clip forward and then back.
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
			{
				if (len > 0f && time >= len) time %= len;
			}
			else if (mode == WrapMode.ClampForever)
			{
				if (time > len) time = len;
			}
			else if (time >= len)
			{
				enabled = false;
				time = 0f;
				weight = 0f;
			}
		}
	}

	public class Animation : Behaviour
	{
		internal readonly List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States)
				{
					if (s.name == name) return s;
				}
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
				{
					if (s.enabled) return true;
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		internal void AddState(string name, float length)
		{
			AnimationClip c = new AnimationClip();
			c.name = name;
			c.m_Length = length;
			AnimationState old = this[name];
			if (old != null) m_States.Remove(old);
			m_States.Add(new AnimationState(name, c));
			if (clip == null) clip = c;
		}

		public bool Play()
		{
			if (clip == null) return false;
			return Play(clip.name);
		}

		// Plays the state abruptly: other states of its layer stop; an already playing state is not rewound.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in m_States)
			{
				if (s != state && s.layer == state.layer)
				{
					s.enabled = false;
					s.time = 0f;
					s.weight = 0f;
				}
			}
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) { s.enabled = false; s.time = 0f; }
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_States) s.time = 0f;
		}

		internal void Advance(float dt)
		{
			foreach (AnimationState s in m_States) s.Advance(dt, wrapMode);
		}

		internal override void CopyFrom(Component source, Cloner cloner)
		{
			base.CopyFrom(source, cloner);
			Animation s = (Animation)source;
			foreach (AnimationState st in s.m_States) m_States.Add(st.Copy());
			clip = s.clip;
			wrapMode = s.wrapMode;
		}
	}

	// Android Java bridge: there is no Java VM on this host, so calls do nothing and answer defaults.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public virtual void Call(string methodName, params object[] args) { }
		public virtual T Call<T>(string methodName, params object[] args) { return default(T); }
		public virtual T Get<T>(string fieldName) { return default(T); }
		public virtual void Dispose() { }
	}

	public class TextAsset : Object
	{
		internal string m_Text;

		public string text { get { return m_Text; } }
	}
}
