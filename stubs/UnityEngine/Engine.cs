// Stand-in for the Unity engine's player loop, for the host (the example and the tests) to drive.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static List<Component> all = new List<Component>();
		static List<Invocation> invokes = new List<Invocation>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		public static List<Exception> errors = new List<Exception>();
		internal static List<Component> doomed = new List<Component>();
		public static event Action FrameEnded;

		class Invocation
		{
			public MonoBehaviour behaviour;
			public string method;
			public float due;
			public float rate;
		}

		// A fresh start of the player: nothing made before it is left.
		public static void Reset()
		{
			foreach (Component c in all) {
				c.destroyed = c.gameObject.destroyed = true;
			}
			all.Clear();
			invokes.Clear();
			doomed.Clear();
			errors.Clear();
			Time.Reset();
			PlayerPrefs.DeleteAll();
			Resources.Clear();
			Application.quitRequested = false;
			Social.Active = null;
			AndroidJavaObject.calls.Clear();
		}

		internal static void Add(Component c) { all.Add(c); }

		internal static IEnumerable<Component> Live(bool activeOnly = true)
		{
			return all.Where(c => !c.destroyed && !c.gameObject.asset && (!activeOnly || c.gameObject.activeInHierarchy)).ToList();
		}

		static IEnumerable<MonoBehaviour> Running(bool started)
		{
			return Live().OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken && b.started == started).ToList();
		}

		// Sends one step of the frame to every started behaviour that is still running when its turn comes.
		static void CallRunning(string message)
		{
			foreach (MonoBehaviour b in Running(true)) {
				if (IsRunning(b)) {
					Call(b, message);
				}
			}
		}

		static bool IsRunning(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && !b.gameObject.asset;
		}

		public static void Run(float seconds)
		{
			for (int i = 0; i < Math.Round(seconds / Time.fixedDeltaTime); i++) {
				Frame();
			}
		}

		/// <summary>
		/// Each frame runs exactly one FixedUpdate before Update, with deltaTime equal to
		/// fixedDeltaTime, where Unity may run none or several. Rigidbodies move by velocity alone,
		/// with no gravity or collisions.
		/// </summary>
		public static void Frame()
		{
			Time.Advance();
			foreach (MonoBehaviour b in Running(false)) {
				if (IsRunning(b)) {
					b.started = true;
					Call(b, "Start");
				}
			}
			CallRunning("FixedUpdate");
			foreach (Rigidbody r in Live().OfType<Rigidbody>()) {
				r.transform.position += r.velocity * Time.fixedDeltaTime;
			}
			CallRunning("Update");
			foreach (Invocation i in invokes.Where(i => i.due <= Time.time).ToList()) {
				if (i.rate > 0f) {
					i.due += i.rate;
				} else {
					invokes.Remove(i);
				}
				if (!i.behaviour.destroyed && i.behaviour.gameObject.activeInHierarchy) {
					Call(i.behaviour, i.method);
				}
			}
			CallRunning("LateUpdate");
			foreach (Component c in doomed) {
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			doomed.Clear();
			all.RemoveAll(c => c.destroyed || c.gameObject.asset);
			FrameEnded?.Invoke();
		}

		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour b in Live().OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken)) {
				Call(b, message, args);
			}
		}

		internal static void Call(MonoBehaviour b, string name, params object[] args)
		{
			var key = (b.GetType(), name, args.Length);
			if (!methods.TryGetValue(key, out MethodInfo m)) {
				for (Type t = b.GetType(); t != null && m == null; t = t.BaseType) {
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == args.Length);
				}
				methods[key] = m;
			}
			if (m == null) {
				return;
			}
			try {
				m.Invoke(b, args);
			} catch (TargetInvocationException e) {
				errors.Add(e.InnerException);
				Debug.LogError(e.InnerException);
			}
		}

		internal static void AddInvoke(MonoBehaviour b, string method, float time, float rate)
		{
			invokes.Add(new Invocation { behaviour = b, method = method, due = Time.time + time, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour b, string method)
		{
			invokes.RemoveAll(i => i.behaviour == b && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour b, string method)
		{
			return invokes.Any(i => i.behaviour == b && i.method == method);
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get { return fixedDeltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// Grows with simulated frames, not the wall clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		/// <summary>
		/// Is stored but never applied: time still advances by fixedDeltaTime at 0, where Unity
		/// would stop Time.time.
		/// </summary>
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			time += deltaTime;
			realtimeSinceStartup += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			time = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public static class Resources
	{
		static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go) {
				go.assetRoot = true;
			}
			assets[path] = asset;
		}

		internal static void Clear() { assets.Clear(); }

		/// <summary>
		/// Only finds assets given to Register, where Unity loads from the project's Resources
		/// folders.
		/// </summary>
		public static Object Load(string path)
		{
			assets.TryGetValue(path, out Object asset);
			return asset;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { prefs.Remove(key); }
		public static void DeleteAll() { prefs.Clear(); }
		/// <summary>
		/// Does nothing, and prefs live only in memory until Reset, where Unity writes them to
		/// disk.
		/// </summary>
		public static void Save() { }
	}

	public static class Application
	{
		public static bool quitRequested;
		/// <summary>
		/// Only sets quitRequested, where Unity closes the player.
		/// </summary>
		public static void Quit() { quitRequested = true; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
	}
}
