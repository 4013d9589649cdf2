// Stand-in for the Unity engine (UnityEngine): the player loop, time, input, coroutines and the
// Application class. Player is the small API that the host (example/) uses in Unity's place: it
// registers the scenes, starts the first one, runs frames and ends when the game quits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		/// <summary>Game time of one frame at a time scale of 1.</summary>
		public const float FixedStep = 0.02f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
		internal static bool building;
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
		static int pendingLevel = -1;

		/// <summary>Where the engine prints: the console's log, ExternalEval, ExternalCall and OpenURL.</summary>
		public static TextWriter Output = Console.Out;
		public static bool HasQuit { get; private set; }
		public static int LoadedLevel { get; private set; }

		/// <summary>Clears every object, scene and setting, as a fresh start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) DestroyNow(go);
			coroutines.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			pendingLevel = -1;
			HasQuit = false;
			Time.time = Time.deltaTime = 0;
			Time.timeScale = 1;
			Input.Reset();
		}

		/// <summary>Scenes are numbered in the order they are added; build makes the scene's objects.</summary>
		public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		/// <summary>Loads scene 0, as the player does at start, without OnLevelWasLoaded.</summary>
		public static void Start() { Load(0, false); }

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds / FixedStep); i > 0 && !HasQuit; i--) Frame();
		}

		public static void Frame()
		{
			if (HasQuit) return;
			Time.deltaTime = FixedStep * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.NextFrame();
			Time.frameCount++;
			foreach (Component c in Live().Where(c => !c.started && c is Behaviour && ((Behaviour)c).enabled))
			{
				c.started = true;
				Send(c, "Start");
			}
			Rigidbody.Step(Time.deltaTime);
			Broadcast("Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.owner == null || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
				else if (c.Ready) c.Step();
			}
			Broadcast("LateUpdate");
			foreach (Camera cam in Object.FindObjectsOfType<Camera>().Where(cam => cam.enabled))
				foreach (Component c in cam.gameObject.components.ToArray())
					if (c is Behaviour && ((Behaviour)c).enabled) Send(c, "OnRenderImage", null, null);
			EndOfFrame();
		}

		/// <summary>Sends OnApplicationQuit to every live component and stops the loop.</summary>
		public static void Quit()
		{
			Broadcast("OnApplicationQuit", false);
			HasQuit = true;
		}

		/// <summary>A live object of an active game object by name, or null.</summary>
		public static GameObject Find(string name) { return Objects.FirstOrDefault(o => o.name == name); }

		public static IEnumerable<GameObject> Objects { get { return objects.Where(o => o.activeInHierarchy).ToArray(); } }

		internal static void Log(string line) { Output.WriteLine(line); }

		internal static void LoadLevel(int index) { pendingLevel = index; }
		internal static void LoadLevel(string name) { LoadLevel(scenes.FindIndex(s => s.Key == name)); }
		internal static bool IsLoading { get { return pendingLevel >= 0; } }
		internal static bool HasScene(int index) { return index >= 0 && index < scenes.Count; }

		static void EndOfFrame()
		{
			foreach (var entry in destroyQueue.Where(e => e.Key <= Time.time).ToArray())
			{
				destroyQueue.Remove(entry);
				DestroyNow(entry.Value);
			}
			if (pendingLevel >= 0) Load(pendingLevel, true);
		}

		static void Load(int index, bool announce)
		{
			pendingLevel = -1;
			if (!HasScene(index)) { Log("Exception: no scene " + index + " to load"); return; }
			foreach (GameObject go in objects.ToArray())
				if (!go.transform.root.gameObject.keepOnLoad) DestroyNow(go);
			building = true;
			try { scenes[index].Value(); }
			finally { building = false; }
			LoadedLevel = index;
			WakeAll();
			if (announce) Broadcast("OnLevelWasLoaded", false, index);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				obj.destroyed = true;
				if (obj is Component) ((Component)obj).gameObject.components.Remove((Component)obj);
				return;
			}
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			objects.Remove(go);
		}

		/// <summary>Sends Awake to each component of an active game object that has not had it.</summary>
		internal static void WakeAll()
		{
			foreach (Component c in Live().Where(c => !c.awoken))
			{
				c.awoken = true;
				Send(c, "Awake");
			}
		}

		static IEnumerable<Component> Live()
		{
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && go.activeInHierarchy) yield return c;
		}

		static void Broadcast(string message, bool startedOnly = true, params object[] args)
		{
			foreach (Component c in Live())
				if (!startedOnly || (c.started && c is Behaviour && ((Behaviour)c).enabled)) Send(c, message, args);
		}

		/// <summary>
		/// Calls the component's method of that name, public or not, if it has one. An exception
		/// inside it is printed and the caller goes on, as in Unity's console.
		/// </summary>
		internal static void Send(Component c, string message, params object[] args)
		{
			MethodInfo method;
			string key = c.GetType().FullName + "." + message;
			if (!messages.TryGetValue(key, out method))
			{
				for (Type t = c.GetType(); t != null && method == null; t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
				messages[key] = method;
			}
			if (method == null) return;
			try { method.Invoke(c, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException, c.GetType().Name + "." + message); }
		}

		internal static void LogException(Exception e, string where)
		{
			Log("Exception: " + e.GetType().Name + ": " + e.Message + " (in " + where + ")");
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl
	}

	/// <summary>Keys are pressed and released by the host; axes read them with no smoothing.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), pressedThisFrame = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressedThisFrame.Contains(key); }

		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
				case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
				case "Jump": return Axis(KeyCode.Space, KeyCode.None);
			}
			throw new ArgumentException("Input Axis " + axisName + " is not setup.");
		}

		static float Axis(KeyCode key, KeyCode alt) { return GetKey(key) || GetKey(alt) ? 1 : 0; }

		/// <summary>Host API: a key goes down; GetKeyDown sees it in the next frame.</summary>
		public static void Press(KeyCode key) { if (held.Add(key)) pressed.Add(key); }
		public static void Release(KeyCode key) { held.Remove(key); }

		internal static void NextFrame()
		{
			pressedThisFrame = pressed;
			pressed = new HashSet<KeyCode>();
		}

		internal static void Reset() { held.Clear(); pressed.Clear(); pressedThisFrame.Clear(); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// A running routine. It resumes in a later frame after null, once game time reaches the end
	/// of a WaitForSeconds, once a WWW is done, or once a nested Coroutine has finished.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal bool done;
		int yieldFrame;
		float resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

		internal bool Ready
		{
			get
			{
				object wait = routine.Current;
				if (Time.frameCount <= yieldFrame) return false;
				if (wait is WaitForSeconds) return Time.time >= resumeAt;
				if (wait is WWW) return ((WWW)wait).isDone;
				if (wait is Coroutine) return ((Coroutine)wait).done;
				return true;
			}
		}

		internal void Step()
		{
			try
			{
				done = !routine.MoveNext();
			}
			catch (Exception e)
			{
				done = true;
				Player.LogException(e, owner.GetType().Name + " coroutine");
			}
			yieldFrame = Time.frameCount;
			if (!done && routine.Current is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)routine.Current).seconds;
		}
	}

	public enum ThreadPriority { Low, BelowNormal, Normal, High }

	public static class Application
	{
		/// <summary>Host settings: the page that embeds the game, the game file's name and its folder.</summary>
		public static string absoluteURL { get; set; }
		public static string srcValue { get; set; }
		public static string dataPath { get; set; }

		public static bool isEditor { get { return false; } }
		/// <summary>This player cannot check that it is genuine, so it vouches for nothing.</summary>
		public static bool genuineCheckAvailable { get { return false; } }
		public static bool genuine { get { return false; } }
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }
		public static bool isLoadingLevel { get { return Player.IsLoading; } }

		/// <summary>Scenes load at the end of the frame, by index or by name.</summary>
		public static void LoadLevel(int index) { Player.LoadLevel(index); }
		public static void LoadLevel(string name) { Player.LoadLevel(name); }
		public static void LoadLevelAsync(int index) { Player.LoadLevel(index); }
		public static void LoadLevelAsync(string name) { Player.LoadLevel(name); }

		/// <summary>Every scene is built in from the start here, so none has anything left to stream.</summary>
		public static float GetStreamProgressForLevel(int level) { return Player.HasScene(level) ? 1 : 0; }
		public static bool CanStreamedLevelBeLoaded(int level) { return Player.HasScene(level); }

		// These would reach the web page that hosts the player; here each prints one line.
		public static void ExternalEval(string script) { Player.Log("ExternalEval: " + script); }
		public static void ExternalCall(string functionName, params object[] args) { Player.Log("ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")"); }
		public static void OpenURL(string url) { Player.Log("OpenURL: " + url); }

		public static void Quit() { Player.Quit(); }
	}
}
