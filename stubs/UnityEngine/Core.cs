// Stand-in for Unity's object model and player loop (the engine is not here): objects, components, transforms, behaviours, messages, coroutines, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;
		public virtual string name { get => _name; set => _name = value; }

		static bool Alive(Object o) => (object)o != null && !o.destroyed;
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static void Destroy(Object o) { if (o) Engine.to_destroy.Add(o); }
		/// <summary>
		/// This stub marks a component's or child's object without complaint, but only unparented
		/// marked objects survive a load; Unity warns that DontDestroyOnLoad works only for root
		/// objects.
		/// </summary>
		public static void DontDestroyOnLoad(Object o)
		{
			if (o is GameObject go) go.keep = true;
			else if (o is Component c) c.gameObject.keep = true;
		}

		/// <summary>
		/// This stub gathers only components, so asking for GameObject gives an empty array, unlike
		/// Unity, which returns the game objects themselves.
		/// </summary>
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			var list = new List<T>();
			foreach (var go in Engine.objects)
				if (!go.destroyed && (includeInactive || go.activeInHierarchy))
					foreach (var c in go.components) if (c is T t) list.Add(t);
			return list.ToArray();
		}

		public static Object Instantiate(Object original) => Engine.Clone(original, null, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active_self = true, keep, is_asset;
		public int layer;
		/// <summary>
		/// This stub accepts any string as a tag, unlike Unity, which throws for a tag not defined
		/// in the project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			components.Add(new Transform { go = this });
			Engine.Register(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => active_self;
		public bool activeInHierarchy => active_self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active_self == value) return;
			active_self = value;
			Engine.ActivityChanged(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb && !is_asset) { Engine.behaviours.Add(mb); Engine.Refresh(mb); }
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t) return t;
			return default;
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default;
			T t = GetComponent<T>();
			if (t != null) return t;
			foreach (var child in transform.children)
			{
				t = child.gameObject.GetComponentInChildren<T>();
				if (t != null) return t;
			}
			return default;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}
		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (var c in components) if (c is T t) list.Add(t);
			foreach (var child in transform.children) child.gameObject.Collect(list, includeInactive);
		}

		/// <summary>
		/// This stub matches only a whole name, unlike Unity, which also takes a path of names
		/// joined by slashes.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (var go in Engine.objects) if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal Transform() { }

		public Transform parent { get => _parent; set => SetParent(value); }
		public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition);
			set
			{
				if (_parent == null) { localPosition = value; return; }
				Vector3 v = Quaternion.Inverse(_parent.rotation) * (value - _parent.position), s = _parent.lossyScale;
				localPosition = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
			}
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;
		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;
		public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.ActivityChanged(go);
		}

		public void Translate(Vector3 translation) => position += rotation * translation;
		public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb) Engine.Refresh(mb); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, is_on, started;
		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this };
			co.stack.Push(routine);
			Engine.coroutines.Add(co);
			Engine.Advance(co);
			return co;
		}

		public void Invoke(string methodName, float time) =>
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Time.time + time, frame = Engine.frame_no });
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal float until;
		internal bool done;
	}

	public static class Engine
	{
		public static float frame_time = 0.02f;
		public static bool quit_requested;
		public static List<string> opened_urls = new List<string>();

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Object> to_destroy = new List<Object>();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), next_keys = new HashSet<KeyCode>();
		internal static Touch? touch, next_touch;
		internal static double realtime, game_time;
		internal static int frame_no;
		internal static bool in_frame, building_scene, loading;
		internal static int prefab_depth;
		internal static int? pending_load;
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		static readonly Dictionary<string, Func<GameObject>> prefab_builders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal class Invocation { public MonoBehaviour owner; public string method; public float due; public int frame; }

		public static void Reset()
		{
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); to_destroy.Clear();
			scenes.Clear(); prefab_builders.Clear(); prefabs.Clear();
			keys.Clear(); next_keys.Clear(); touch = next_touch = null;
			realtime = game_time = 0; frame_no = 0; in_frame = building_scene = loading = false; prefab_depth = 0; pending_load = null;
			Time.time = 0; Time.deltaTime = frame_time; Time.timeScale = 1f; Time.frameCount = 0;
			AudioListener.volume = 1f;
			Screen.Reset();
			SceneManager.ClearEvents();
			PlayerPrefs.loaded = false;
			Random.rng = new System.Random(0);
			quit_requested = false;
			QualitySettings.level = 1;
			Social.Reset();
			Advertisements.Advertisement.Reset();
			opened_urls.Clear();
		}

		public static void AddScene(string name, Action build) => scenes.Add((name, build));
		public static void LoadFirstScene() => LoadScene(0);
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefab_builders[path] = build; prefabs.Remove(path); }

		public static List<GameObject> SceneObjects() => objects.FindAll(o => !o.destroyed);

		public static void PressKey(KeyCode k) => next_keys.Add(k);
		public static void SetTouch(Vector2 position, TouchPhase phase) => next_touch = new Touch { position = position, phase = phase };

		public static void SendApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);
		public static void SendApplicationFocus(bool focused) => Broadcast("OnApplicationFocus", focused);
		static void Broadcast(string message, bool arg)
		{
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed && b.gameObject.activeInHierarchy) Send(b, message, arg);
		}

		public static void RunSeconds(float realtime_seconds) => Step((int)Math.Ceiling(realtime_seconds / frame_time - 1e-4));

		public static void Step(int frames = 1)
		{
			for (int f = 0; f < frames; f++)
			{
				in_frame = true;
				frame_no++;
				(keys, next_keys) = (next_keys, keys);
				next_keys.Clear();
				touch = next_touch; next_touch = null;

				foreach (var b in behaviours.ToArray())
				{
					if (b.destroyed || !b.is_on || b.started) continue;
					b.started = true;
					if (Send(b, "Start") is IEnumerator e) b.StartCoroutine(e);
				}
				foreach (var b in behaviours.ToArray())
					if (!b.destroyed && b.is_on && b.started) Send(b, "Update");

				foreach (var co in coroutines.ToArray())
				{
					if (co.done || co.wait is WaitForEndOfFrame || frame_no <= co.frame) continue;
					if (co.wait is WaitForSeconds && Time.time < co.until) continue;
					if (co.wait is Coroutine inner && !inner.done) continue;
					Advance(co);
				}
				foreach (var inv in invokes.ToArray())
				{
					if (frame_no <= inv.frame || Time.time < inv.due) continue;
					invokes.Remove(inv);
					if (!inv.owner.destroyed) Call(inv.owner, inv.method);
				}
				foreach (var co in coroutines.ToArray())
					if (!co.done && co.wait is WaitForEndOfFrame) Advance(co);
				coroutines.RemoveAll(c => c.done);

				while (to_destroy.Count > 0)
				{
					var list = to_destroy.ToArray();
					to_destroy.Clear();
					foreach (var o in list) DestroyNow(o);
				}
				Compact();
				if (pending_load is int index) { pending_load = null; PerformLoad(index); }

				keys.Clear(); touch = null;
				in_frame = false;
				realtime += frame_time;
				Time.deltaTime = frame_time * Time.timeScale;
				game_time += frame_time * Time.timeScale;
				Time.time = (float)game_time;
				Time.frameCount++;
			}
		}

		// ---- scenes and prefabs ----

		internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
		internal static void LoadScene(int index)
		{
			if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded: not in the build list."); return; }
			// In this stub, a load requested outside a frame runs at once, and one requested
			// inside a frame runs at that frame's end; Unity finishes a LoadScene call only in the
			// next frame.
			if (in_frame || loading) pending_load = index;
			else PerformLoad(index);
		}

		static void PerformLoad(int index)
		{
			loading = true;
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
			Compact();
			building_scene = true;
			try { scenes[index].build(); }
			finally { building_scene = false; }
			try { foreach (var b in behaviours.ToArray()) Refresh(b); }
			finally { loading = false; }
			SceneManager.FireLoaded(new Scene(index, scenes[index].name));
		}

		internal static Object LoadPrefab(string path)
		{
			if (prefabs.TryGetValue(path, out var p)) return p;
			if (!prefab_builders.TryGetValue(path, out var build)) return null;
			prefab_depth++;
			try { p = build(); }
			finally { prefab_depth--; }
			return prefabs[path] = p;
		}

		// ---- lifetime and messages ----

		internal static void Register(GameObject go)
		{
			if (prefab_depth > 0) go.is_asset = true;
			else objects.Add(go);
		}

		static void Compact()
		{
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		// Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity and its enabled flag.
		internal static void Refresh(MonoBehaviour b)
		{
			if (building_scene || b.destroyed || b.go.is_asset) return;
			bool active = b.go.activeInHierarchy;
			if (active && !b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
				active = !b.destroyed && b.go.activeInHierarchy;
			}
			bool want = active && b._enabled && b.awoken;
			if (want == b.is_on) return;
			b.is_on = want;
			Send(b, want ? "OnEnable" : "OnDisable");
		}

		internal static void ActivityChanged(GameObject root)
		{
			if (root.is_asset) return;
			foreach (var c in root.components.ToArray())
				if (c is MonoBehaviour b)
				{
					Refresh(b);
					if (!root.activeInHierarchy) foreach (var co in coroutines) if (co.owner == b) co.done = true;
				}
			foreach (var child in root.transform.children.ToArray()) ActivityChanged(child.gameObject);
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				go.transform._parent?.children.Remove(go.transform);
				go.transform._parent = null;
				DestroyTree(go);
			}
			else if (o is Component c)
			{
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				KillComponent(c);
				c.go.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (var c in go.components) KillComponent(c);
			go.destroyed = true;
		}

		static void KillComponent(Component c)
		{
			// This stub only sends OnDisable here; Unity also calls OnDestroy on a destroyed
			// behaviour, and that message is never sent in this stub.
			if (c is MonoBehaviour b)
			{
				if (b.is_on) { b.is_on = false; Send(b, "OnDisable"); }
				foreach (var co in coroutines) if (co.owner == b) co.done = true;
				invokes.RemoveAll(i => i.owner == b);
			}
			c.destroyed = true;
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
			return methods[(type, name)] = m;
		}

		internal static object Send(MonoBehaviour b, string message, params object[] args)
		{
			var m = FindMethod(b.GetType(), message);
			if (m == null) return null;
			try { return m.Invoke(b, m.GetParameters().Length == args.Length ? args : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		static void Call(MonoBehaviour b, string method)
		{
			if (FindMethod(b.GetType(), method) == null) Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + method + " couldn't be called.");
			else Send(b, method);
		}

		// ---- coroutines ----

		internal static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				if (co.owner.destroyed) { co.done = true; return; }
				var e = co.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				if (e.Current is IEnumerator inner) { co.stack.Push(inner); continue; }
				co.wait = e.Current;
				co.frame = frame_no; // resumes in a later frame: the next one, or the coming one when outside a frame
				if (co.wait is WaitForSeconds w) co.until = Time.time + w.seconds;
				return;
			}
		}

		// ---- cloning ----

		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is Component c ? c.gameObject : original as GameObject;
			// This stub makes a shallow MemberwiseClone of any object that is not a game object or
			// component, so arrays and referenced objects stay shared; Unity copies such an
			// object's serialized data instead.
			if (src == null) return (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			var map = new Dictionary<object, object>();
			var pairs = new List<(Component, Component)>();
			GameObject root = CloneTree(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			foreach (var (from, to) in pairs) CopyFields(from, to, map);
			if (position is Vector3 p) { root.transform.localPosition = p; root.transform.localRotation = rotation; }
			foreach (var (_, to) in pairs) if (to is MonoBehaviour mb && !root.is_asset) behaviours.Add(mb);
			ActivityChanged(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, active_self = src.active_self };
			Transform st = src.transform, t = go.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			t._parent = parent;
			parent?.children.Add(t);
			map[src] = go; map[st] = t;
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = go;
				go.components.Add(copy);
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (var child in st.children) CloneTree(child.gameObject, t, map, pairs);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			if (from is Behaviour fb) ((Behaviour)to)._enabled = fb._enabled;
			// This stub copies every instance field declared below the engine base types, private
			// and non-serialized ones included, and shares by reference any value that is not a
			// Unity object, array or List<>. Unity's Instantiate copies only serialized fields and
			// duplicates nested serializable data.
			for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
			if (v is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in list) copy.Add(Remap(e, map));
				return copy;
			}
			return v;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	/// <summary>
	/// This stub offers only buildIndex and name, unlike Unity's Scene, which also has members such
	/// as path and isLoaded.
	/// </summary>
	public struct Scene
	{
		internal Scene(int index, string name) { buildIndex = index; this.name = name; }
		public int buildIndex { get; }
		public string name { get; }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		internal static void ClearEvents() => sceneLoaded = null;
		internal static void FireLoaded(Scene s) => sceneLoaded?.Invoke(s, LoadSceneMode.Single);
		public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
		public static void LoadScene(string sceneName)
		{
			int i = Engine.SceneIndex(sceneName);
			if (i < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
			else Engine.LoadScene(i);
		}
	}
}
