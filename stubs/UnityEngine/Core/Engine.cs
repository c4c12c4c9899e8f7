// NOT PART OF UNITY. The stand-in's own engine loop, which does what the Unity player does around the game:
// it keeps the objects and scenes, sends the messages (Awake, OnEnable, Start, Update...), runs the frames with a
// fixed frame time, and is how the host and the tests register and load scenes and step frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// the answer that Engine.WebHandler gives to a web request (text or bytes; error set when it failed)
	public class WebAnswer
	{
		public string text;
		public byte[] bytes;
		public string error;
	}

	public static class Engine
	{
		internal const double Epsilon = 1e-5;

		internal sealed class SceneData
		{
			internal string name;
			internal bool isLoaded;
			internal bool building;
			internal readonly List<GameObject> roots = new List<GameObject>();
			internal readonly int handle = ++s_nextHandle;
		}

		sealed class Timed
		{
			internal double due;
			internal int frame;
			internal Action action;
		}

		sealed class InvokeEntry
		{
			internal MonoBehaviour target;
			internal string method;
			internal double due;
		}

		sealed class Pending
		{
			internal Object target;
			internal double due;
		}

		sealed class SceneRequest
		{
			internal string name;
			internal LoadSceneMode mode;
			internal SceneData unload;
			internal AsyncOperation operation;
		}

		// Unity's main-thread SynchronizationContext: each frame runs with it as the current one, and what is
		// posted to it (a continuation given TaskScheduler.FromCurrentSynchronizationContext()) runs at the
		// start of the next frame, on the main thread.
		sealed class MainThreadContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state)
			{
				s_posted.Enqueue(delegate () { d(state); });
			}
		}

		static readonly MainThreadContext s_mainThread = new MainThreadContext();
		static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
		static int s_nextHandle;
		static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Timed> s_after = new List<Timed>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<Pending> s_destroys = new List<Pending>();
		static readonly List<SceneRequest> s_sceneRequests = new List<SceneRequest>();
		internal static readonly List<SceneData> s_loaded = new List<SceneData>();
		internal static SceneData s_active;
		internal static SceneData s_dontDestroy;
		static SceneData s_placement;
		static bool s_inStep;

		// Set by the game-server stand-in: answers WWW (url, posted bytes or null); a null answer, or no
		// handler, means offline.
		public static Func<string, byte[], WebAnswer> WebHandler;

		// Every exception that a frame (or a message, coroutine or scene build) caught and logged.
		public static List<string> Exceptions = new List<string>();

		static Engine()
		{
			NewWorld();
		}

		static void NewWorld()
		{
			s_dontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
			s_active = new SceneData { name = "", isLoaded = true };
			s_loaded.Add(s_active);
		}

		// ---- the public surface for the host and the tests

		public static void RegisterScene(string name, Action build)
		{
			s_builders[name] = build;
		}

		// as SceneManager.LoadScene: the scene is loaded at the start of the next frame
		public static void LoadScene(string name)
		{
			QueueLoad(name, LoadSceneMode.Single, null);
		}

		public static void Step()
		{
			if (s_inStep)
				throw new InvalidOperationException("Engine.Step called from inside a frame");
			s_inStep = true;
			SynchronizationContext outer = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(s_mainThread);
			try
			{
				Time.Advance();
				ProcessDestroys();
				ProcessSceneRequests();
				RunAfter();
				RunStarts();
				Coroutines.ResumeFixedUpdate();
				CallEach("FixedUpdate");
				CallEach("Update");
				RunInvokes();
				Coroutines.ResumeUpdate();
				CallEach("LateUpdate");
				Coroutines.ResumeEndOfFrame();
				ProcessDestroys();
			}
			finally
			{
				s_inStep = false;
				SynchronizationContext.SetSynchronizationContext(outer);
			}
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
				Step();
		}

		// steps frames until the condition holds (checked before each frame); false if maxFrames ran out first
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
					return true;
				Step();
			}
			return condition();
		}

		// runs the action at the start of the first frame whose Time.time >= now + seconds (0: the next frame)
		public static void After(float seconds, Action action)
		{
			s_after.Add(new Timed { due = Time.s_time + seconds, frame = Time.frameCount, action = action });
		}

		public static void Focus(bool hasFocus)
		{
			SendToAll("OnApplicationFocus", hasFocus);
		}

		public static void Pause(bool paused)
		{
			SendToAll("OnApplicationPause", paused);
		}

		// for tests: destroys every object (sending nothing), unloads the scenes, sets the time back to 0 and
		// forgets pending work and the handlers of Unity's static events (sceneLoaded, logMessageReceived);
		// the registered scenes and the WebHandler stay
		public static void Reset()
		{
			foreach (GameObject go in s_objects)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components)
					c.m_destroyed = true;
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_after.Clear();
			s_posted.Clear();
			s_invokes.Clear();
			s_destroys.Clear();
			s_sceneRequests.Clear();
			s_loaded.Clear();
			s_placement = null;
			Coroutines.Clear();
			Exceptions.Clear();
			Time.Reset();
			Random.InitState(0);
			SceneManager.ClearHandlers();
			Application.ClearHandlers();
			AssetBundle.UnloadAll();
			NewWorld();
		}

		// ---- logging of caught exceptions

		// runs a game callback, logging what it throws; the caller goes on
		internal static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				LogCaught(e);
			}
		}

		internal static void LogCaught(Exception e)
		{
			if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			Exceptions.Add(e.GetType().FullName + ": " + e.Message + "\n" + Debug.GameFrames(e.StackTrace));
			Debug.LogException(e);
		}

		// ---- objects and components

		internal static void RegisterObject(GameObject go)
		{
			s_objects.Add(go);
			SceneData scene = s_placement ?? s_active;
			go.m_scene = scene;
			scene.roots.Add(go);
		}

		// a prefab-like object that lives in no scene (Resources, AssetBundle): it gets no messages
		internal static GameObject NewAsset(string name)
		{
			GameObject go = new GameObject(name);
			go.m_scene.roots.Remove(go);
			go.m_scene = null;
			go.m_isAsset = true;
			return go;
		}

		// an object in no scene yet (a copy being made): it gets no messages until Place puts it in one
		internal static GameObject NewDetached(string name)
		{
			GameObject go = new GameObject(name);
			go.m_scene.roots.Remove(go);
			go.m_scene = null;
			return go;
		}

		// puts a detached object under the parent, or as a root of the current scene, and sends its messages
		internal static void Place(GameObject go, Transform parent, bool worldPositionStays)
		{
			if ((object)parent != null)
			{
				// Reparent sends the messages when the parent is in a scene
				go.transform.SetParent(parent, worldPositionStays);
				return;
			}
			go.m_scene = s_placement ?? s_active;
			go.m_scene.roots.Add(go);
			RefreshTree(go);
		}

		internal static SceneData SceneOf(GameObject go)
		{
			return go.transform.root.gameObject.m_scene;
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed)
					continue;
				SceneData scene = SceneOf(go);
				if (scene != null && scene.isLoaded)
					yield return go;
			}
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (Component c in go.m_components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		static bool IsLive(GameObject go)
		{
			if (go.m_destroyed)
				return false;
			SceneData scene = SceneOf(go);
			return scene != null && !scene.building;
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.m_gameObject = go;
			go.m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				s_behaviours.Add(mb);
				RefreshComponent(mb);
			}
		}

		internal static void ReplaceTransform(GameObject go, Transform t)
		{
			Transform old = go.transform;
			t.m_gameObject = go;
			t.localPosition = old.localPosition;
			t.localRotation = old.localRotation;
			t.localScale = old.localScale;
			t.m_parent = old.m_parent;
			if ((object)old.m_parent != null)
				old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = t;
			foreach (Transform child in old.m_children)
			{
				child.m_parent = t;
				t.m_children.Add(child);
			}
			old.m_children.Clear();
			old.m_destroyed = true;
			go.m_components[0] = t;
		}

		internal static void Reparent(Transform t, Transform parent)
		{
			GameObject go = t.gameObject;
			bool wasActive = go.activeInHierarchy;
			SceneData scene = SceneOf(go);
			if ((object)t.m_parent != null)
				t.m_parent.m_children.Remove(t);
			else if (go.m_scene != null)
				go.m_scene.roots.Remove(go);
			t.m_parent = parent;
			if ((object)parent != null)
			{
				parent.m_children.Add(t);
				go.m_scene = null;
			}
			else
			{
				go.m_scene = scene;
				if (scene != null)
					scene.roots.Add(go);
			}
			if (wasActive != go.activeInHierarchy || (scene == null && SceneOf(go) != null))
				RefreshTree(go);
		}

		internal static int RootIndex(Transform t)
		{
			GameObject go = t.gameObject;
			return go.m_scene != null ? go.m_scene.roots.IndexOf(go) : 0;
		}

		internal static void SetRootIndex(Transform t, int index)
		{
			GameObject go = t.gameObject;
			if (go.m_scene == null)
				return;
			List<GameObject> roots = go.m_scene.roots;
			roots.Remove(go);
			roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), go);
		}

		internal static void MarkDontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
				go = ((Component)target).m_gameObject;
			if ((object)go == null || go.m_destroyed || go.m_scene == null)
				return;
			if ((object)go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_scene.roots.Remove(go);
			go.m_scene = s_dontDestroy;
			s_dontDestroy.roots.Add(go);
		}

		// sends Awake, OnEnable and OnDisable as the object's state now asks
		internal static void RefreshComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null || mb.m_destroyed || !IsLive(mb.m_gameObject))
				return;
			GameObject go = mb.m_gameObject;
			if (go.activeInHierarchy && !mb.m_awoken)
			{
				mb.m_awoken = true;
				Messages.Call(mb, "Awake");
				if (mb.m_destroyed)
					return;
			}
			bool on = mb.enabled && go.activeInHierarchy && mb.m_awoken;
			if (on && !mb.m_enableSent)
			{
				mb.m_enableSent = true;
				Messages.Call(mb, "OnEnable");
			}
			else if (!on && mb.m_enableSent)
			{
				mb.m_enableSent = false;
				Messages.Call(mb, "OnDisable");
			}
			if (!go.activeInHierarchy)
				Coroutines.StopAll(mb);
		}

		internal static void RefreshTree(GameObject go)
		{
			if (go.m_destroyed)
				return;
			foreach (Component c in go.m_components.ToArray())
				RefreshComponent(c);
			foreach (Transform child in go.transform.m_children.ToArray())
				RefreshTree(child.gameObject);
		}

		// ---- destruction

		internal static void QueueDestroy(Object target, float t)
		{
			s_destroys.Add(new Pending { target = target, due = Time.s_time + t });
		}

		static void ProcessDestroys()
		{
			foreach (Pending p in s_destroys.ToArray())
			{
				if (Time.s_time + Epsilon < p.due)
					continue;
				s_destroys.Remove(p);
				if (p.target)
					DestroyNow(p.target);
			}
		}

		static void CollectTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.m_children)
				CollectTree(child.gameObject, list);
		}

		static void SendDisableAndDestroy(MonoBehaviour mb)
		{
			if (mb.m_enableSent)
			{
				mb.m_enableSent = false;
				Messages.Call(mb, "OnDisable");
			}
			Coroutines.StopAll(mb);
			if (mb.m_awoken)
				Messages.Call(mb, "OnDestroy");
		}

		static void Forget(Component c)
		{
			c.m_destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				s_behaviours.Remove(mb);
				s_invokes.RemoveAll(i => ReferenceEquals(i.target, mb));
				Coroutines.StopAll(mb);
			}
		}

		internal static void DestroyNow(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go != null)
			{
				if (go.m_dying)
					return;
				List<GameObject> tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (GameObject g in tree)
					g.m_dying = true;
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour && !c.m_destroyed)
							SendDisableAndDestroy((MonoBehaviour)c);
				Transform t = go.transform;
				if ((object)t.m_parent != null)
					t.m_parent.m_children.Remove(t);
				else if (go.m_scene != null)
					go.m_scene.roots.Remove(go);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_components)
						Forget(c);
					g.m_destroyed = true;
					s_objects.Remove(g);
				}
				return;
			}
			Component comp = target as Component;
			if ((object)comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				if (comp is MonoBehaviour)
					SendDisableAndDestroy((MonoBehaviour)comp);
				if ((object)comp.m_gameObject != null)
					comp.m_gameObject.m_components.Remove(comp);
				Forget(comp);
				return;
			}
			target.m_destroyed = true;
		}

		// ---- messages to every live behaviour

		static void RunStarts()
		{
			// a Start may add objects whose Start is due before this frame's Update too
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (mb.m_started || !mb.m_enableSent || mb.m_destroyed)
						continue;
					mb.m_started = true;
					any = true;
					object result = Messages.Call(mb, "Start");
					if (result is System.Collections.IEnumerator && !mb.m_destroyed)
						Coroutines.Start(mb, (System.Collections.IEnumerator)result, null);
				}
				if (!any)
					return;
			}
		}

		static void CallEach(string message)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && mb.m_enableSent && !mb.m_destroyed && Messages.Has(mb, message))
					Messages.Call(mb, message);
		}

		static void SendToAll(string message, bool value)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_enableSent && !mb.m_destroyed && Messages.Has(mb, message))
					Messages.Call(mb, message, value);
		}

		// ---- After and Invoke

		static void RunAfter()
		{
			for (int n = s_posted.Count; n > 0 && s_posted.TryDequeue(out Action posted); n--)
				Guard(posted);
			foreach (Timed t in s_after.ToArray())
			{
				if (t.frame >= Time.frameCount || Time.s_time + Epsilon < t.due)
					continue;
				s_after.Remove(t);
				try
				{
					t.action();
				}
				catch (Exception e)
				{
					LogCaught(e);
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time)
		{
			s_invokes.Add(new InvokeEntry { target = target, method = method, due = Time.s_time + time });
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry i in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(i) || Time.s_time + Epsilon < i.due)
					continue;
				s_invokes.Remove(i);
				if (i.target.m_destroyed)
					continue;
				if (!Messages.Has(i.target, i.method))
				{
					Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
					continue;
				}
				Messages.Call(i.target, i.method);
			}
		}

		// ---- scenes

		internal static void QueueLoad(string name, LoadSceneMode mode, AsyncOperation operation)
		{
			s_sceneRequests.Add(new SceneRequest { name = name, mode = mode, operation = operation });
		}

		internal static void QueueUnload(SceneData scene, AsyncOperation operation)
		{
			s_sceneRequests.Add(new SceneRequest { unload = scene, operation = operation });
		}

		internal static bool IsRegistered(string name)
		{
			return name != null && s_builders.ContainsKey(name);
		}

		// requests run in order; an asynchronous load whose activation is held stops the queue there
		static void ProcessSceneRequests()
		{
			while (s_sceneRequests.Count > 0)
			{
				SceneRequest r = s_sceneRequests[0];
				if (r.operation != null && !r.operation.allowSceneActivation)
				{
					r.operation.SetProgress(0.9f);
					return;
				}
				s_sceneRequests.RemoveAt(0);
				if (r.unload != null)
					UnloadNow(r.unload, false);
				else
					LoadNow(r.name, r.mode);
				if (r.operation != null)
					r.operation.Finish();
			}
		}

		static void UnloadNow(SceneData scene, bool single)
		{
			if (!s_loaded.Contains(scene))
				return;
			if (!single && s_loaded.Count == 1)
			{
				Debug.LogError("Unloading the last loaded scene " + scene.name + ", is not supported. Please use SceneManager.LoadScene()/EditorSceneManager.OpenScene() to switch to another scene.");
				return;
			}
			foreach (GameObject root in scene.roots.ToArray())
				DestroyNow(root);
			scene.isLoaded = false;
			s_loaded.Remove(scene);
			if (s_active == scene && s_loaded.Count > 0)
				SetActive(s_loaded[0]);
		}

		internal static void SetActive(SceneData scene)
		{
			s_active = scene;
		}

		static void LoadNow(string name, LoadSceneMode mode)
		{
			Action build;
			if (!IsRegistered(name) || !s_builders.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			if (mode == LoadSceneMode.Single)
				foreach (SceneData old in s_loaded.ToArray())
					UnloadNow(old, true);
			SceneData scene = new SceneData { name = name, building = true };
			s_loaded.Add(scene);
			SceneData outer = s_placement;
			s_placement = scene;
			try
			{
				try
				{
					build();
				}
				catch (Exception e)
				{
					LogCaught(e);
				}
				SceneFiller.FillScene(scene);
				scene.building = false;
				scene.isLoaded = true;
				if (mode == LoadSceneMode.Single || s_active == null || !s_loaded.Contains(s_active))
					SetActive(scene);
				foreach (GameObject root in scene.roots.ToArray())
					RefreshTree(root);
			}
			finally
			{
				s_placement = outer;
			}
			SceneManager.RaiseLoaded(new Scene(scene), mode);
		}
	}
}
