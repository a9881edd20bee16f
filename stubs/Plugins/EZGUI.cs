// Stand-in for the EZ GUI UI kit: the controls, panels and lists the scripts use, with plain behaviour
// (no meshes or drawing). A host taps a button with OnInput(TAP); panel transitions take 0.3 s game time.
using System.Collections.Generic;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Opaque();
	bool m_Hidden;

	public string Text { get { return text; } set { text = value ?? ""; } }
	public bool Persistent { get; set; }
	public Camera RenderCamera { get { return Camera.main; } }

	public void Hide(bool tf)
	{
		m_Hidden = tf;
		UIPanelBase.SetHidden(renderer, this, tf);
	}

	/// <summary>Host call: whether Hide(true) is in force.</summary>
	public bool IsHidden() { return m_Hidden; }

	public void SetColor(Color c) { color = c; }

	static Color Opaque()
	{
		Color c = new Color();
		c.a = 1.0f;
		return c;
	}
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, DRAG }
	public enum POINTER_TYPE { MOUSE, TOUCHPAD, RAY }
	public INPUT_EVENT evt;
	public POINTER_TYPE type;
}

public class UIButton : MonoBehaviour
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public bool persistent;
	bool m_Hidden;

	public bool controlIsEnabled { get; set; } = true;

	public void Hide(bool tf)
	{
		m_Hidden = tf;
		UIPanelBase.SetHidden(renderer, this, tf);
	}

	/// <summary>Host call: whether Hide(true) is in force.</summary>
	public bool IsHidden() { return m_Hidden; }

	public void OnInput(POINTER_INFO ptr) { OnInput(ref ptr); }

	public void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP || !controlIsEnabled || m_Hidden) return;
		if (null == scriptWithMethodToInvoke || string.IsNullOrEmpty(methodToInvoke)) return;
		if (!PluginHost.CallByName(scriptWithMethodToInvoke, methodToInvoke))
			Debug.LogWarning("UIButton " + name + ": no method " + methodToInvoke);
	}
}

public class UIProgressBar : MonoBehaviour
{
	public bool persistent;
	float m_Value;
	public float Value { get { return m_Value; } set { m_Value = System.Math.Clamp(value, 0.0f, 1.0f); } }
}

public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

public class EZTransition
{
}

public class UIPanelBase : MonoBehaviour
{
	const float TransitionTime = 0.3f;
	static readonly EZTransition s_Transition = new EZTransition();
	// Who hides each renderer (a control's Hide, dismissed panels around it); it draws when nobody does.
	static readonly Dictionary<Renderer, HashSet<object>> s_HiddenBy = new Dictionary<Renderer, HashSet<object>>();

	/// <summary>Panel number in its UIPanelManager; left below 0 it becomes the child position.</summary>
	public int index = -1;
	/// <summary>Scene setting: the panel switches its objects off while it, or a panel around it, is dismissed
	/// (else it stays active, off screen).</summary>
	public bool deactivateAllOnDismiss;
	TransitionCompleteDelegate m_TempDelegates;
	int m_Transition;
	bool m_Running;
	internal bool m_Dismissed;
	readonly List<Renderer> m_HiddenRenderers = new List<Renderer>();

	internal static void SetHidden(Renderer r, object by, bool hidden)
	{
		if (null == r) return;
		HashSet<object> set;
		if (!s_HiddenBy.TryGetValue(r, out set)) s_HiddenBy[r] = set = new HashSet<object>();
		if (hidden) set.Add(by); else set.Remove(by);
		Host.SetUndrawn(r, 0 < set.Count);
	}

	internal static void ClearHidden() { s_HiddenBy.Clear(); }

	/// <summary>Host call: brought in and not dismissed since (a dismissed panel stays active, off screen).</summary>
	public bool IsShown() { return gameObject.active && !m_Dismissed; }

	public void AddTempTransitionDelegate(TransitionCompleteDelegate del) { m_TempDelegates += del; }

	public void BringIn() { StartTransition(true); }

	public void Dismiss() { StartTransition(false); }

	/// <summary>Dismissed at once (also how a scene saves a panel that is not brought in yet).</summary>
	public void DismissImmediate()
	{
		StartTransition(false);
		EndTransition();
	}

	void StartTransition(bool show)
	{
		// a transition still running ends first, as a new one replaces it
		if (m_Running) EndTransition();
		m_Dismissed = !show;
		if (show)
		{
			if (!gameObject.active) gameObject.SetActiveRecursively(true);
			SwitchPanels();
			foreach (Renderer r in m_HiddenRenderers) SetHidden(r, this, false);
			m_HiddenRenderers.Clear();
		}
		else HideRenderers();
		m_Running = true;
		int transition = ++m_Transition;
		PluginClock.After(TransitionTime, () =>
		{
			if (this != null && m_Running && transition == m_Transition) EndTransition();
		});
	}

	// what appears inside a dismissed panel later (list items, activated children) stays off screen too
	void LateUpdate() { if (m_Dismissed) HideRenderers(); }

