// A plain stand-in for the Unity engine's platform side: Application (scenes, settings), Resources
// (the Resources/ folder and the registered prefabs), Input (one touch), Screen, Time, Camera,
// Debug, SystemInfo and the few settings the game's scripts touch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum SystemLanguage { English, Japanese }

	public static class Application
	{
		static string dataPath;

		// Settings: PERSISTENT_DATA_PATH, SYSTEM_LANGUAGE (English or Japanese).
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null) persistentDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
					?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "tower-game");
				return dataPath;
			}
			set { dataPath = value; Directory.CreateDirectory(value); }
		}
		public static SystemLanguage systemLanguage = Enum.TryParse(Environment.GetEnvironmentVariable("SYSTEM_LANGUAGE"), out SystemLanguage l) ? l : SystemLanguage.English;
		public static string loadedLevelName { get; private set; }

		public static void LoadLevel(string name) { loadedLevelName = name; Engine.Load(name, false); }
		/// <summary>
		/// Loads at once through LoadLevel and returns nothing; Unity's LoadLevelAsync loads in the
		/// background and returns an AsyncOperation.
		/// </summary>
		public static void LoadLevelAsync(string name) => LoadLevel(name);
		public static void LoadLevelAdditive(string name) => Engine.Load(name, true);
		/// <summary>
		/// Only prints the address; Unity opens it in the device's browser.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("open url: " + url);
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
		public string text => System.Text.Encoding.UTF8.GetString(bytes);
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			if (prefabs.TryGetValue(path, out GameObject prefab)) return prefab;
			if (loaded.TryGetValue(path, out Object asset)) return asset;
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			return file == null ? null : loaded[path] = FromFile(file);
		}
		public static Object Load(string path, Type type) => Load(path) is Object o && type.IsInstanceOfType(o) ? o : null;
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static T[] LoadAll<T>(string folder) where T : Object
		{
			string dir = Path.Combine(Root, folder);
			IEnumerable<string> files = Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
			return prefabs.Where(p => p.Key.StartsWith(folder + "/")).Select(p => (Object)p.Value)
				.Concat(files.Select(f => Load(folder + "/" + Path.GetFileNameWithoutExtension(f)))).OfType<T>().ToArray();
		}

		public static void UnloadAsset(Object asset)
		{
			foreach (string key in loaded.Where(p => p.Value == asset).Select(p => p.Key).ToList()) loaded.Remove(key);
		}

		// .png is a Sprite with its texture, .wav an AudioClip, anything else a TextAsset.
		static Object FromFile(string file)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			byte[] bytes = File.ReadAllBytes(file);
			switch (Path.GetExtension(file))
			{
			case ".png":
				var texture = new Texture2D(0, 0) { name = name };
				texture.LoadImage(bytes);
				return new Sprite { name = name, texture = texture };
			case ".wav":
				// The clip keeps only its name and the bytes read above are dropped, while a Unity
				// AudioClip holds its sound samples.
				return new AudioClip { name = name };
			default:
				return new TextAsset { name = name, bytes = bytes };
			}
		}
	}

	public static class Input
	{
		static bool down, up;
		public static Vector3 mousePosition;
		/// <summary>
		/// Buttons other than 0 always read false here, while Unity also reports the right and
		/// middle mouse buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;

		/// <summary>Sets the touch for the next frame: its screen position, and whether it begins or ends there.</summary>
		public static void Touch(Vector3 screenPosition, bool begins, bool ends)
		{
			mousePosition = screenPosition;
			down = begins;
			up = ends;
		}
		internal static void EndFrame() { down = up = false; }
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	public static class Time
	{
		/// <summary>
		/// A fixed step that can be set; Unity's deltaTime is read-only and measures each frame's
		/// real time.
		/// </summary>
		public static float deltaTime = 1f / 60f;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;
		public float aspect => targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height;
		float PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		float PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

		// Orthographic: the view is 2 x orthographicSize high around the camera's position.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / PixelWidth - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y / PixelHeight - 0.5f) * 2f * orthographicSize, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * PixelWidth, ((p.y - c.y) / (2f * orthographicSize) + 0.5f) * PixelHeight, p.z - c.z);
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
	}

	public static class Handheld
	{
		public static void StopActivityIndicator() { }
	}

	public static class SystemInfo
	{
		// Setting: DEVICE_ID; by default this machine's name.
		public static string deviceUniqueIdentifier = Environment.GetEnvironmentVariable("DEVICE_ID") ?? Environment.MachineName;
	}
}
