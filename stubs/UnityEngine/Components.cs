// Stand-in for the Unity engine's built-in components and services: camera, render, sound, physics, scenes, device bridge and social sign-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float[] layerCullDistances = new float[32];

		/// <summary>
		/// With no camera tagged MainCamera this falls back to the first live camera, where Unity
		/// returns null.
		/// </summary>
		public static Camera main {
			get {
				List<Camera> cameras = Engine.Live().OfType<Camera>().ToList();
				return cameras.FirstOrDefault(c => c.tag == "MainCamera") ?? cameras.FirstOrDefault();
			}
		}
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always makes a new shader with that name, where Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		/// <summary>
		/// Kept apart from SetTexture here, so setting "_MainTex" does not change it as it does in
		/// Unity.
		/// </summary>
		public Texture mainTexture;
		HashSet<string> keywords = new HashSet<string>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; }

		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return textures.TryGetValue(propertyName, out Texture t) ? t : null; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// A renderer's work: the stand-in writes the JPEG start and end markers around the size.
		public byte[] EncodeToJPG()
		{
			return new byte[] { 0xFF, 0xD8, (byte)(width >> 8), (byte)width, (byte)(height >> 8), (byte)height, 0xFF, 0xD9 };
		}
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
	}

	public class TextMesh : Component
	{
		public string text;
		public Color color = Color.white;
	}

	public class SpriteRenderer : Component
	{
		public Color color = Color.white;
	}

	public class Animation : Behaviour
	{
		public string clip;
		public bool isPlaying { get; private set; }

		public bool Play() { return Play("default"); }

		public bool Play(string animation)
		{
			clip = animation;
			isPlaying = true;
			return true;
		}

		public void Stop() { isPlaying = false; }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float panStereo;
		public float spatialBlend;
		float startTime = float.NegativeInfinity;

		public bool isPlaying { get { return clip != null && Time.time < startTime + clip.length; } }
		public void Play() { startTime = Time.time; }
		public void Stop() { startTime = float.NegativeInfinity; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Emit(int count) { particleCount += count; }
	}

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float angularDrag = 0.05f;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		// Each collider as a box in the world: its centre, its half size and its rotation.
		static IEnumerable<(Vector3 center, Vector3 half, Quaternion rotation)> Boxes(int layerMask)
		{
			foreach (Collider c in Engine.Live().OfType<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0)) {
				BoxCollider box = c as BoxCollider;
				Vector3 scale = c.transform.lossyScale;
				Vector3 center = box == null ? Vector3.zero : Vector3.Scale(box.center, scale);
				Vector3 size = box == null ? Vector3.zero : Vector3.Scale(box.size, scale);
				yield return (c.transform.position + c.transform.rotation * center, size * 0.5f, c.transform.rotation);
			}
		}

		/// <summary>
		/// A collider other than BoxCollider counts only as the point at its position, where Unity
		/// tests its real shape.
		/// </summary>
		public static bool CheckSphere(Vector3 position, float radius, int layerMask)
		{
			return Boxes(layerMask).Any(b => {
				Vector3 l = Quaternion.Inverse(b.rotation) * (position - b.center);
				Vector3 near = new Vector3(Mathf.Clamp(l.x, -b.half.x, b.half.x), Mathf.Clamp(l.y, -b.half.y, b.half.y), Mathf.Clamp(l.z, -b.half.z, b.half.z));
				return Vector3.Distance(l, near) <= radius;
			});
		}

		// Two boxes overlap unless one of their face directions separates them: close to the engine's test.
		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
		{
			return Boxes(layerMask).Any(b => new[] { orientation, b.rotation }.SelectMany(r => new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward })
				.All(axis => Math.Abs(Vector3.Dot(b.center - center, axis)) <= Extent(axis, halfExtents, orientation) + Extent(axis, b.half, b.rotation)));
		}

		static float Extent(Vector3 axis, Vector3 half, Quaternion rotation)
		{
			return Math.Abs(Vector3.Dot(rotation * Vector3.right, axis)) * half.x + Math.Abs(Vector3.Dot(rotation * Vector3.up, axis)) * half.y + Math.Abs(Vector3.Dot(rotation * Vector3.forward, axis)) * half.z;
		}
	}

	public struct LayerMask
	{
		// The project's layer names, as the project settings hold them; the host fills in its own.
		public static string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
		public static string LayerToName(int layer) { return names[layer]; }
	}

	// A device bridge: the stand-in records each call it is asked to make.
	public class AndroidJavaObject
	{
		public static List<string> calls = new List<string>();
		protected string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public T GetStatic<T>(string fieldName)
		{
			calls.Add(className + "." + fieldName);
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default(T);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			calls.Add(className + "." + methodName + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.className : a)) + ")");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class Social
	{
		static ISocialPlatform active;
		public static ISocialPlatform Active { get { return active ?? (active = new NoPlatform()); } set { active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }

		// No sign-in service on the device: every sign-in fails.
		class NoPlatform : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser { get { return this; } }
			public string id { get { return "0"; } }
			public bool authenticated { get { return false; } }
			public void Authenticate(Action<bool> callback) { callback(false); }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	public interface ILocalUser
	{
		string id { get; }
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
		public int buildIndex;
	}

	public static class SceneManager
	{
		// The build's scene list, as the host sets it.
		public static List<string> scenesInBuild = new List<string>();
		static Scene active;

		public static Scene GetActiveScene() { return active; }

		/// <summary>
		/// No objects of the new scene are made: roots not kept across loads are destroyed and the
		/// active scene is renamed. A name missing from scenesInBuild still loads here, with build
		/// index -1. Unity refuses that load with an error.
		/// </summary>
		public static void LoadScene(string sceneName)
		{
			foreach (Component c in Engine.Live(false).Where(c => c is Transform && c.transform.parent == null && !c.gameObject.keepOnLoad)) {
				Object.Destroy(c.gameObject);
			}
			active = new Scene { name = sceneName, buildIndex = scenesInBuild.IndexOf(sceneName) };
		}
	}
}