	void HideRenderers()
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			if (m_HiddenRenderers.Contains(r)) continue;
			m_HiddenRenderers.Add(r);
			SetHidden(r, this, true);
		}
	}

	// the panels here set to switch off are on while neither they nor this panel are dismissed
	void SwitchPanels()
	{
		foreach (UIPanelBase p in gameObject.GetComponentsInChildren<UIPanelBase>(true))
		{
			bool on = !m_Dismissed && !p.m_Dismissed;
			if (p.deactivateAllOnDismiss && p.gameObject.active != on) p.gameObject.SetActiveRecursively(on);
		}
	}

	void EndTransition()
	{
		m_Running = false;
		if (m_Dismissed) SwitchPanels();
		TransitionCompleteDelegate del = m_TempDelegates;
		m_TempDelegates = null;
		if (null != del) del(this, s_Transition);
	}
}

public class UIPanel : UIPanelBase
{
}

public class UIPanelTab : MonoBehaviour
{
	public UIPanelManager panelManager;
	public UIPanel panel;
	bool m_Value;

	// Selecting the tab brings its panel in through its manager.
	public bool Value
	{
		get { return m_Value; }
		set
		{
			m_Value = value;
			if (value && null != panelManager && null != panel) panelManager.Show(panel, panel.name);
		}
	}
}

public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION { Forwards, NONE }

	UIPanelBase m_Current;
	bool m_CurrentKnown;

	/// <summary>The panel brought in last; at first the first panel child not dismissed.</summary>
	public UIPanelBase CurrentPanel
	{
		get
		{
			if (!m_CurrentKnown)
			{
				m_CurrentKnown = true;
				foreach (UIPanelBase p in Panels())
				{
					if (!p.m_Dismissed) { m_Current = p; break; }
				}
			}
			return m_Current;
		}
	}

	// the panels (children carrying a UIPanelBase), in child order
	List<UIPanelBase> Panels()
	{
		List<UIPanelBase> panels = new List<UIPanelBase>();
		foreach (Transform child in transform)
		{
			UIPanelBase p = child.GetComponent<UIPanelBase>();
			if (null == p) continue;
			if (p.index < 0) p.index = panels.Count;
			panels.Add(p);
		}
		return panels;
	}

	void Awake() { Panels(); }

	// panels other than the first one brought in start off screen
	void Start()
	{
		UIPanelBase current = CurrentPanel;
		foreach (UIPanelBase p in Panels()) if (p != current && !p.m_Dismissed) p.DismissImmediate();
	}

	// a panel added is off screen until brought in
	public void AddChild(GameObject go)
	{
		go.transform.parent = transform;
		UIPanelBase panel = go.GetComponent<UIPanelBase>();
		if (null != panel && panel != CurrentPanel && panel.IsShown()) panel.DismissImmediate();
	}

	public void BringIn(int panelIndex)
	{
		Show(Panels().Find(p => p.index == panelIndex), "#" + panelIndex);
	}

	public void BringIn(string panelName)
	{
		Show(Panels().Find(p => p.name == panelName), panelName);
	}

	public void BringIn(string panelName, MENU_DIRECTION dir) { BringIn(panelName); }

	internal void Show(UIPanelBase panel, string wanted)
	{
		if (null == panel)
		{
			Debug.LogWarning("UIPanelManager " + name + ": no panel " + wanted);
			return;
		}
		UIPanelBase current = CurrentPanel;
		if (null != current && current != panel) current.Dismiss();
		m_Current = panel;
		panel.BringIn();
	}

	public void Dismiss(MENU_DIRECTION dir)
	{
		UIPanelBase current = CurrentPanel;
		m_Current = null;
		if (null != current) current.Dismiss();
	}

	public void DismissImmediate()
	{
		UIPanelBase current = CurrentPanel;
		m_Current = null;
		if (null != current) current.DismissImmediate();
	}
}

public interface IUIListObject
{
	GameObject gameObject { get; }
}

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public void ScanChildren() { }
}

public class UIScrollList : MonoBehaviour
{
	public bool clipWhenMoving;
	readonly List<IUIListObject> m_Items = new List<IUIListObject>();

	/// <summary>Host call: the items made by CreateItem, in order.</summary>
	public List<IUIListObject> Items { get { return m_Items; } }

	public IUIListObject CreateItem(GameObject prefab)
	{
		GameObject clone = (GameObject)Instantiate(prefab);
		clone.transform.parent = transform;
		IUIListObject item = null;
		foreach (MonoBehaviour script in clone.GetComponents<MonoBehaviour>())
		{
			item = script as IUIListObject;
			if (null != item) break;
		}
		if (null == item) item = clone.AddComponent<UIListItemContainer>();
		m_Items.Add(item);
		return item;
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in m_Items)
		{
			if (null == (item as Object)) continue;
			if (destroy) Destroy(item.gameObject);
			else item.gameObject.transform.parent = null;
		}
		m_Items.Clear();
	}

	public void CalcClippingRect() { }

	public void ScrollListTo(float pos) { }
}

public class UIManager : MonoBehaviour
{
	static UIManager s_Instance;

	public static UIManager instance
	{
		get
		{
			if (null == s_Instance) s_Instance = new GameObject("UIManager").AddComponent<UIManager>();
			return s_Instance;
		}
	}

	// nothing is drawn here, so a pointer never lands on a control
	public bool DidPointerHitUI(int id) { return false; }
}
