// Stand-in for the Unity 4 engine (UnityEngine.dll): time, input, screen, stored preferences, the
// application and levels, logging, and the immediate-mode GUI. Not Unity's code: a plain replacement
// written from what the game's scripts use. Input reports only the keys the host presses; GUI draws nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static float scale = 1f;

		// Inside FixedUpdate, as in Unity, the fixed step.
		public static float deltaTime { get; internal set; }
		public static float time { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)clock.Elapsed.TotalSeconds; }
		}

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * scale;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			deltaTime = 0f;
			time = 0f;
			frameCount = 0;
			scale = 1f;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Plus = 43, Minus = 45,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51,
		A = 97, C = 99, D = 100, F = 102, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121,
		Delete = 127, KeypadMinus = 269, KeypadPlus = 270,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, End = 279,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306
	}

	// Only the keys the host presses (Engine.PressKey) are down, for one frame, and the left button is held only
	// where the host drags the pointer (Engine.Pointer); otherwise the host plays the user through the scripts' own
	// handlers instead.
	public sealed class Input
	{
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static Vector3 pointer;
		internal static bool held;
		internal static bool heldBefore;

		public static bool anyKey { get { return pressed.Count > 0; } }
		public static Vector3 mousePosition { get { return pointer; } }
		public static int touchCount { get { return 0; } }

		// Unity's default axes: the arrow keys and WASD.
		public static float GetAxis(string axisName)
		{
			if (axisName == "Horizontal")
			{
				return (pressed.Contains(KeyCode.RightArrow) || pressed.Contains(KeyCode.D) ? 1f : 0f) - (pressed.Contains(KeyCode.LeftArrow) || pressed.Contains(KeyCode.A) ? 1f : 0f);
			}
			if (axisName == "Vertical")
			{
				return (pressed.Contains(KeyCode.UpArrow) || pressed.Contains(KeyCode.W) ? 1f : 0f) - (pressed.Contains(KeyCode.DownArrow) || pressed.Contains(KeyCode.S) ? 1f : 0f);
			}
			return 0f;
		}
		public static bool GetKey(KeyCode key) { return pressed.Contains(key); }
		/// <summary>
		/// The name is ignored and the answer is always false, whereas Unity reports whether the
		/// named key is held.
		/// </summary>
		public static bool GetKey(string name) { return false; }
		/// <summary>
		/// This is the same test as GetKey; Unity answers true only in the frame the key went down.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !heldBefore; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !held && heldBefore; }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentOutOfRangeException("index", "no touches");
		}
	}

	public sealed class Screen
	{
		/// <summary>
		/// The size is fixed at 1024 by 768 whatever the window, whereas Unity reports the actual
		/// screen size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static bool showCursor { get; set; } = true;

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height }; }
		}
	}

	// Kept in a JSON file (PlayerPrefs.json in the working folder, or the file the UNITY_PLAYERPREFS
	// variable names), so that a second start reads what the first one stored.
	public sealed class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;

		static string FilePath
		{
			get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.json"; }
		}

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		static void Store(string key, JsonElement value)
		{
			Values[key] = value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		/// <summary>Forgets what was read, so the next call reads the file again (a new start).</summary>
		internal static void Reload()
		{
			values = null;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Store(key, JsonSerializer.SerializeToElement(value));
		}

		public static void SetString(string key, string value)
		{
			Store(key, JsonSerializer.SerializeToElement(value ?? ""));
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
			}
		}

		public static void DeleteAll()
		{
			Values.Clear();
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		/// <summary>
		/// Does nothing here, because every Set and Delete above already writes the file; Unity
		/// writes its preferences on Save or when the application quits.
		/// </summary>
		public static void Save()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7,
		IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public sealed class Application
	{
		internal static int loadedLevelIndex;

		public static int loadedLevel { get { return loadedLevelIndex; } }
		public static bool isLoadingLevel { get { return Engine.IsLoadingLevel(); } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		/// <summary>
		/// Always LinuxPlayer, whatever system the host runs on, whereas Unity reports the platform
		/// actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate { get; set; } = -1;

		public static void LoadLevel(int index)
		{
			Engine.RequestLevel(index, false);
		}

		public static void LoadLevelAdditive(int index)
		{
			Engine.RequestLevel(index, true);
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return Engine.RequestLevel(index, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(int index)
		{
			return Engine.RequestLevel(index, true);
		}

		// Every level is in the build, so none waits for streaming.
		public static bool CanStreamedLevelBeLoaded(int levelIndex)
		{
			return true;
		}

		public static float GetStreamProgressForLevel(int levelIndex)
		{
			return 1f;
		}

		public static void OpenURL(string url)
		{
			// Only prints the address; Unity opens it with the system's browser or mail program.
			Console.WriteLine("[OpenURL] " + url);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			// Prints the call, whereas Unity's web player calls the named JavaScript function of
			// the hosting page.
			Console.WriteLine("[ExternalCall] " + functionName + "(" + string.Join(", ", args) + ")");
		}

		public static void Quit()
		{
			Console.WriteLine("[Quit]");
			Engine.Quit();
		}
	}

	public sealed class Resources
	{
		public static AsyncOperation UnloadUnusedAssets()
		{
			// Unloads nothing and returns an operation that is already done, whereas Unity frees
			// unreferenced assets over the following frames.
			return new AsyncOperation { isDone = true, progress = 1f };
		}
	}

	public sealed class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void Log(object message, Object context)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogError(object message, Object context)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	// No physics runs: a ray hits nothing.
	public class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return new RaycastHit[0];
		}
	}

	public sealed class RenderSettings : Object
	{
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
	}

	public sealed class StaticBatchingUtility
	{
		/// <summary>
		/// Combines nothing, whereas Unity merges the objects' meshes for static batching.
		/// </summary>
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
		{
		}
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}

	// The immediate-mode GUI draws nothing and no button is ever pressed.
	public class GUI
	{
		public static GUISkin skin { get; set; }

		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
		public static string TextField(Rect position, string text, int maxLength) { return text; }
	}

	public sealed class GUILayoutOption
	{
	}

	public class GUILayout
	{
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
	}

	public class GUIContent
	{
		public GUIContent()
		{
		}

		public GUIContent(string text)
		{
			this.text = text;
		}

		public string text { get; set; }
	}

	public class GUIUtility
	{
		public static int hotControl { get; set; }
	}

	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5
	}

	public sealed class Event
	{
		public static Event current { get; set; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public KeyCode keyCode { get; set; }
		public EventType type { get; set; }
	}

	// Used by the scripts as a clipboard; this one keeps the text in the process.
	public class TextEditor
	{
		static string clipboard = "";
		public GUIContent content = new GUIContent("");

		public void SelectAll()
		{
		}

		/// <summary>
		/// Takes all of content.text, since SelectAll keeps no selection, and never touches the
		/// system clipboard, unlike Unity.
		/// </summary>
		public void Copy()
		{
			clipboard = content.text ?? "";
		}

		public bool Paste()
		{
			content.text = clipboard;
			return clipboard.Length > 0;
		}
	}

	// Android's Java bridge is not here: any call fails as it does off Android, unless the host names a
	// device (Engine.AndroidDevice). Then a static field is an object of the device, and a static method
	// answers the device's value for its name.
	public class AndroidJavaObject : IDisposable
	{
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			object answer;
			if (Engine.AndroidDevice == null || !Engine.AndroidDevice.TryGetValue(methodName, out answer))
			{
				throw new InvalidOperationException("AndroidJavaObject is only available on Android");
			}
			return (ReturnType)answer;
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (Engine.AndroidDevice == null)
			{
				throw new InvalidOperationException("AndroidJavaObject is only available on Android");
			}
			return (FieldType)(object)new AndroidJavaObject();
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
		}
	}

	public sealed class AndroidJNI
	{
		public static int AttachCurrentThread()
		{
			return -1;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
