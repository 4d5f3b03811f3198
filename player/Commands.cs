// The typed commands: each line is one thing a person does to the game, then the frames it takes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Turns one typed line into simulated input on EngineHost, then advances frames so the game reacts
/// before the next line is read. Pointer and touch commands step one frame per position. Clicks and
/// slides look up components by hierarchy path among those Shown returns: active, under no hiding
/// panel, and with their pivot on screen. Look prints the same filtered view, with screen
/// coordinates, through one camera choice. Most acting commands end with Advance(ACTION_TIME).
/// </summary>
public static class Commands
{
	/// <summary>
	/// Simulated seconds run after a discrete action, so handlers and animations it triggers have
	/// finished before the next command inspects the scene.
	/// </summary>
	const float ACTION_TIME = 0.1f;

	public static void Settle()
	{
		// Program calls this once after SceneLoad is loaded, giving start-up one simulated second.
		EngineHost.Advance(1f);
	}

	public static void Run(string line)
	{
		// The length check comes first because splitting an empty line gives no w[0]. Program
		// trims lines before passing them, so the first word starts at index 0, which the
		// Substring below relies on.
		if (line.Length == 0 || line.StartsWith("#"))
		{
			return;
		}
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// The rest keeps inner spaces: "type hello world" gives "hello world". Missing arguments
		// throw when w[1] and later are read, and Program catches and prints the error.
		string rest = line.Substring(w[0].Length).Trim();
		switch (w[0])
		{
		case "wait":
			EngineHost.Advance(F(w[1]));
			break;
		case "click":
			Click(rest);
			break;
		case "press":
			// Holds the button at the point and steps one frame; "move" does exactly the same.
			Mouse(F(w[1]), F(w[2]), true);
			break;
		case "move":
			Mouse(F(w[1]), F(w[2]), true);
			break;
		case "release":
			Mouse(F(w[1]), F(w[2]), false);
			break;
		case "drag":
			Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4]));
			break;
		case "tap":
			// A press and a release at one point take one frame each.
			Mouse(F(w[1]), F(w[2]), true);
			Mouse(F(w[1]), F(w[2]), false);
			EngineHost.Advance(ACTION_TIME);
			break;
		case "pinch":
			Pinch(F(w[1]), F(w[2]), F(w[3]), F(w[4]));
			break;
		case "key":
			// The key name is matched case-insensitively, so "key escape" gives KeyCode.Escape.
			Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
			EngineHost.Advance(ACTION_TIME);
			break;
		case "type":
			TouchScreenKeyboard.SimulateType(rest, true);
			EngineHost.Advance(ACTION_TIME);
			break;
		case "slide":
			Slide(w[1], F(w[2]));
			break;
		case "network":
			// Any word other than "none" or "mobile" selects the local-area network.
			EngineHost.Reachability = rest == "none" ? NetworkReachability.NotReachable : rest == "mobile" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.ReachableViaLocalAreaNetwork;
			break;
		case "album":
			NorvitiaEtceteraAndroidEvents.albumChooserSucceededEvent(rest == "cancel" ? "\a" : rest);
			EngineHost.Advance(ACTION_TIME);
			break;
		case "pause":
			// Pausing advances no time; resuming advances ACTION_TIME.
			EngineHost.SetPaused(true);
			break;
		case "resume":
			EngineHost.SetPaused(false);
			EngineHost.Advance(ACTION_TIME);
			break;
		case "look":
			Look();
			break;
		case "quit":
			Application.Quit();
			break;
		default:
			Console.WriteLine("unknown command: " + w[0]);
			break;
		}
	}

	static float F(string s)
	{
		// The invariant culture makes "0.5" parse the same under every locale.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static void Click(string name)
	{
		// The name must equal the full path or match its trailing whole segments.
		// "Options/ButtonHelp" matches ".../Options/ButtonHelp", but "Help" does not match
		// ".../ButtonHelp". The first match in AllGameObjects order wins.
		tk2dUIItem item = Shown<tk2dUIItem>().FirstOrDefault(i => Path(i.transform).EndsWith(name) && (Path(i.transform) == name || Path(i.transform).EndsWith("/" + name)));
		if (item == null)
		{
			Console.WriteLine("no button " + name);
			return;
		}
		item.SimulateClick();
		EngineHost.Advance(ACTION_TIME);
	}

	// Moves a slider (a scrollbar) to VALUE (0 to 1) and lets go of its knob.
	static void Slide(string name, float value)
	{
		tk2dUIScrollbar bar = Shown<tk2dUIScrollbar>().FirstOrDefault(b => Path(b.transform) == name || Path(b.transform).EndsWith("/" + name));
		if (bar == null)
		{
			Console.WriteLine("no slider " + name);
			return;
		}
		bar.Value = value;
		// One frame lets the scrollbar apply the new value before its thumb's click sends release
		// messages such as the size slider's OnScrollSizeRelease.
		EngineHost.Step();
		if (bar.thumbBtn != null)
		{
			bar.thumbBtn.SimulateClick();
		}
		EngineHost.Advance(ACTION_TIME);
	}

	static void Mouse(float x, float y, bool held)
	{
		Input.SetMousePosition(new Vector3(x, y, 0));
		Input.SetMouseButton(0, held);
		EngineHost.Step();
	}

	static void Drag(float x1, float y1, float x2, float y2)
	{
		const int STEPS = 10;
		Mouse(x1, y1, true);
		// Ten held steps end on the destination, so a drag takes 12 frames in all. "drag 0 0 100
		// 0" moves 10 units per step.
		for (int i = 1; i <= STEPS; i++)
		{
			Mouse(Mathf.Lerp(x1, x2, i / (float)STEPS), Mathf.Lerp(y1, y2, i / (float)STEPS), true);
		}
		Mouse(x2, y2, false);
		EngineHost.Advance(ACTION_TIME);
	}

	static void Pinch(float x, float y, float from, float to)
	{
		const int STEPS = 10;
		float previous = from;
		// There are twelve iterations: i = 0 begins at from, i = 1..10 move, and i = 11 ends. At i
		// = 11 the clamp keeps d at to, so its delta is 0.
		for (int i = 0; i <= STEPS + 1; i++)
		{
			float d = Mathf.Lerp(from, to, Mathf.Clamp01(i / (float)STEPS));
			TouchPhase phase = i == 0 ? TouchPhase.Began : (i > STEPS ? TouchPhase.Ended : TouchPhase.Moved);
			// Each finger moves half the change in separation, in opposite directions. From 100 to
			// 200 the separation grows by 10 per step and each finger moves 5.
			float delta = (d - previous) / 2f;
			Input.SetTouches(
				new Touch { fingerId = 0, position = new Vector2(x - d / 2f, y), deltaPosition = new Vector2(-delta, 0), phase = phase },
				new Touch { fingerId = 1, position = new Vector2(x + d / 2f, y), deltaPosition = new Vector2(delta, 0), phase = phase });
			previous = d;
			EngineHost.Step();
		}
		// Clears both fingers so no touch lingers into later frames.
		Input.SetTouches();
		EngineHost.Advance(ACTION_TIME);
	}

	static IEnumerable<T> Active<T>() where T : Component
	{
		// Only the first component of type T on each object is considered.
		return EngineHost.AllGameObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null);
	}

	// On screen: active, not on a hidden panel, and inside the screen.
	static IEnumerable<T> Shown<T>() where T : Component
	{
		return Active<T>().Where(c => OnScreen(c.transform));
	}

	static bool OnScreen(Transform t)
	{
		// The object itself and every ancestor are checked; one hiding panel anywhere above it
		// hides it.
		for (Transform p = t; p != null; p = p.parent)
		{
			NorvitiaPanel panel = p.GetComponent<NorvitiaPanel>();
			if (panel != null && panel.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
			{
				return false;
			}
		}
		Vector3 s = ScreenPoint(t);
		// Only the pivot is tested, with edges inclusive. Without a camera, the world position is
		// taken as the screen position.
		return s.x >= 0 && s.y >= 0 && s.x <= UnityEngine.Screen.width && s.y <= UnityEngine.Screen.height;
	}

	static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	static Vector3 ScreenPoint(Transform t)
	{
		Camera camera = Globals.CameraGame != null ? Globals.CameraGame : Camera.main;
		return camera == null ? t.position : camera.WorldToScreenPoint(t.position);
	}

	static string Screen(Transform t)
	{
		return Screen(t.position);
	}

	static string Screen(Vector3 world)
	{
		Camera camera = Globals.CameraGame != null ? Globals.CameraGame : Camera.main;
		Vector3 p = camera == null ? world : camera.WorldToScreenPoint(world);
		return "(" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ")";
	}

	static void Look()
	{
		SceneMain main = SceneMain.Instance;
		if (main != null)
		{
			foreach (NorvitiaPanel panel in new[] { main.CurrentMainPanel, main.CurrentBarPanel, main.CurrentExtraBarPanel }.Where(p => p != null))
			{
				Console.WriteLine("panel " + panel.GetType().Name);
			}
			if (main.SpriteOverlayBlackBackground.gameObject.activeInHierarchy && main.SpriteOverlayBlackBackground.color.a > 0f)
			{
				Console.WriteLine("black overlay");
			}
		}
		foreach (tk2dTextMesh label in Shown<tk2dTextMesh>())
		{
			if (!string.IsNullOrEmpty(label.text) && label.color.a > 0f)
			{
				Console.WriteLine("label \"" + label.text.Replace("\r", "").Replace("\n", "\\n") + "\" at " + Screen(label.transform));
			}
		}
		// Build gives unset sprites index 0 of the main collection, "blank", so this skips them.
		foreach (tk2dBaseSprite sprite in Shown<tk2dBaseSprite>().Where(s => s.Collection == Placeholders.Main() && s.CurrentSprite.name != "blank" && s.color.a > 0f))
		{
			Console.WriteLine("sprite " + Path(sprite.transform) + " shows " + sprite.CurrentSprite.name + " at " + Screen(sprite.transform));
		}
		foreach (tk2dUIItem item in Shown<tk2dUIItem>())
		{
			Console.WriteLine("button " + Path(item.transform) + " at " + Screen(item.transform));
		}
		foreach (tk2dUIScrollbar bar in Shown<tk2dUIScrollbar>())
		{
			Console.WriteLine("slider " + Path(bar.transform) + " at " + Screen(bar.transform) + " value " + bar.Value.ToString("0.00", CultureInfo.InvariantCulture));
		}
		Puzzle puzzle = main == null ? null : main.ThePuzzle;
		if (puzzle != null && puzzle.gameObject.activeInHierarchy && puzzle.ArrayPieces != null)
		{
			// The board is the puzzle's 600 x 600 unit area.
			Console.WriteLine("board from " + Screen(puzzle.transform.TransformPoint(new Vector3(-300, 300, 0))) + " to " + Screen(puzzle.transform.TransformPoint(new Vector3(300, -300, 0)))
				+ (puzzle.fullPreview ? ", the full picture shown" : "") + (puzzle.paused ? ", paused" : ""));
		}
		// Inactive prefab templates fail activeInHierarchy, so only live pieces on screen are
		// listed and counted.
		List<PuzzlePiece> pieces = Active<PuzzlePiece>().Where(p => p.tag == "Piece" && OnScreen(p.transform)).ToList();
		foreach (PuzzlePiece piece in pieces)
		{
			// Rotation counts quarter turns: 3 prints "turned 270". The position is the collider's
			// centre, not the pivot.
			Console.WriteLine("piece " + piece.name + " at " + Screen(piece.transform.TransformPoint(piece.TheCollider.center)) + (piece.Rotation != 0 ? " turned " + piece.Rotation * 90 : "") + (piece.IsLocked ? " locked" : ""));
		}
		Console.WriteLine("pieces: " + pieces.Count + ", locked: " + pieces.Count(p => p.IsLocked));
	}
}
