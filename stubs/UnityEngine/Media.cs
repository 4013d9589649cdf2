// Stand-in for the Unity engine (UnityEngine): cameras, renderers, materials, sound, quality and
// screen settings, the debug class and the Inspector attributes. Nothing is drawn or played:
// each keeps the values that the scripts give it, for the host to print.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material(Shader shader) { name = shader == null ? "Material" : shader.name; }
		public Material(string name) { this.name = name; }

		public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
		public void SetTexture(string propertyName, Texture value) { properties[propertyName] = value; }
	}

	public class Shader : Object { }
	public class Texture : Object { }
	public class RenderTexture : Texture { }

	public static class Graphics
	{
		/// <summary>Nothing is rendered here, so there is nothing to copy.</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public class TextMesh : Component
	{
		public string text;
		public int fontSize;
	}

	public class AudioSource : Behaviour
	{
		public bool mute;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
	}

	public static class AudioListener
	{
		public static bool pause;
		public static float volume = 1;
	}

	public static class QualitySettings
	{
		static int level;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static void SetQualityLevel(int index) { level = Mathf.RoundToInt(Mathf.Clamp(index, 0, names.Length - 1)); }
		public static int GetQualityLevel() { return level; }
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		public static int width = 800, height = 600;
		public static bool fullScreen;

		/// <summary>The display's own resolution.</summary>
		public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class Caching
	{
		static readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();

		public static bool enabled { get { return true; } }
		public static bool ready { get { return true; } }
		public static long spaceOccupied { get { return cache.Values.Sum(b => (long)b.Length); } }
		public static long maximumAvailableDiskSpace { get { return 50L * 1024 * 1024; } }

		public static bool IsVersionCached(string url, int version) { return cache.ContainsKey(version + " " + url); }

		internal static byte[] Get(string url, int version) { byte[] b; cache.TryGetValue(version + " " + url, out b); return b; }
		internal static void Put(string url, int version, byte[] bytes) { cache[version + " " + url] = bytes; }
	}

	public static class Resources
	{
		/// <summary>Nothing is packed into Resources in this build, so nothing is found.</summary>
		public static T Load<T>(string path) where T : Object { return null; }
	}

	public static class Debug
	{
		public static bool developerConsoleVisible { get; set; }
		public static bool isDebugBuild { get { return true; } }

		// There is no editor to pause, no developer console to clear and no scene view to draw into.
		public static void Break() { }
		public static void ClearDeveloperConsole() { }
		public static void DebugBreak() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
	}

	// Inspector attributes: they only describe fields to the editor.
	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }
	public class TextAreaAttribute : Attribute { }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
