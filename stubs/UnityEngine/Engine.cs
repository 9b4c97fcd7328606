// Stand-in for the Unity 4 engine (UnityEngine.dll): the player loop. Not Unity's code: it plays the
// engine's part for the game's scripts (lifecycle messages by name, frames, coroutines, Invoke,
// SendMessage, Instantiate, Destroy, level loading) so that they run without the engine. The host
// program and the tests drive it through this class, which is not part of Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> pendingStart = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<LevelRequest> levelRequests = new List<LevelRequest>();
		static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		static int building;
		static float fixedTime;

		/// <summary>Builds the root objects of a level; the host registers it.</summary>
		public static Action<int> LevelLoader;

		/// <summary>The device Android's Java bridge answers for, by static method name; null off Android.</summary>
		public static Dictionary<string, object> AndroidDevice;

		/// <summary>Every exception a script threw into the engine, as Unity logs and survives them.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		class PendingInvoke
		{
			public MonoBehaviour target;
			public string method;
			public float at;
			public float repeat;
		}

		class LevelRequest
		{
			public int index;
			public bool additive;
			public AsyncOperation operation;
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static List<GameObject> AllObjects()
		{
			return objects.FindAll(go => !go.destroyed && !go.isPrefab);
		}

		/// <summary>The root objects of the loaded levels, active or not, in the order they were made.</summary>
		public static List<GameObject> RootObjects()
		{
			return AllObjects().FindAll(go => go.transform.parent == null);
		}

		/// <summary>Makes an object an asset as a prefab is: kept out of the scene, its scripts not run.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			go.isPrefab = true;
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.isPrefab = true;
			}
			return go;
		}

		/// <summary>Runs one frame of dt seconds: Start, FixedUpdate, Update, invokes, coroutines, LateUpdate, destroys, level loads.</summary>
		public static void Step(float dt)
		{
			Time.Advance(dt);
			RunPendingStarts();
			fixedTime += Time.deltaTime;
			float frameTime = Time.deltaTime;
			Time.deltaTime = Time.fixedDeltaTime;
			while (fixedTime >= Time.fixedDeltaTime)
			{
				fixedTime -= Time.fixedDeltaTime;
				CallOnAll("FixedUpdate");
			}
			Time.deltaTime = frameTime;
			CallOnAll("Update");
			RunInvokes();
			RunCoroutines();
			CallOnAll("LateUpdate");
			RunDestroys();
			RunLevelRequests();
			Input.pressed.Clear();
			Input.heldBefore = Input.held;
		}

		/// <summary>Holds a key down for the next frame.</summary>
		public static void PressKey(KeyCode key)
		{
			Input.pressed.Add(key);
		}

		/// <summary>Puts the pointer at a screen position for the next frame, the left button held or not.</summary>
		public static void Pointer(Vector3 position, bool held)
		{
			Input.pointer = position;
			Input.held = held;
		}

		/// <summary>Sends OnApplicationQuit, then destroys every object, as the player does when it closes.</summary>
		public static void Quit()
		{
			foreach (GameObject go in AllObjects())
			{
				foreach (Component c in go.components.ToArray())
				{
					Call(c, "OnApplicationQuit");
				}
			}
			foreach (GameObject go in RootObjects())
			{
				DestroyNow(go);
			}
		}

		/// <summary>Destroys every object and pending call: a new, empty player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			objects.Clear();
			pendingStart.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			levelRequests.Clear();
			Exceptions.Clear();
			Application.loadedLevelIndex = 0;
			Time.Reset();
			PlayerPrefs.Reload();
		}

		static void RunPendingStarts()
		{
			foreach (Component c in pendingStart.ToArray())
			{
				if (c.destroyed)
				{
					pendingStart.Remove(c);
				}
				else if (IsRunning(c))
				{
					pendingStart.Remove(c);
					c.started = true;
					Call(c, "Start");
				}
			}
		}

		static bool IsRunning(Component c)
		{
			Behaviour b = c as Behaviour;
			return !c.destroyed && c.awoken && (b == null || b.isEnabled) && c.owner.activeInHierarchy;
		}

		static void CallOnAll(string message)
		{
			foreach (GameObject go in AllObjects())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c.started && IsRunning(c))
					{
						Call(c, message);
					}
				}
			}
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke invoke in invokes.ToArray())
			{
				if (!invokes.Contains(invoke) || invoke.at > Time.time)
				{
					continue;
				}
				if (invoke.target.destroyed)
				{
					invokes.Remove(invoke);
					continue;
				}
				if (invoke.repeat > 0f)
				{
					invoke.at += invoke.repeat;
				}
				else
				{
					invokes.Remove(invoke);
				}
				if (!Call(invoke.target, invoke.method))
				{
					Debug.LogError("Trying to Invoke method: " + invoke.target.GetType().Name + "." + invoke.method + " couldn't be called.");
				}
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed)
				{
					coroutines.Remove(co);
					continue;
				}
				if (co.waitingFor is Coroutine inner && !inner.done)
				{
					continue;
				}
				if (co.waitingFor is AsyncOperation op && !op.isDone)
				{
					continue;
				}
				// A coroutine goes on from a yield no sooner than the next frame.
				if (co.resumeAt > Time.time || co.startFrame == Time.frameCount)
				{
					continue;
				}
				Advance(co);
				if (co.done)
				{
					coroutines.Remove(co);
				}
			}
		}

		static void Advance(Coroutine co)
		{
			co.waitingFor = null;
			co.resumeAt = 0f;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					co.stack.Clear();
					break;
				}
				if (!moved)
				{
					co.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				// A yield of any other value, null included, waits for the coroutine pass of a
				// later frame; a WaitForEndOfFrame is treated the same, unlike Unity, which
				// resumes it at the end of the current frame.
				if (current is WaitForSeconds wait)
				{
					co.resumeAt = Time.time + wait.seconds;
				}
				else if (current is Coroutine || current is AsyncOperation)
				{
					co.waitingFor = current;
				}
				return;
			}
			co.done = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.methodName = methodName;
			co.startFrame = Time.frameCount;
			co.stack.Push(routine);
			Advance(co);
			if (!co.done)
			{
				coroutines.Add(co);
			}
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.owner == owner && (methodName == null || co.methodName == methodName))
				{
					co.done = true;
					coroutines.Remove(co);
				}
			}
		}

		internal static void Invoke(MonoBehaviour target, string method, float delay, float repeat)
		{
			invokes.Add(new PendingInvoke { target = target, method = method, at = Time.time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return invokes.Exists(i => i.target == target && i.method == method);
		}

		// ---------------------------------------------------------------- lifecycle

		internal static void ComponentAdded(Component c)
		{
			if (building == 0 && c.owner.activeInHierarchy)
			{
				Wake(c);
			}
		}

		static void Wake(Component c)
		{
			if (c.destroyed)
			{
				return;
			}
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
				if (!c.started && !pendingStart.Contains(c))
				{
					pendingStart.Add(c);
				}
			}
			Behaviour b = c as Behaviour;
			if (!c.destroyed && !c.onEnableCalled && (b == null || b.isEnabled) && c.owner.activeInHierarchy)
			{
				c.onEnableCalled = true;
				Call(c, "OnEnable");
			}
		}

		// Awake and OnEnable for the components of those objects that are active, as a new object gets them.
		static void WakeActive(List<GameObject> made)
		{
			foreach (GameObject go in made)
			{
				if (go.activeInHierarchy)
				{
					foreach (Component c in go.components.ToArray())
					{
						Wake(c);
					}
				}
			}
		}

		static void Disable(Component c)
		{
			if (c.onEnableCalled)
			{
				c.onEnableCalled = false;
				Call(c, "OnDisable");
			}
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (building > 0 || go.isPrefab)
			{
				return;
			}
			List<GameObject> subtree = new List<GameObject>();
			CollectSubtree(go, subtree);
			foreach (GameObject o in subtree)
			{
				if (o.activeInHierarchy != nowActive)
				{
					continue;
				}
				foreach (Component c in o.components.ToArray())
				{
					if (nowActive)
					{
						Wake(c);
					}
					else
					{
						Disable(c);
						if (c is MonoBehaviour mb)
						{
							StopCoroutines(mb, null);
						}
					}
				}
			}
		}

		static void CollectSubtree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.transform.children.ToArray())
			{
				CollectSubtree(child.gameObject, into);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (building > 0 || b.owner == null || !b.owner.activeInHierarchy)
			{
				return;
			}
			if (b.isEnabled)
			{
				Wake(b);
			}
			else
			{
				Disable(b);
			}
		}

		// ---------------------------------------------------------------- destroy

		internal static void Destroy(Object obj, float delay)
		{
			if ((object)obj != null)
			{
				destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			}
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
			{
				if (entry.Value <= Time.time)
				{
					destroyQueue.Remove(entry);
					DestroyNow(entry.Key);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			// A Transform is never destroyed here and nothing is logged, whereas Unity also
			// refuses but logs an error.
			if ((object)obj == null || obj.destroyed || obj is Transform)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = obj as Component;
				if (c != null)
				{
					Disable(c);
					if (c.awoken)
					{
						Call(c, "OnDestroy");
					}
					Forget(c);
					c.owner.components.Remove(c);
				}
				obj.destroyed = true;
				return;
			}
			List<GameObject> subtree = new List<GameObject>();
			CollectSubtree(go, subtree);
			foreach (GameObject o in subtree)
			{
				foreach (Component c in o.components.ToArray())
				{
					Disable(c);
				}
			}
			foreach (GameObject o in subtree)
			{
				foreach (Component c in o.components.ToArray())
				{
					if (c.awoken && !c.destroyed)
					{
						Call(c, "OnDestroy");
					}
				}
			}
			go.transform.SetParentKeepLocal(null);
			foreach (GameObject o in subtree)
			{
				o.destroyed = true;
				foreach (Component c in o.components)
				{
					c.destroyed = true;
					Forget(c);
				}
				objects.Remove(o);
			}
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			pendingStart.Remove(c);
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb, null);
				invokes.RemoveAll(i => i.target == mb);
			}
		}

		// ---------------------------------------------------------------- instantiate

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, asset, new Dictionary<Object, Object>());
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone;
			building++;
			try
			{
				clone = CloneHierarchy(source, map);
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component && !(pair.Key is Transform))
					{
						CopyFields(pair.Key, pair.Value, map);
					}
				}
			}
			finally
			{
				building--;
			}
			clone.name = source.name + "(Clone)";
			if (position.HasValue)
			{
				clone.transform.position = position.Value;
				clone.transform.rotation = rotation.Value;
			}
			List<GameObject> subtree = new List<GameObject>();
			CollectSubtree(clone, subtree);
			WakeActive(subtree);
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.owner = copy;
				if (c is Behaviour b)
				{
					((Behaviour)cc).isEnabled = b.isEnabled;
				}
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
			{
				if (!child.destroyed)
				{
					CloneHierarchy(child.gameObject, map).transform.SetParentKeepLocal(copy.transform);
				}
			}
			return copy;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
				&& t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly || (!engineType && !IsSerialized(field)))
					{
						continue;
					}
					if (TryCloneValue(field.GetValue(source), map, depth, out object value))
					{
						field.SetValue(target, value);
					}
				}
			}
		}

		static bool IsSerialized(FieldInfo field)
		{
			return (field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute), false)) || field.IsDefined(typeof(SerializeField), false);
		}

		// Copies a field's value as Unity's serializer does: engine objects by reference (pointed at the
		// copies inside the cloned hierarchy), arrays, lists and the scripts' [Serializable] classes by value.
		static bool TryCloneValue(object value, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = value;
			// Every struct is copied as is, even one without [Serializable], which Unity's
			// serializer leaves at its fresh value in the clone.
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return true;
			}
			if (value is Object o)
			{
				if ((object)o != null && map.TryGetValue(o, out Object mapped))
				{
					result = mapped;
				}
				return true;
			}
			if (depth > 7)
			{
				return false;
			}
			Type type = value.GetType();
			if (value is Array array)
			{
				// A multidimensional array is copied shallowly, so its element references are
				// shared, whereas Unity's serializer skips such fields and the clone keeps its own
				// fresh value.
				if (array.Rank > 1)
				{
					result = array.Clone();
					return true;
				}
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					TryCloneValue(array.GetValue(i), map, depth + 1, out object element);
					copy.SetValue(element, i);
				}
				result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					TryCloneValue(item, map, depth + 1, out object element);
					copy.Add(element);
				}
				result = copy;
				return true;
			}
			// Unity serializes the scripts' own [Serializable] classes, not the framework's (an ArrayList keeps
			// the new object's own value).
			if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
				&& !(type.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(value, copy, map, depth + 1);
				result = copy;
				return true;
			}
			return false;
		}

		// ---------------------------------------------------------------- messages

		/// <summary>Calls a message on a component by name, as the engine does: the most derived declaration,
		/// public or not. Returns whether the component has it.</summary>
		internal static bool Call(Component target, string name, object arg = null, bool withArg = false)
		{
			MethodInfo method = null;
			foreach (MethodInfo candidate in Methods(target.GetType(), name))
			{
				int count = candidate.GetParameters().Length;
				if (count == 0 && method == null)
				{
					method = candidate;
				}
				else if (count == 1 && withArg && (arg == null ? !candidate.GetParameters()[0].ParameterType.IsValueType
					: candidate.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
				{
					method = candidate;
					break;
				}
			}
			if (method == null)
			{
				return false;
			}
			try
			{
				object returned = method.Invoke(target, method.GetParameters().Length == 1 ? new object[] { arg } : null);
				if (returned is IEnumerator routine && target is MonoBehaviour mb)
				{
					StartCoroutine(mb, routine, name);
				}
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed)
				{
					received |= Call(c, name, arg, true);
				}
			}
			return received;
		}

		/// <summary>Sends OnLevelWasLoaded to every active object.</summary>
		static void SendLevelLoaded(int level)
		{
			foreach (GameObject go in AllObjects())
			{
				if (go.activeInHierarchy)
				{
					foreach (Component c in go.components.ToArray())
					{
						Call(c, "OnLevelWasLoaded", level, true);
					}
				}
			}
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			foreach (MethodInfo m in Methods(type, name))
			{
				if (m.GetParameters().Length == parameters)
				{
					return m;
				}
			}
			return null;
		}

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			if (!methodCache.TryGetValue(key, out MethodInfo[] found))
			{
				found = new MethodInfo[0];
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					List<MethodInfo> declared = new List<MethodInfo>();
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						{
							declared.Add(m);
						}
					}
					if (declared.Count > 0)
					{
						found = declared.ToArray();
						break;
					}
				}
				methodCache[key] = found;
			}
			return found;
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static Type FindType(string name)
		{
			if (!typeCache.TryGetValue(name, out Type found))
			{
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					found = assembly.GetType(name) ?? assembly.GetType("UnityEngine." + name);
					if (found != null)
					{
						break;
					}
				}
				typeCache[name] = found;
			}
			return found;
		}

		// ---------------------------------------------------------------- levels

		internal static AsyncOperation RequestLevel(int index, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			levelRequests.Add(new LevelRequest { index = index, additive = additive, operation = op });
			return op;
		}

		internal static bool IsLoadingLevel()
		{
			return levelRequests.Count > 0;
		}

		static void RunLevelRequests()
		{
			foreach (LevelRequest request in levelRequests.ToArray())
			{
				if (!request.operation.allowSceneActivation)
				{
					request.operation.progress = 0.9f;
					continue;
				}
				levelRequests.Remove(request);
				LoadLevel(request.index, request.additive);
				request.operation.progress = 1f;
				request.operation.isDone = true;
			}
		}

		/// <summary>Makes objects as a level's are made: all of them first, then each active one gets
		/// Awake and OnEnable.</summary>
		public static void Build(Action build)
		{
			HashSet<GameObject> before = new HashSet<GameObject>(AllObjects());
			building++;
			try
			{
				build();
			}
			finally
			{
				building--;
			}
			WakeActive(AllObjects().FindAll(go => !before.Contains(go)));
		}

		/// <summary>Loads a level now: drops the objects a non-additive load drops, builds the level
		/// through LevelLoader, then sends OnLevelWasLoaded.</summary>
		public static void LoadLevel(int index, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in AllObjects())
				{
					if (go.transform.parent == null && !go.keepOnLoad)
					{
						DestroyNow(go);
					}
				}
				Application.loadedLevelIndex = index;
			}
			Build(() =>
			{
				if (LevelLoader != null)
				{
					LevelLoader(index);
				}
			});
			SendLevelLoaded(index);
		}
	}
}
