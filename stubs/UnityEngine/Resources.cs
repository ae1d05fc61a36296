// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject (no engine here): assets are files under <output>/Resources, named by path without extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		static string root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// TextAsset and Texture2D come from their file (null when there is none); GameObject, components and
		// other assets (Material, TMP_FontAsset ...) are blank placeholders of that name. The same path gives the same asset.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path is null || systemTypeInstance is null) return null;
			var key = systemTypeInstance.FullName + "|" + path;
			if (loaded.TryGetValue(key, out var cached) && Object.IsAlive(cached)) return cached;
			var asset = make(path, systemTypeInstance);
			if (!(asset is null)) loaded[key] = asset;
			return asset;
		}

		static Object make(string path, Type type)
		{
			var name = Path.GetFileName(path);
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				var file = findFile(path, null);
				return file is null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			if (type == typeof(Texture2D) || type == typeof(Texture))
			{
				var file = findFile(path, new[] { ".png" });
				if (file is null) return null;
				var tex = new Texture2D(2, 2) { name = name };
				return tex.LoadImage(File.ReadAllBytes(file)) ? tex : null;
			}
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(name) { assetRoot = true };
				return type == typeof(GameObject) ? (Object)go : go.AddComponent(type);
			}
			var placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = name;
			return placeholder;
		}

		// exact names first, then ignoring case; any extension (or one of exts), .meta files left out
		static string findFile(string path, string[] exts)
		{
			var parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			var dir = root;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				dir = entry(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i], Path.GetFileName);
				if (dir is null) return null;
			}
			if (!Directory.Exists(dir)) return null;
			var files = new List<string>();
			foreach (var f in Directory.GetFiles(dir))
				if (!f.EndsWith(".meta") && (exts is null || Array.IndexOf(exts, Path.GetExtension(f).ToLowerInvariant()) >= 0)) files.Add(f);
			return entry(files.ToArray(), parts[parts.Length - 1], Path.GetFileNameWithoutExtension);
		}

		static string entry(string[] paths, string name, Func<string, string> nameOf)
		{
			Array.Sort(paths, StringComparer.Ordinal);
			foreach (var p in paths) if (nameOf(p) == name) return p;
			foreach (var p in paths) if (string.Equals(nameOf(p), name, StringComparison.OrdinalIgnoreCase)) return p;
			return null;
		}

		internal static void Reset() { loaded.Clear(); }
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }

		// UTF-8, without a byte order mark
		public string text
		{
			get
			{
				int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
			}
		}

		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
	}
}
