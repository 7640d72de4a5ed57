// Stand-in for the Unity engine: objects, the scene, components with their messages, coroutines
// and the frame loop, which the host runs (Engine.Frame) in place of the player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		/// <summary>Copies the object with its children and components; a field that points inside
		/// the original points to its copy. The copy is a live scene root named "name(Clone)".</summary>
		public static Object Instantiate(Object original)
		{
			// Unity can also copy other objects, such as a texture; here anything but a game
			// object or a component fails this cast.
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = source.CloneTree(map);
			copy.transform.parentT = null;
			foreach (Component c in map.Values.OfType<Component>())
				for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is Object v && map.ContainsKey(v))
							f.SetValue(c, map[v]);
			copy.name = source.name + "(Clone)";
			Engine.roots.Add(copy);
			Engine.Wake(copy);
			return map[original];
		}

		/// <summary>Destroys at once: OnDisable runs, and the object leaves its parent and the scene.</summary>
		public static void Destroy(Object obj)
		{
			// Unity waits until the end of the frame and sends OnDestroy; neither happens in this
			// stub.
			if (obj == null)
				return;
			if (obj is GameObject go)
			{
				List<GameObject> all = go.Tree().ToList();
				foreach (Behaviour b in all.SelectMany(g => g.components).OfType<Behaviour>())
					b.Disable();
				foreach (GameObject g in all)
				{
					g.destroyed = true;
					g.components.ForEach(c => c.destroyed = true);
				}
				if (go.transform.parentT != null)
					go.transform.parentT.children.Remove(go.transform);
				Engine.roots.Remove(go);
			}
			else if (obj is Component c)
			{
				(c as Behaviour)?.Disable();
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else
				obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			Transform t = (obj as GameObject ?? ((Component)obj).gameObject).transform;
			while (t.parentT != null)
				t = t.parentT;
			// This stub keeps the top of the hierarchy; Unity applies DontDestroyOnLoad only to
			// root objects and warns for a child.
			Engine.kept.Add(t.gameObject);
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true, asset;
		public Transform transform { get; internal set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); } }

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)Attach(new Transform());
			Engine.roots.Add(this);
		}

		internal bool Live
		{
			get
			{
				Transform t = transform;
				while (t.parentT != null)
					t = t.parentT;
				return !destroyed && !t.gameObject.asset;
			}
		}

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (Transform child in transform.children.ToList())
				foreach (GameObject g in child.gameObject.Tree())
					yield return g;
		}

		Component Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!components.Any(c => r.type.IsInstanceOfType(c)))
					AddComponent(r.type);
			Component added = Attach((Component)Activator.CreateInstance(type));
			if (Live && !Engine.building)
				Engine.Wake(this);
			return added;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			if (!value)
				foreach (Behaviour b in Tree().SelectMany(g => g.components).OfType<Behaviour>())
					b.Disable();
			active = value;
			if (value && Live && !Engine.building)
				Engine.Wake(this);
		}

		/// <summary>Finds a live active object by name, or by a "Parent/Child" path.</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			foreach (GameObject go in Engine.roots.ToList().SelectMany(r => r.Tree()))
			{
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.gameObject.name == parts[i])
				{
					t = t.parentT;
					i--;
				}
				if (i < 0 && go.activeInHierarchy && go.Live)
					return go;
			}
			return null;
		}

		internal GameObject CloneTree(Dictionary<Object, Object> map)
		{
			var copy = (GameObject)MemberwiseClone();
			copy.asset = false;
			copy.components = new List<Component>();
			map[this] = copy;
			foreach (Component c in components)
				copy.components.Add((Component)(map[c] = c.CloneFor(copy)));
			copy.transform = (Transform)map[transform];
			copy.transform.children = new List<Transform>();
			foreach (Transform child in transform.children)
			{
				GameObject childCopy = child.gameObject.CloneTree(map);
				childCopy.transform.parentT = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }

		internal virtual Component CloneFor(GameObject copy)
		{
			var c = (Component)MemberwiseClone();
			c.go = copy;
			return c;
		}
	}

	public sealed class Transform : Component
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			// World position here is the plain sum of local positions; Unity also applies each
			// parent's rotation and scale.
			get { return parentT == null ? localPosition : parentT.position + localPosition; }
			set { localPosition = parentT == null ? value : value - parentT.position; }
		}
		public Transform parent { get { return parentT; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>Keeps the world position, as Unity does by default.</summary>
		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			if (parentT != null)
				parentT.children.Remove(this);
			else
				Engine.roots.Remove(gameObject);
			parentT = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			else
				Engine.roots.Add(gameObject);
			position = world;
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken, enableSent, started;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				isEnabled = value;
				if (!value)
					Disable();
				else if (go.Live && go.activeInHierarchy && !Engine.building)
					Engine.Wake(go);
			}
		}

		internal override Component CloneFor(GameObject copy)
		{
			var c = (Behaviour)base.CloneFor(copy);
			c.awoken = c.enableSent = c.started = false;
			return c;
		}

		internal void Disable()
		{
			if (!enableSent)
				return;
			enableSent = false;
			Send("OnDisable");
		}

		internal bool Ready { get { return !destroyed && isEnabled && awoken && go.Live && go.activeInHierarchy; } }

		/// <summary>Calls a message method by name, private or public, as Unity does. An exception is
		/// printed and the frame goes on.</summary>
		internal void Send(string message)
		{
			for (Type t = GetType(); t != typeof(Behaviour); t = t.BaseType)
			{
				// A message written as an IEnumerator, such as Start, is only called here, so its
				// body never runs; Unity starts it as a coroutine.
				MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m == null)
					continue;
				try
				{
					m.Invoke(this, null);
				}
				catch (TargetInvocationException e)
				{
					Debug.Log(e.InnerException);
				}
				return;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs to the first yield at once; later steps run in the frames after.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { owner = this, routine = routine, frame = Engine.frame };
			Engine.coroutines.Add(co);
			co.Step();
			return co;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int frame;
		float waitUntil;
		Coroutine waitFor;

		internal void Step()
		{
			// Only destruction of the owner ends a coroutine here; Unity also stops it when its
			// object is deactivated.
			if (owner.destroyed)
				done = true;
			if (done || Engine.time < waitUntil || (waitFor != null && !waitFor.done))
				return;
			waitFor = null;
			try
			{
				done = !Engine.OnFrameLoop(routine.MoveNext);
			}
			catch (Exception e)
			{
				Debug.Log(e);
				done = true;
			}
			if (!done && routine.Current is WaitForSeconds w)
				waitUntil = Engine.time + w.seconds;
			else if (!done)
				waitFor = routine.Current as Coroutine;
		}
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>The host's side of the engine: prefabs, frames, keys and a reset between tests.</summary>
	public static class Engine
	{
		public const float Step = 0.02f;
		internal static List<GameObject> roots = new List<GameObject>();
		internal static HashSet<GameObject> kept = new HashSet<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		internal static bool building;
		internal static string pendingScene, activeScene = "";
		internal static float time;
		internal static int frame;

		public static IEnumerable<GameObject> Roots { get { return roots.Where(r => r.Live); } }

		/// <summary>Runs a call as the frame loop runs the game's code: a task that it continues goes on
		/// at once on this thread, not on a worker thread, so that each run goes the same way.</summary>
		public static T OnFrameLoop<T>(Func<T> call)
		{
			var task = new Task<T>(call);
			task.RunSynchronously(frameLoop);
			return task.GetAwaiter().GetResult();
		}

		static readonly TaskScheduler frameLoop = new FrameLoopScheduler();

		sealed class FrameLoopScheduler : TaskScheduler
		{
			protected override void QueueTask(Task task) { TryExecuteTask(task); }
			protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return TryExecuteTask(task); }
			protected override IEnumerable<Task> GetScheduledTasks() { return Enumerable.Empty<Task>(); }
		}

		/// <summary>True while a coroutine runs, a scene waits to load or a behaviour to start.</summary>
		public static bool Busy { get { return coroutines.Count > 0 || pendingScene != null || Behaviours().Any(b => !b.started); } }

		/// <summary>An asset: out of the scene, with no messages, until it is instantiated.
		/// Resources.Load finds it by its name.</summary>
		public static GameObject Prefab(string name)
		{
			var go = new GameObject(name) { asset = true };
			roots.Remove(go);
			prefabs[name] = go;
			return go;
		}

		public static void Press(KeyCode key) { pressed.Add(key); }

		internal static void Wake(params GameObject[] tops)
		{
			List<Behaviour> all = tops.SelectMany(r => r.Tree()).Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Behaviour>().ToList();
			foreach (Behaviour b in all.Where(b => !b.awoken && !b.destroyed))
			{
				b.awoken = true;
				b.Send("Awake");
			}
			foreach (Behaviour b in all.Where(b => b.Ready && !b.enableSent))
			{
				b.enableSent = true;
				b.Send("OnEnable");
			}
		}

		/// <summary>One frame: Start where due, Update, the coroutines' next steps, then a pending
		/// scene load.</summary>
		public static void Frame()
		{
			frame++;
			time += Step;
			down = pressed;
			pressed = new HashSet<KeyCode>();
			foreach (Behaviour b in Behaviours().Where(b => !b.started))
			{
				b.started = true;
				b.Send("Start");
			}
			// Only Start and Update are sent each frame; LateUpdate, FixedUpdate and the other
			// messages Unity sends are not.
			foreach (Behaviour b in Behaviours().Where(b => b.started))
				b.Send("Update");
			foreach (Coroutine co in coroutines.ToList())
				if (co.frame < frame)
					co.Step();
			coroutines.RemoveAll(co => co.done);
			down.Clear();
			if (pendingScene != null)
				LoadScene();
		}

		static List<Behaviour> Behaviours()
		{
			return roots.ToList().SelectMany(r => r.Tree()).SelectMany(g => g.components).OfType<Behaviour>().Where(b => b.Ready).ToList();
		}

		/// <summary>Destroys what DontDestroyOnLoad did not keep, then lets the host build the scene
		/// (sceneLoaded) and wakes what it built.</summary>
		static void LoadScene()
		{
			activeScene = pendingScene;
			pendingScene = null;
			foreach (GameObject root in roots.ToList())
				if (!kept.Contains(root))
					Object.Destroy(root);
			building = true;
			try
			{
				SceneManager.RaiseLoaded(new Scene { name = activeScene });
			}
			finally
			{
				building = false;
			}
			// Awake and OnEnable of the built objects come after sceneLoaded here; in Unity they
			// run before it, and only Start follows.
			Wake(roots.ToArray());
		}

		public static void Reset()
		{
			foreach (GameObject root in roots.ToList())
				Object.Destroy(root);
			roots.Clear();
			kept.Clear();
			coroutines.Clear();
			prefabs.Clear();
			pressed.Clear();
			pendingScene = null;
			activeScene = "";
			time = 0;
			frame = 0;
			PlayerPrefs.DeleteAll();
			RemoteSettings.Reset();
			SceneManager.Reset();
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Social.Active = null;
		}
	}
}
