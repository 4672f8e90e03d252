// Plays Unity's part: starts the game as Unity would (the [RuntimeInitializeOnLoadMethod]s, then the start-up scene), runs its frames
// (1/60 s of game time each, as fast as possible), passes commands in and returns what was printed (Debug.Log lines, OpenURL calls,
// screen printouts). Program.cs feeds it standard input; tests drive it in-process.
//
// Commands: wait SECONDS | screen | click PATH-OR-LABEL | hover PATH-OR-LABEL | type TEXT (or a clicked slider's or dropdown's value) | key KEYCODE
//           | hold KEYCODE-OR-PATH | release KEYCODE-OR-PATH (a path, with a '/', holds the pointer down on it, as a finger on an on-screen button)
//           | scroll NOTCHES | drag PATH-OR-LABEL DX | mic FILE (none: no device) | load SCENE | quit. After each command at least one frame runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace FluteMaster.Host
{
	public class GameHost
	{
		public const string StartupScene = "Startup";

		private GameObject hovered;
		private PointerEventData held;

		public bool HasQuit
		{
			get { return Application.hasQuit; }
		}

		// Starts the game: Unity's start-up hooks, then the start-up scene and its first frame.
		public string Start()
		{
			return Capture(() =>
			{
				Engine.Reset();
				Application.hasQuit = false;
				Microphone.HasDevice = true;
				hovered = null;
				Scenes.Register();
				RunInitializers(RuntimeInitializeLoadType.SubsystemRegistration);
				RunInitializers(RuntimeInitializeLoadType.AfterAssembliesLoaded);
				RunInitializers(RuntimeInitializeLoadType.BeforeSplashScreen);
				RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
				SceneManager.LoadScene(StartupScene);
				Frame();
				RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
			});
		}

		// Runs one command line and returns what it printed.
		public string Run(string line)
		{
			return Capture(() => Execute(line));
		}

		public string Screen()
		{
			return Capture(() => PrintScreen());
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count && !HasQuit; i++)
			{
				Frame();
			}
		}

		private static string Capture(Action action)
		{
			TextWriter old = Console.Out;
			StringWriter writer = new StringWriter();
			Console.SetOut(writer);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(old);
			}
			return writer.ToString();
		}

		private static void Frame()
		{
			try
			{
				Engine.Step();
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
			}
		}

		private static void RunInitializers(RuntimeInitializeLoadType when)
		{
			foreach (Type type in Assembly.Load("Assembly-CSharp").GetTypes())
			{
				foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					RuntimeInitializeOnLoadMethodAttribute a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
					if (a == null || a.loadType != when)
					{
						continue;
					}
					try
					{
						m.Invoke(null, null);
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException);
					}
				}
			}
		}

		private void Execute(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return;
			}
			int space = line.IndexOf(' ');
			string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
			string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (verb)
			{
				case "wait":
					float seconds = float.Parse(arg, CultureInfo.InvariantCulture);
					Frames(Math.Max(0, (int)Math.Ceiling(seconds / Engine.FrameTime - 1e-3)));
					break;
				case "screen":
					PrintScreen();
					break;
				case "click":
					Click(arg);
					break;
				case "hover":
					GameObject target = FindTarget(arg);
					if (target != null)
					{
						Hover(target, NewPointer());
					}
					break;
				case "type":
					Type(arg);
					break;
				case "key":
					KeyCode key = ParseKey(arg);
					Submit(key);
					Engine.Press(key);
					Frame();
					Engine.Release(key);
					break;
				case "scroll":
					Engine.Scroll(float.Parse(arg, CultureInfo.InvariantCulture));
					break;
				case "drag":
					Drag(arg);
					break;
				case "hold":
					if (IsKey(arg))
					{
						Engine.Press(ParseKey(arg));
					}
					else
					{
						PointerDown(arg);
					}
					break;
				case "release":
					if (IsKey(arg))
					{
						Engine.Release(ParseKey(arg));
					}
					else
					{
						PointerUp();
					}
					break;
				case "mic":
					Microphone.HasDevice = arg != "none";
					Microphone.InputFile = arg.Length == 0 || arg == "none" ? null : Path.GetFullPath(arg);
					break;
				case "load":
					SceneManager.LoadScene(arg);
					break;
				case "quit":
					Application.Quit();
					return;
				default:
					Console.Out.WriteLine("[Host] unknown command: " + line);
					return;
			}
			if (!HasQuit)
			{
				Frame();
			}
		}

		// A key name, or a path (with a '/') or label of something to hold the pointer down on, as a finger on an on-screen button.
		private static bool IsKey(string name)
		{
			return (name.Length == 1 && char.IsDigit(name[0])) || (!name.Contains('/') && Enum.TryParse(name, true, out KeyCode _));
		}

		private void PointerDown(string spec)
		{
			GameObject target = FindTarget(spec);
			if (target == null)
			{
				return;
			}
			held = NewPointer();
			Hover(target, held);
			held.pointerPress = ExecuteEvents.ExecuteHierarchy(target, held, ExecuteEvents.pointerDownHandler);
		}

		private void PointerUp()
		{
			if (held != null && held.pointerPress != null)
			{
				ExecuteEvents.Execute(held.pointerPress, held, ExecuteEvents.pointerUpHandler);
			}
			held = null;
		}

		private static KeyCode ParseKey(string name)
		{
			if (name.Length == 1 && char.IsDigit(name[0]))
			{
				name = "Alpha" + name;
			}
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}

		// ---- the screen ----

		private void PrintScreen()
		{
			StringBuilder lines = new StringBuilder();
			List<string> dialogs = new List<string>();
			Type dialogType = Views.ResolveType("Dialog");
			foreach (GameObject root in Engine.Roots())
			{
				Walk(root.transform, root.name, false, dialogType, dialogs, lines);
			}
			TextWriter o = Console.Out;
			o.WriteLine("scene: " + SceneManager.GetActiveScene().name);
			o.WriteLine("dialogs: " + (dialogs.Count == 0 ? "none" : string.Join(", ", dialogs)));
			o.Write(lines.ToString());
		}

		private static void Walk(Transform t, string path, bool invisible, Type dialogType, List<string> dialogs, StringBuilder lines)
		{
			GameObject go = t.gameObject;
			if (!go.activeSelf)
			{
				return;
			}
			CanvasGroup group = go.GetComponent<CanvasGroup>();
			invisible |= group != null && group.enabled && group.alpha <= 0f;
			string mark = invisible ? "  (invisible)" : "";
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is Behaviour b && !b.isActiveAndEnabled)
				{
					continue;
				}
				if (dialogType != null && dialogType.IsInstanceOfType(c))
				{
					dialogs.Add(path);
				}
				switch (c)
				{
					case Button button:
						lines.AppendLine("button  " + path + "  [" + Label(go) + "]" + (button.IsInteractable() ? "" : " (disabled)") + mark);
						break;
					case Toggle toggle:
						lines.AppendLine("toggle  " + path + "  " + (toggle.isOn ? "on" : "off") + "  [" + Label(go) + "]" + (TakesRaycasts(go) ? "" : " (takes no clicks)") + mark);
						break;
					case Slider slider:
						lines.AppendLine("slider  " + path + "  " + slider.value.ToString(CultureInfo.InvariantCulture) + "  (" + slider.minValue.ToString(CultureInfo.InvariantCulture) + ".." + slider.maxValue.ToString(CultureInfo.InvariantCulture) + ")" + mark);
						break;
					case TMP_InputField input:
						lines.AppendLine("input  " + path + "  \"" + input.text + "\"" + (input.isFocused ? " (focused)" : "") + mark);
						break;
					case TMP_Dropdown dropdown:
						string option = dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "";
						lines.AppendLine("dropdown  " + path + "  \"" + option + "\"  (" + string.Join(" | ", dropdown.options.Select(o => o.text)) + ")" + mark);
						break;
					case TMP_Text text when !string.IsNullOrWhiteSpace(text.text):
						lines.AppendLine("text  " + path + "  \"" + OneLine(text.text) + "\"" + mark);
						break;
					case Text text when !string.IsNullOrWhiteSpace(text.text):
						lines.AppendLine("text  " + path + "  \"" + OneLine(text.text) + "\"" + mark);
						break;
					case AudioSource audio when audio.isPlaying && audio.clip != null:
						lines.AppendLine("audio  " + path + "  \"" + audio.clip.name + "\" at " + audio.time.ToString("0.00", CultureInfo.InvariantCulture) + " s, volume " + audio.volume.ToString("0.00", CultureInfo.InvariantCulture) + (audio.mute ? " (muted)" : "") + mark);
						break;
					case Image image when image.sprite != null && !string.IsNullOrEmpty(image.sprite.name):
						lines.AppendLine("image  " + path + "  \"" + image.sprite.name + "\"" + mark);
						break;
					case IPointerClickHandler _ when !(c is Selectable):
						lines.AppendLine("clickable  " + path + "  (" + c.GetType().Name + ")" + mark);
						break;
				}
			}
			for (int i = 0; i < t.childCount; i++)
			{
				Transform child = t.GetChild(i);
				Walk(child, path + "/" + child.name, invisible, dialogType, dialogs, lines);
			}
		}

		private static string OneLine(string s)
		{
			return s.Replace("\r\n", "\n").Replace("\n", " | ");
		}

		private static string Label(GameObject go)
		{
			TMP_Text tmp = go.GetComponentInChildren<TMP_Text>();
			if (tmp != null)
			{
				return OneLine(tmp.text);
			}
			Text text = go.GetComponentInChildren<Text>();
			return text != null ? OneLine(text.text) : "";
		}

		// ---- pointer and keyboard ----

		// The active object at that path (from its root), else the active button or toggle whose label is that text, else the active
		// object of that name; the last one found (the one drawn on top) when several match.
		private static GameObject FindTarget(string spec)
		{
			List<KeyValuePair<string, GameObject>> all = new List<KeyValuePair<string, GameObject>>();
			foreach (GameObject root in Engine.Roots())
			{
				Collect(root.transform, root.name, all);
			}
			GameObject found = all.LastOrDefault(p => p.Key == spec).Value;
			if (found == null)
			{
				found = all.LastOrDefault(p => (p.Value.GetComponent<Button>() != null || p.Value.GetComponent<Toggle>() != null)
					&& string.Equals(Label(p.Value).Trim(), spec, StringComparison.OrdinalIgnoreCase)).Value;
			}
			if (found == null)
			{
				found = all.LastOrDefault(p => p.Key.EndsWith("/" + spec) && ExecuteEvents.GetEventHandler<IPointerClickHandler>(p.Value) != null).Value;
			}
			if (found == null)
			{
				Console.Out.WriteLine("[Host] nothing to click at: " + spec);
			}
			return found;
		}

		private static void Collect(Transform t, string path, List<KeyValuePair<string, GameObject>> all)
		{
			if (!t.gameObject.activeSelf)
			{
				return;
			}
			all.Add(new KeyValuePair<string, GameObject>(path, t.gameObject));
			for (int i = 0; i < t.childCount; i++)
			{
				Collect(t.GetChild(i), path + "/" + t.GetChild(i).name, all);
			}
		}

		private static PointerEventData NewPointer()
		{
			return new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, clickCount = 1 };
		}

		private void Hover(GameObject target, PointerEventData data)
		{
			if (hovered == target)
			{
				return;
			}
			if (hovered != null)
			{
				ExecuteEvents.ExecuteHierarchy(hovered, data, ExecuteEvents.pointerExitHandler);
			}
			hovered = target;
			data.pointerEnter = target;
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerEnterHandler);
		}

		// As Unity's input module sends a click: enter, down, up, click (the click goes to the pressed object if it is the click handler).
		private void Click(string spec)
		{
			GameObject target = FindTarget(spec);
			if (target == null)
			{
				return;
			}
			if (!TakesRaycasts(target))
			{
				Console.Out.WriteLine("[Host] takes no clicks (no graphic there is a raycast target): " + spec);
				return;
			}
			PointerEventData data = NewPointer();
			Hover(target, data);
			GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			if (pressed == null)
			{
				pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			}
			data.pointerPress = pressed;
			ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
			GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			if (pressed != null && pressed == clickHandler)
			{
				ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
			}
		}

		// As Unity's input module sends a drag of "PATH-OR-LABEL DX": down, begin drag, one drag a frame as the mouse moves DX pixels
		// across in 0.2 s, end drag, up (no click).
		private void Drag(string arg)
		{
			int space = arg.LastIndexOf(' ');
			GameObject target = space < 0 ? null : FindTarget(arg.Substring(0, space));
			if (target == null)
			{
				return;
			}
			float dx = float.Parse(arg.Substring(space + 1), CultureInfo.InvariantCulture);
			PointerEventData data = NewPointer();
			Hover(target, data);
			Vector3 start = Engine.MousePosition;
			GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			GameObject dragged = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.beginDragHandler);
			const int steps = 12;
			for (int i = 1; i <= steps; i++)
			{
				Engine.MousePosition = start + new Vector3(dx * i / steps, 0f, 0f);
				data.position = Engine.MousePosition;
				Frame();
				ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
			}
			ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler);
			ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
		}

		// As Unity's raycast: an object whose graphics (its own and its children's) all have raycastTarget off is not hit; one without graphics is.
		private static bool TakesRaycasts(GameObject go)
		{
			Graphic[] graphics = go.GetComponentsInChildren<Graphic>();
			return graphics.Length == 0 || graphics.Any(g => g.raycastTarget);
		}

		// Types into the selected input field, or the only active one. Into a selected slider or dropdown (clicked first) it sets the value
		// (a number, or the option's text), as dragging the handle or picking from the list would.
		private static void Type(string text)
		{
			if (SetSelectedValue(text))
			{
				return;
			}
			TMP_InputField field = FocusedInput();
			if (field == null)
			{
				List<TMP_InputField> fields = UnityEngine.Object.FindObjectsOfType<TMP_InputField>().Where(f => f.isActiveAndEnabled).ToList();
				if (fields.Count != 1)
				{
					Console.Out.WriteLine("[Host] " + (fields.Count == 0 ? "no input field to type into" : "several input fields: click one first"));
					return;
				}
				field = fields[0];
			}
			field.ActivateInputField();
			field.text = text;
		}

		private static bool SetSelectedValue(string text)
		{
			GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
			Slider slider = selected != null ? selected.GetComponent<Slider>() : null;
			TMP_Dropdown dropdown = selected != null ? selected.GetComponent<TMP_Dropdown>() : null;
			if (slider != null && slider.isActiveAndEnabled && slider.IsInteractable())
			{
				slider.value = float.Parse(text, CultureInfo.InvariantCulture);
				return true;
			}
			if (dropdown != null && dropdown.isActiveAndEnabled && dropdown.IsInteractable())
			{
				int index = dropdown.options.FindIndex(o => o.text == text);
				if (index < 0)
				{
					Console.Out.WriteLine("[Host] no such option: " + text);
				}
				else
				{
					dropdown.value = index;
				}
				return true;
			}
			return false;
		}

		private static TMP_InputField FocusedInput()
		{
			GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
			TMP_InputField field = selected != null ? selected.GetComponent<TMP_InputField>() : null;
			return field != null && field.isActiveAndEnabled ? field : null;
		}

		// Return on a focused input field submits it (ends the edit), as the field itself does in Unity.
		private static void Submit(KeyCode key)
		{
			TMP_InputField field = FocusedInput();
			if ((key == KeyCode.Return || key == KeyCode.KeypadEnter) && field != null && field.isFocused)
			{
				ExecuteEvents.Execute(field.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
			}
		}
	}
}
