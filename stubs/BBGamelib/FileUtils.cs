// Stand-in for BBGamelib's FileUtils: text from Resources (extension optional) or from a file path; write (makes folders); delete.
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace BBGamelib
{
	public static class FileUtils
	{
		// "Config/config.txt" and "Config/config" both read Resources/Config/config.*; null when there is no such resource.
		public static string ReadTextFileFromResources(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			TextAsset asset = Resources.Load<TextAsset>(ResourcePath(path));
			return asset != null ? asset.text : null;
		}

		// null when the file does not exist.
		public static string ReadTextFileFromExternal(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return null;
			return File.ReadAllText(path);
		}

		public static void WriteToFile(string path, string text)
		{
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			File.WriteAllText(path, text ?? "");
		}

		public static void DeleteFile(string path)
		{
			if (!string.IsNullOrEmpty(path) && File.Exists(path))
				File.Delete(path);
		}

		// A Resources path is given without extension (as Unity's Resources.Load takes it). Only a file extension
		// (".txt", ".png") is dropped, not the end of a name such as "ShieldBuff (S=1.50)".
		internal static string ResourcePath(string path)
		{
			path = path.Replace('\\', '/');
			string ext = Path.GetExtension(path);
			if (Regex.IsMatch(ext, "^\\.[A-Za-z][A-Za-z0-9]{0,4}$"))
				path = path.Substring(0, path.Length - ext.Length);
			return path;
		}
	}
}
