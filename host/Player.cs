// The host's part of Unity at run time: it loads scene 0, runs frames, and plays the user's clicks and
// typing from one command a line. Object names are paths as the hierarchy gives them (Login/userNameInput).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	public class Player
	{
		const float FrameTime = 1f / 30f;
		readonly TextWriter output;
		readonly Stopwatch clock = Stopwatch.StartNew();
		double lastFrame;

		public static readonly string Help =
			"commands: click PATH | send PATH METHOD [ARG] | type PATH TEXT | submit PATH | pick PATH ITEM\n" +
			"          | check PATH true|false | key KEY [SECONDS] | drag X1 Y1 X2 Y2 | touch PATH OTHER | wait SECONDS\n" +
			"          | show PATH | field PATH COMPONENT.FIELD[.FIELD|.INDEX..] | tree [PATH] | quit";

		/// <summary>Starts the game; a device account and id make it an Android device, as its account fetcher gives them.</summary>
		public Player(string loginServerAddress, int loginServerPort, TextWriter output, string deviceAccount = null, string deviceId = null)
		{
			this.output = output;
			Engine.Reset();
			Engine.AndroidDevice = deviceAccount == null ? null
				: new Dictionary<string, object> { { "GetCurrentAccount", deviceAccount }, { "GetDeviceId", deviceId ?? string.Empty } };
			Engine.LevelLoader = new Scenes(loginServerAddress, loginServerPort).BuildLevel;
			Engine.LoadLevel(0, false);
			Frame();
		}

		/// <summary>Runs one frame, as long as the time since the last one.</summary>
		public void Frame()
		{
			double now = clock.Elapsed.TotalSeconds;
			float dt = (float)Math.Min(Math.Max(now - lastFrame, 0.001), 0.1);
			lastFrame = now;
			Engine.Step(dt);
		}

		/// <summary>Runs frames for the given seconds of real time, doing what is given before each.</summary>
		public void Wait(float seconds, Action beforeFrame = null)
		{
			double end = clock.Elapsed.TotalSeconds + seconds;
			while (clock.Elapsed.TotalSeconds < end)
			{
				Thread.Sleep((int)(FrameTime * 1000));
				if (beforeFrame != null)
				{
					beforeFrame();
				}
				Frame();
			}
		}

		/// <summary>Presses the left button at one screen point, moves the pointer to the other over half a second, and lets go there.</summary>
		void Drag(Vector3 from, Vector3 to)
		{
			Engine.Pointer(from, true);
			Frame();
			double start = clock.Elapsed.TotalSeconds;
			Wait(0.5f, () => Engine.Pointer(Vector3.Lerp(from, to, (float)((clock.Elapsed.TotalSeconds - start) / 0.5)), true));
			Engine.Pointer(to, true);
			Frame();
			Engine.Pointer(to, false);
			Frame();
		}

		/// <summary>Carries out one command line; returns false on quit.</summary>
		public bool Execute(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#", StringComparison.Ordinal))
			{
				return true;
			}
			string rest = words.Length > 2 ? words[2] : "";
			try
			{
				switch (words[0])
				{
					case "quit":
						Engine.Quit();
						return false;
					case "wait":
						Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
						return true;
					case "click":
						Click(Find(words[1]));
						break;
					case "send":
						Send(Find(words[1]), rest);
						break;
					case "type":
						UIInput input = Find(words[1]).GetComponent<UIInput>();
						UICamera.selectedObject = input.gameObject;
						input.text = rest;
						break;
					case "submit":
						Find(words[1]).GetComponent<UIInput>().Submit();
						break;
					case "pick":
						Find(words[1]).GetComponent<UIPopupList>().selection = rest;
						break;
					case "check":
						Find(words[1]).GetComponent<UICheckbox>().isChecked = bool.Parse(rest);
						break;
					case "key":
						KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1]);
						Engine.PressKey(key);
						Wait(rest == "" ? 0f : float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture), () => Engine.PressKey(key));
						break;
					case "touch":
						Find(words[1]).SendMessage("OnTriggerEnter", Find(rest).GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
						break;
					case "drag":
						float[] at = Array.ConvertAll((words[1] + " " + rest).Split(' '), n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture));
						Drag(new Vector3(at[0], at[1], 0), new Vector3(at[2], at[3], 0));
						break;
					case "show":
						Show(Find(words[1]));
						break;
					case "field":
						output.WriteLine(Describe(FieldValue(Find(words[1]), rest)));
						break;
					case "tree":
						Tree(words.Length > 1 ? Find(words[1]).transform : null);
						break;
					default:
						output.WriteLine(Help);
						return true;
				}
			}
			catch (Exception e) when (e is HostException || e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				output.WriteLine("error: " + e.Message);
			}
			catch (NullReferenceException)
			{
				output.WriteLine("error: " + words[1] + " has no such component");
			}
			Frame();
			return true;
		}

		class HostException : Exception
		{
			public HostException(string message) : base(message)
			{
			}
		}

		/// <summary>Finds an object by its path from a root, or from an object found by its name anywhere.</summary>
		public static GameObject Find(string path)
		{
			string[] parts = path.Split(new[] { '/' }, 2);
			foreach (GameObject root in Engine.RootObjects())
			{
				if (root.name == parts[0])
				{
					Transform found = parts.Length > 1 ? Below(root.transform, parts[1]) : root.transform;
					if (found != null)
					{
						return found.gameObject;
					}
				}
			}
			foreach (GameObject root in Engine.RootObjects())
			{
				foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
				{
					Transform found = t.name != parts[0] ? null : parts.Length > 1 ? Below(t, parts[1]) : t;
					if (found != null)
					{
						return found.gameObject;
					}
				}
			}
			throw new HostException("no object " + path);
		}

		// A path below an object, as Transform.Find takes it, where "NAME#N" is the Nth child of that name (from 1):
		// a list's rows often share one.
		static Transform Below(Transform from, string path)
		{
			foreach (string part in path.Split('/'))
			{
				string[] nameAndIndex = part.Split('#');
				int index = nameAndIndex.Length > 1 ? int.Parse(nameAndIndex[1]) : 1;
				Transform next = null;
				for (int i = 0; i < from.childCount && next == null; i++)
				{
					if (from.GetChild(i).name == nameAndIndex[0] && --index == 0)
					{
						next = from.GetChild(i);
					}
				}
				if (next == null)
				{
					return null;
				}
				from = next;
			}
			return from;
		}

		// What NGUI's camera does when the pointer clicks an object: selects it and sends OnClick.
		void Click(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				throw new HostException(go.name + " is not shown");
			}
			UIButton button = go.GetComponent<UIButton>();
			if (button != null && !button.isEnabled)
			{
				throw new HostException(go.name + " is disabled");
			}
			UICamera.selectedObject = go;
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		// What a prefab's UIButtonMessage does: sends its function name, here with an optional argument.
		static void Send(GameObject go, string methodAndArgument)
		{
			string[] parts = methodAndArgument.Split(new[] { ' ' }, 2);
			if (parts.Length == 1)
			{
				go.SendMessage(parts[0], SendMessageOptions.DontRequireReceiver);
				return;
			}
			object argument = int.TryParse(parts[1], out int number) ? (object)number : parts[1];
			go.SendMessage(parts[0], argument, SendMessageOptions.DontRequireReceiver);
		}

		void Show(GameObject go)
		{
			foreach (UILabel label in go.GetComponentsInChildren<UILabel>())
			{
				output.WriteLine(PathOf(label.transform, go.transform) + ": " + label.text);
			}
		}

		static string PathOf(Transform t, Transform from)
		{
			string path = t.name;
			for (Transform p = t; p != from && p.parent != null; p = p.parent)
			{
				path = p.parent.name + "/" + path;
			}
			return path;
		}

		void Tree(Transform from)
		{
			if (from == null)
			{
				foreach (GameObject root in Engine.RootObjects())
				{
					Tree(root.transform, "");
				}
			}
			else
			{
				Tree(from, "");
			}
		}

		void Tree(Transform t, string indent)
		{
			StringBuilder line = new StringBuilder(indent + t.name);
			if (!t.gameObject.activeSelf)
			{
				line.Append(" (hidden)");
			}
			foreach (MonoBehaviour script in t.GetComponents<MonoBehaviour>())
			{
				line.Append(" [" + script.GetType().Name + "]");
			}
			output.WriteLine(line);
			for (int i = 0; i < t.childCount; i++)
			{
				Tree(t.GetChild(i), indent + "  ");
			}
		}

		// COMPONENT.FIELD[.FIELD..]: a component's field or property, and on through the values' own members.
		static object FieldValue(GameObject go, string path)
		{
			string[] names = path.Split('.');
			Component component = go.GetComponent(names[0]);
			if (component == null)
			{
				throw new HostException(go.name + " has no " + names[0]);
			}
			object value = component;
			for (int i = 1; i < names.Length; i++)
			{
				if (value == null)
				{
					throw new HostException(string.Join(".", names, 0, i) + " is null");
				}
				value = MemberValue(value, names[i]);
			}
			return value;
		}

		static object MemberValue(object target, string name)
		{
			if (target is IList list && int.TryParse(name, out int index))
			{
				if (index < 0 || index >= list.Count)
				{
					throw new HostException("no item " + index);
				}
				return list[index];
			}
			// The type's own member first, as a component's property before a base class's field of its name.
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, flags);
				if (field != null)
				{
					return field.GetValue(target);
				}
				PropertyInfo property = t.GetProperty(name, flags);
				if (property != null && property.GetIndexParameters().Length == 0)
				{
					return property.GetValue(target);
				}
			}
			throw new HostException(target.GetType().Name + " has no " + name);
		}

		static string Describe(object value)
		{
			if (value is IEnumerable list && !(value is string))
			{
				StringBuilder text = new StringBuilder();
				int i = 0;
				foreach (object item in list)
				{
					text.Append(i++ == 0 ? "" : "\n").Append("[" + (i - 1) + "] " + DescribeFields(item));
				}
				return i == 0 ? "(empty)" : text.ToString();
			}
			return DescribeFields(value);
		}

		// One level of an object's public fields, as name=value.
		static string DescribeFields(object value)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Object)
			{
				return value is Object o ? o.name : value == null ? "null" : value.ToString();
			}
			StringBuilder text = new StringBuilder();
			foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				object fieldValue = field.GetValue(value);
				string shown = fieldValue is ICollection items ? "(" + items.Count + " items)" : Convert.ToString(fieldValue);
				text.Append(text.Length == 0 ? "" : " ").Append(field.Name + "=" + shown);
			}
			return text.Length == 0 ? value.ToString() : text.ToString();
		}
	}
}
