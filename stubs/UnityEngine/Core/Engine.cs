// The engine stand-in's runtime: runs the game's scripts the way the Unity player does (messages, frames,
// coroutines, Invoke, Instantiate, deferred Destroy, scene loading). The start (player/) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Host
{
	public static class Engine
	{
		/// <summary>
		/// Each Frame advances game time by exactly this much, whatever the wall clock or
		/// Application.targetFrameRate; in Unity the step follows real frame time.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		private static readonly List<GameObject> s_roots = new List<GameObject>();
		private static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
		private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static readonly List<PendingInvoke> s_invokes = new List<PendingInvoke>();
		private static readonly List<Object> s_destroyQueue = new List<Object>();
		private static readonly Dictionary<int, System.Action> s_scenes = new Dictionary<int, System.Action>();
		private static readonly List<KeyValuePair<AsyncOperation, int>> s_sceneLoads = new List<KeyValuePair<AsyncOperation, int>>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> s_messages = new Dictionary<(Type, string, int), MethodInfo>();
		private static int s_loading;
		private static bool s_inEndOfFrame;
		private static float s_fixedTime;

		/// <summary>Set by Application.Quit; the start ends the program.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Exceptions thrown by the game's messages, logged and swallowed as Unity does.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		private class PendingInvoke
		{
			public MonoBehaviour m_target;
			public string m_method;
			public float m_due;
			public int m_frame;
		}

		public static IList<GameObject> Roots
		{
			get { return s_roots.AsReadOnly(); }
		}

		#region Scenes

		public static void RegisterScene(int buildIndex, System.Action build)
		{
			s_scenes[buildIndex] = build;
		}

		/// <summary>
		/// Unlike Unity, which finishes a scene load in a later frame, this destroys every root not
		/// kept by DontDestroyOnLoad and builds the new scene within the call.
		/// </summary>
		public static void LoadScene(int buildIndex)
		{
			foreach (GameObject root in s_roots.ToArray())
			{
				if (!root.m_dontDestroyOnLoad)
				{
					DestroyGameObject(root);
				}
			}
			// A build index with no registered builder throws KeyNotFoundException here; Unity
			// logs an error instead.
			Build(s_scenes[buildIndex]);
		}

		/// <summary>Runs a builder with messages held back, then wakes what it created, as a scene load does.</summary>
		public static void Build(System.Action build)
		{
			s_loading++;
			try
			{
				build();
			}
			finally
			{
				s_loading--;
			}
			if (s_loading == 0)
			{
				foreach (GameObject root in s_roots.ToArray())
				{
					Activate(root);
				}
			}
		}

		internal static AsyncOperation LoadSceneAsync(int buildIndex)
		{
			AsyncOperation op = new AsyncOperation();
			s_sceneLoads.Add(new KeyValuePair<AsyncOperation, int>(op, buildIndex));
			return op;
		}

		private static void ProcessSceneLoads()
		{
			foreach (KeyValuePair<AsyncOperation, int> load in s_sceneLoads.ToArray())
			{
				AsyncOperation op = load.Key;
				// Progress is made up: it rises by 0.15 a frame, capped at 0.9, and the scene then
				// loads on the first frame that allowSceneActivation is true; Unity's progress
				// follows the real loading.
				if (op.progress < 0.9f)
				{
					op.progress = Mathf.Min(0.9f, op.progress + 0.15f);
				}
				else if (op.allowSceneActivation)
				{
					s_sceneLoads.Remove(load);
					LoadScene(load.Value);
					op.progress = 1f;
					op.isDone = true;
				}
			}
		}

		internal static void RegisterRoot(GameObject go)
		{
			if (!s_roots.Contains(go))
			{
				s_roots.Add(go);
			}
		}

		internal static void UnregisterRoot(GameObject go)
		{
			s_roots.Remove(go);
		}

		#endregion

		#region Frame loop

		/// <summary>Runs one frame of 1/60 s game time.</summary>
		public static void Frame()
		{
			Time.Advance(FrameTime);
			RunStarts();
			float scaled = Time.deltaTime;
			while (s_fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				s_fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				RunMessage("FixedUpdate");
				Physics2D.Simulate(Time.fixedDeltaTime);
				Time.deltaTime = scaled;
			}
			RunStarts();
			RunMessage("Update");
			RunCoroutines(false);
			RunInvokes();
			RunMessage("LateUpdate");
			ProcessSceneLoads();
			s_inEndOfFrame = true;
			RunCoroutines(true);
			s_inEndOfFrame = false;
			ProcessDestroyQueue();
			Input.EndFrame();
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !QuitRequested; i++)
			{
				Frame();
			}
		}

		/// <summary>
		/// Only the start calls this; there is no device to pause or resume as in Unity.
		/// </summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (Behaviour b in s_behaviours.ToArray())
			{
				if (Object.IsAlive(b) && b.m_awoken && b.gameObject.activeInHierarchy)
				{
					Call(b, "OnApplicationPause", paused);
				}
			}
		}

		/// <summary>Sends a one-argument message (collisions, triggers) to every behaviour on an object.</summary>
		public static void SendMessage(GameObject go, string message, object arg)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && Object.IsAlive(b) && b.m_awoken)
				{
					Call(b, message, arg);
				}
			}
		}

		/// <summary>Destroys every object and clears the runtime, for a new run in the same process.</summary>
		public static void Reset()
		{
			foreach (GameObject root in s_roots.ToArray())
			{
				DestroyGameObject(root);
			}
			s_roots.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyQueue.Clear();
			s_sceneLoads.Clear();
			s_fixedTime = 0f;
			QuitRequested = false;
			Exceptions.Clear();
			Time.Reset();
			Input.EndFrame();
			Resources.ClearCache();
			PlayerPrefs.Reload();
		}

		private static void RunStarts()
		{
			bool started = true;
			while (started)
			{
				started = false;
				foreach (Behaviour b in s_behaviours.ToArray())
				{
					if (!b.m_started && b.m_awoken && Object.IsAlive(b) && b.isActiveAndEnabled)
					{
						b.m_started = true;
						started = true;
						object result = Call(b, "Start");
						IEnumerator routine = result as IEnumerator;
						if (routine != null && b is MonoBehaviour)
						{
							StartCoroutine((MonoBehaviour)b, routine, null);
						}
					}
				}
			}
		}

		private static void RunMessage(string message)
		{
			foreach (Behaviour b in s_behaviours.ToArray())
			{
				if (b.m_started && Object.IsAlive(b) && b.isActiveAndEnabled)
				{
					Call(b, message);
				}
			}
		}

		#endregion

		#region Messages

		private static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			var key = (type, name, paramCount);
			MethodInfo found;
			if (s_messages.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			s_messages[key] = found;
			return found;
		}

		private static object Call(Behaviour b, string message, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), message, args.Length);
			if (m == null)
			{
				return null;
			}
			try
			{
				return m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
				return null;
			}
		}

		public static void LogException(Exception e)
		{
			Exceptions.Add(e);
			Console.WriteLine("Exception: " + e);
		}

		internal static object InvokeByName(MonoBehaviour b, string method)
		{
			MethodInfo m = FindMethod(b.GetType(), method, 0);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + method + " couldn't be called.");
				return null;
			}
			try
			{
				return m.Invoke(b, null);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
				return null;
			}
		}

		#endregion

		#region Components and activation

		internal static Component AddComponentInternal(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = go;
			go.m_components.Add(c);
			Serializer.FillNulls(c);
			Behaviour b = c as Behaviour;
			if (b != null && !go.m_isAsset)
			{
				s_behaviours.Add(b);
			}
			return c;
		}

		internal static void ActivateComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && s_loading == 0 && !c.gameObject.m_isAsset && c.gameObject.activeInHierarchy)
			{
				AwakeAndEnable(b);
			}
		}

		private static void AwakeAndEnable(Behaviour b)
		{
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				Call(b, "Awake");
			}
			if (b.m_enabled && !b.m_enableCalled && Object.IsAlive(b) && b.gameObject.activeInHierarchy)
			{
				b.m_enableCalled = true;
				Call(b, "OnEnable");
			}
		}

		internal static void Activate(GameObject go)
		{
			if (s_loading > 0 || go.m_isAsset)
			{
				return;
			}
			ActivateTree(go);
		}

		private static void ActivateTree(GameObject go)
		{
			if (!go.m_activeSelf || go.m_destroyed)
			{
				return;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					return;
				}
				Behaviour b = c as Behaviour;
				if (b != null && Object.IsAlive(b))
				{
					AwakeAndEnable(b);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				if (go.activeInHierarchy)
				{
					ActivateTree(child.gameObject);
				}
			}
		}

		/// <summary>OnDisable for an object that is leaving the active hierarchy (its own flag already changed).</summary>
		internal static void Deactivate(GameObject go)
		{
			if (go.m_isAsset)
			{
				return;
			}
			DisableTree(go, true);
		}

		private static void DisableTree(GameObject go, bool isRoot)
		{
			if (!isRoot && !go.m_activeSelf)
			{
				return;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.m_enableCalled)
				{
					b.m_enableCalled = false;
					Call(b, "OnDisable");
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					StopCoroutines(mb, co => true);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				DisableTree(child.gameObject, false);
			}
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			GameObject go = b.m_gameObject;
			if (go == null || go.m_isAsset || s_loading > 0 || !go.activeInHierarchy)
			{
				return;
			}
			if (b.m_enabled)
			{
				AwakeAndEnable(b);
			}
			else if (b.m_enableCalled)
			{
				b.m_enableCalled = false;
				Call(b, "OnDisable");
			}
		}

		internal static Transform TransformOf(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null)
			{
				return go.transform;
			}
			Component c = o as Component;
			return c != null ? c.transform : null;
		}

		#endregion

		#region Instantiate and Destroy

		internal static Object Instantiate(Object original, Transform parent)
		{
			if (!Object.IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcGo == null && srcComp == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				Serializer.CopySerialized(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			if (srcGo == null)
			{
				srcGo = srcComp.gameObject;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone;
			s_loading++;
			try
			{
				clone = CloneTree(srcGo, map);
				clone.name = srcGo.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					Transform srcT = pair.Key as Transform;
					if (srcT != null)
					{
						((Transform)pair.Value).CopyFrom(srcT);
					}
					else if (pair.Key is Component)
					{
						Serializer.CopySerialized(pair.Key, pair.Value, map);
					}
				}
				if (parent != null)
				{
					UnregisterRoot(clone);
					clone.transform.m_parent = parent;
					parent.m_children.Add(clone.transform);
				}
			}
			finally
			{
				s_loading--;
			}
			if (clone.activeInHierarchy)
			{
				Activate(clone);
			}
			return srcComp != null ? map[srcComp] : clone;
		}

		private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false, src.transform.GetType());
			go.layer = src.layer;
			go.m_activeSelf = src.m_activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_components)
			{
				if (!(c is Transform) && Object.IsAlive(c))
				{
					Component copy = AddComponentInternal(go, c.GetType());
					Behaviour b = c as Behaviour;
					if (b != null)
					{
						((Behaviour)copy).m_enabled = b.m_enabled;
					}
					map[c] = copy;
				}
			}
			foreach (Transform child in src.transform.m_children)
			{
				GameObject childClone = CloneTree(child.gameObject, map);
				UnregisterRoot(childClone);
				childClone.transform.m_parent = go.transform;
				go.transform.m_children.Add(childClone.transform);
			}
			return go;
		}

		internal static void Destroy(Object obj)
		{
			if (!Object.IsAlive(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.m_pendingDestroy)
				{
					return;
				}
				go.m_pendingDestroy = true;
			}
			if (!(obj is GameObject) && !(obj is Component))
			{
				obj.m_destroyed = true;
				return;
			}
			s_destroyQueue.Add(obj);
		}

		private static void ProcessDestroyQueue()
		{
			while (s_destroyQueue.Count > 0)
			{
				Object[] queue = s_destroyQueue.ToArray();
				s_destroyQueue.Clear();
				foreach (Object obj in queue)
				{
					GameObject go = obj as GameObject;
					if (go != null)
					{
						DestroyGameObject(go);
					}
					else
					{
						DestroyComponent((Component)obj);
					}
				}
			}
		}

		private static void DestroyGameObject(GameObject go)
		{
			if (go.m_destroyed)
			{
				return;
			}
			if (go.activeInHierarchy)
			{
				DisableTree(go, true);
			}
			DestroyTree(go);
			Transform parent = go.transform.m_parent;
			if (parent != null)
			{
				parent.m_children.Remove(go.transform);
			}
			UnregisterRoot(go);
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.m_awoken && !b.m_destroyed)
				{
					Call(b, "OnDestroy");
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				DestroyTree(child.gameObject);
			}
			foreach (Component c in go.m_components)
			{
				c.m_destroyed = true;
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					s_behaviours.Remove(b);
				}
			}
			go.m_destroyed = true;
		}

		private static void DestroyComponent(Component c)
		{
			if (c.m_destroyed)
			{
				return;
			}
			Behaviour b = c as Behaviour;
			if (b != null)
			{
				if (b.m_enableCalled)
				{
					b.m_enableCalled = false;
					Call(b, "OnDisable");
				}
				if (b.m_awoken)
				{
					Call(b, "OnDestroy");
				}
				s_behaviours.Remove(b);
			}
			c.m_destroyed = true;
			c.m_gameObject.m_components.Remove(c);
		}

		#endregion

		#region Coroutines and Invoke

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			s_coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_coroutines)
			{
				if (c.m_owner == (object)owner && match(c))
				{
					c.m_done = true;
				}
			}
		}

		private static void Step(Coroutine c)
		{
			while (!c.m_done)
			{
				if (c.m_stack.Count == 0)
				{
					c.m_done = true;
					return;
				}
				IEnumerator top = c.m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					LogException(e);
					c.m_done = true;
					return;
				}
				if (!moved)
				{
					c.m_stack.Pop();
					continue;
				}
				object yielded = top.Current;
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null)
				{
					c.m_stack.Push(nested);
					continue;
				}
				c.m_wait = yielded;
				c.m_readyFrame = Time.frameCount + 1;
				if (yielded is WaitForEndOfFrame && !s_inEndOfFrame)
				{
					c.m_readyFrame = Time.frameCount;
				}
				WaitForSeconds seconds = yielded as WaitForSeconds;
				if (seconds != null)
				{
					c.m_until = Time.time + seconds.m_seconds;
				}
				return;
			}
		}

		private static bool IsReady(Coroutine c, bool endOfFrame)
		{
			if (Time.frameCount < c.m_readyFrame || (c.m_wait is WaitForEndOfFrame) != endOfFrame)
			{
				return false;
			}
			if (c.m_wait is WaitForSeconds)
			{
				return Time.time >= c.m_until;
			}
			Coroutine other = c.m_wait as Coroutine;
			if (other != null)
			{
				return other.m_done;
			}
			AsyncOperation op = c.m_wait as AsyncOperation;
			if (op != null)
			{
				return op.isDone;
			}
			return true;
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done)
				{
					continue;
				}
				if (!Object.IsAlive(c.m_owner) || !c.m_owner.gameObject.activeInHierarchy)
				{
					c.m_done = true;
					continue;
				}
				if (IsReady(c, endOfFrame))
				{
					Step(c);
				}
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		internal static void Invoke(MonoBehaviour target, string method, float time)
		{
			s_invokes.Add(new PendingInvoke { m_target = target, m_method = method, m_due = Time.time + time, m_frame = Time.frameCount });
		}

		private static void RunInvokes()
		{
			foreach (PendingInvoke invoke in s_invokes.ToArray())
			{
				if (!Object.IsAlive(invoke.m_target))
				{
					s_invokes.Remove(invoke);
				}
				else if (Time.time >= invoke.m_due && Time.frameCount > invoke.m_frame)
				{
					s_invokes.Remove(invoke);
					InvokeByName(invoke.m_target, invoke.m_method);
				}
			}
		}

		#endregion
	}
}
