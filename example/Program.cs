// The start: plays the host's part (the device and the engine's player loop) around the game's scripts.
// Sets up the device, registers the scenes, loads the level, then reads typed commands, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// The text the help command prints. Each command named here is a case in Run's switch, and
	/// that switch also takes "exit" for quit.
	/// </summary>
	const string Help =
@"Commands (one a line):
  wait <seconds>      let game time pass
  tilt <v>            tilt the device, -1 (left) .. 1 (right), 0 = level
  turn <orientation>  turn the device (e.g. turn LandscapeRight, turn Portrait)
  touch <x> <y>       put a finger on the screen at that pixel (screen 800x480)
  release             lift the finger
  key <KeyCode>       press and release a key (e.g. key Escape)
  tap <name> [n]      tap the visible button or tab of that object name (n-th one if several; 0.1 s)
  alert <button>      answer the open native alert with that button (e.g. alert Later)
  pause / resume      the app goes to the background / comes back
  reload              play again: the level loads anew
  relaunch            quit the app and start it again (it reads the saved prefs)
  show                what is on screen: panels and texts, player, distance, nuts
  where <name>        positions of the visible objects whose name starts so (e.g. where Tree)
  help                this list
  quit                leave the app (saves the prefs)";

	/// <summary>
	/// Every number parsed or printed here goes through the invariant culture, so "0.5" reads the
	/// same even after Scenes.Setup changes the current culture.
	/// </summary>
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	/// <summary>
	/// Launches once, then runs one command for each input line. End of input and quit both leave
	/// through Host.Quit. A failing command prints its error and the loop goes on, so one bad line
	/// in a script does not end the session.
	/// </summary>
	public static void Main(string[] args)
	{
		Launch();
		Console.WriteLine("Type 'help' for the commands.");

		// Piped input gets no prompt. Each line is echoed after "> " instead, which keeps commands
		// beside their output in a transcript.
		bool piped = Console.IsInputRedirected;
		while (true)
		{
			if (!piped) Console.Write("> ");
			string line = Console.ReadLine();
			if (null == line) break;
			if (piped) Console.WriteLine("> " + line);
			try
			{
				if (!Run(line.Trim())) break;
			}
			catch (Exception e)
			{
				// Reports bad numbers, missing arguments, unknown orientation names and anything a
				// game script throws while the command runs; only the message is shown.
				Console.WriteLine("error: " + e.Message);
			}
		}
		Host.Quit();
	}

	/// <summary>
	/// Setup resets host, plugins and statics and sets the prefs path before the scenes are
	/// registered and the level loads. Relaunch repeats this sequence, so state carries over only
	/// through the prefs file.
	/// </summary>
	static void Launch()
	{
		Scenes.Setup(Path.Combine(Environment.CurrentDirectory, "game.prefs"));
		Scenes.RegisterAll();
		Host.LoadLevel(Scenes.Level);
	}

	/// <summary>
	/// Main trims the line, so the command word starts at index zero and rest is everything after
	/// it: "tap Buy Button 2" gives rest "Buy Button 2". Blank lines and lines starting with # are
	/// skipped.
	/// </summary>
	static bool Run(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return true;
		string rest = line.Substring(w[0].Length).Trim();
		switch (w[0])
		{
			case "wait": Host.Advance(Number(w, 1)); break;
			// The tilt value becomes the negated y of the acceleration, with z held at -1: "tilt
			// 0.5" sets (0, -0.5, -1).
			case "tilt": Host.SetAcceleration(new Vector3(0f, -Number(w, 1), -1f)); break;
			case "turn": Host.SetDeviceOrientation((DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), rest, true)); break;
			case "touch": Host.SetTouch(true, new Vector2(Number(w, 1), Number(w, 2))); break;
			case "release": Host.SetTouch(false, Vector2.zero); break;
			case "key": PressKey(rest); break;
			case "tap":
				int n;
				// A trailing integer is the 1-based index and the words between are the name, but
				// only when there are three or more words. So "tap 3" looks for an object named
				// "3", while "tap Goal 1" looks for "Goal" and takes the first one.
				if (w.Length > 2 && int.TryParse(w[w.Length - 1], out n)) Tap(string.Join(" ", w, 1, w.Length - 2), n);
				else Tap(rest, 1);
				Host.Advance(0.1f);		// a tap takes a moment; what it opens is drawn by then
				break;
			case "alert":
				if (!EtceteraAndroid.AnswerAlert(rest)) Console.WriteLine("no alert is open");
				break;
			case "pause": Host.Pause(true); break;
			case "resume": Host.Pause(false); break;
			// Unlike relaunch, this keeps host state and static fields as they are.
			case "reload": Host.LoadLevel(Scenes.Level); break;
			case "relaunch": Host.Quit(); Launch(); break;
			case "show": Show(); break;
			case "where":
				foreach (GameObject go in Visible().Where(g => g.name.StartsWith(rest)))
					Console.WriteLine(string.Format(Inv, "  {0} at {1:F1} {2:F1} {3:F1}", go.name, go.transform.position.x, go.transform.position.y, go.transform.position.z));
				break;
			case "help": Console.WriteLine(Help); break;
			case "quit": case "exit": return false;
			default: Console.WriteLine("unknown command '" + w[0] + "' (try help)"); break;
		}
		return true;
	}

	/// <summary>
	/// A missing word throws with the command's name, and a non-number throws from float.Parse;
	/// Main prints either one.
	/// </summary>
	static float Number(string[] w, int i)
	{
		if (w.Length <= i) throw new ArgumentException(w[0] + " needs a number");
		return float.Parse(w[i], Inv);
	}

	/// <summary>
	/// The key is down for exactly one Host.Frame and up afterwards. An unknown name prints a note
	/// and runs no frame.
	/// </summary>
	static void PressKey(string name)
	{
		KeyCode key;
		if (!Enum.TryParse(name, true, out key))
		{
			Console.WriteLine("no key " + name);
			return;
		}
		Host.SetKey(key, true);
		Host.Frame();
		Host.SetKey(key, false);
	}

	// A tap on a control the player can see: a tab selects its page, a button runs its action.
	public static bool Tap(string name, int n)
	{
		// Unity names instantiated copies with a "(Clone)" suffix, so both forms of the name
		// match. Only objects with a button or a tab count, and n counts from 1 in Visible's
		// order.
		List<GameObject> found = Visible().Where(go => (go.name == name || go.name == name + "(Clone)")
			&& (null != go.GetComponent<UIButton>() || null != go.GetComponent<UIPanelTab>())).ToList();
		if (n < 1 || n > found.Count)
		{
			Console.WriteLine("no visible button " + name + (n > 1 ? " #" + n : ""));
			return false;
		}
		GameObject target = found[n - 1];
		UIPanelTab tab = target.GetComponent<UIPanelTab>();
		// Scenes.Tab builds tabs as buttons with a tab added, so such an object gets both steps:
		// the tab is selected first, then the button's tap runs.
		if (null != tab) tab.Value = true;
		UIButton button = target.GetComponent<UIButton>();
		if (null != button)
		{
			POINTER_INFO tap = new POINTER_INFO();
			tap.evt = POINTER_INFO.INPUT_EVENT.TAP;
			tap.type = POINTER_INFO.POINTER_TYPE.TOUCHPAD;
			button.OnInput(tap);
		}
		return true;
	}

	// What the player can see: active objects whose parents are active too, drawn (renderer on and not hidden;
	// a dismissed panel hides what it holds), and panels that are brought in
	static List<GameObject> Visible()
	{
		return Host.SceneObjects.Where(go => Shown(go.transform)
			&& (null == go.GetComponent<Renderer>() || go.GetComponent<Renderer>().isVisible)).ToList();
	}

	public static bool Shown(Transform t)
	{
		// Recurses up until the parent is null, which ends in true. Every ancestor must be active
		// and, if it holds a panel, that panel must be shown, so an active button under a
		// dismissed panel is hidden.
		return null == t || (t.gameObject.active && (null == t.GetComponent<UIPanelBase>() || t.GetComponent<UIPanelBase>().IsShown()) && Shown(t.parent));
	}

	// ---------------------------------------------------------------- show

	static void Show()
	{
		List<GameObject> live = Visible();
		// Texts and buttons are listed under their panel, list entries one a line
		Dictionary<GameObject, List<string>> lines = new Dictionary<GameObject, List<string>>();
		foreach (GameObject go in live)
		{
			SpriteText text = go.GetComponent<SpriteText>();
			UIButton button = go.GetComponent<UIButton>();
			bool tab = null != go.GetComponent<UIPanelTab>();
			string item = null;
			if (null != text && !text.IsHidden() && text.Text.Length > 0 && go.name != "Caption") item = go.name + " \"" + text.Text + "\"";
			// When one object has both a text and a button, the button line replaces the text
			// line. Captions are skipped above and folded into their button through Caption.
			if ((null != button && !button.IsHidden()) || tab) item = (tab ? "(tab " : "(button ") + go.name + ")" + Caption(go);
			if (null == item) continue;
			GameObject owner = Owner(go);
			if (!lines.ContainsKey(owner)) lines[owner] = new List<string>();
			lines[owner].Add(item);
		}
		List<string> panels = live.Where(go => null != go.GetComponent<UIPanelBase>()).Select(go => go.name).ToList();
		Console.WriteLine("panels: " + (panels.Count > 0 ? string.Join(", ", panels) : "(none)"));
		// Walking from each root prints the groups in hierarchy order rather than in the order
		// Visible returned them.
		foreach (GameObject root in Host.SceneObjects.Where(go => null == go.transform.parent)) ShowLines(root.transform, lines);
		if (null != EtceteraAndroid.OpenAlert) Console.WriteLine("alert: " + string.Join(" | ", EtceteraAndroid.OpenAlert));

		GameObject player = GameObject.Find("Player");
		if (null != player)
		{
			Vector3 p = player.transform.position;
			Renderer skin = player.GetComponentInChildren<Renderer>();
			Console.WriteLine(string.Format(Inv, "player: x={0:F2} y={1:F2} z={2:F2} skin={3}", p.x, p.y, p.z, null != skin && null != skin.sharedMaterial ? skin.sharedMaterial.name : "-"));
		}
		float distance = 0f;
		// Each value starts at zero and comes back through ref, so it prints zero when no listener
		// sets it.
		Messenger<float>.BroadcastToAllListeners("GetDistanceTraveled", ref distance);
		int runNuts = 0, savedNuts = 0;
		Messenger<int>.BroadcastToAllListeners("GetNutsGrabbed", ref runNuts);
		Messenger<int>.BroadcastToAllListeners("GetNuts", ref savedNuts);
		Console.WriteLine(string.Format(Inv, "distance: {0:F1}  nuts: {1} this run, {2} saved", distance, runNuts, savedNuts));
		Console.WriteLine("screen: " + Screen.orientation);
	}

	// Panels first, then the list entries and panels inside them
	static void ShowLines(Transform t, Dictionary<GameObject, List<string>> lines)
	{
		if (!Shown(t)) return;
		List<string> l;
		bool panel = null != t.GetComponent<UIPanelBase>();
		if (lines.TryGetValue(t.gameObject, out l) || panel)
		{
			string text = null == l ? "" : string.Join("  ", l);
			// Panels and roots print as "name: items", even when they have no items. Other owners,
			// the list entries, print indented as "- items".
			Console.WriteLine(panel || null == t.parent ? "  " + t.name + ": " + text : "    - " + text);
		}
		foreach (Transform child in t) ShowLines(child, lines);
	}

	static string Caption(GameObject go)
	{
		// Transform.Find with a plain name searches direct children only.
		Transform caption = go.transform.Find("Caption");
		SpriteText text = null != caption ? caption.GetComponent<SpriteText>() : null;
		return null != text && text.Text.Length > 0 ? " \"" + text.Text + "\"" : "";
	}

	// The panel a control sits on, or the list entry it belongs to
	static GameObject Owner(GameObject go)
	{
		// Stops at the first object that sits directly under a scroll list, carries a panel, or
		// has no parent, and groups the control under it.
		for (Transform t = go.transform; null != t; t = t.parent)
		{
			if (null != t.parent && null != t.parent.GetComponent<UIScrollList>()) return t.gameObject;
			if (null != t.GetComponent<UIPanelBase>()) return t.gameObject;
			if (null == t.parent) return t.gameObject;
		}
		return go;
	}
}
