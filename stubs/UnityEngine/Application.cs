// Stand-in for UnityEngine.Application and SystemLanguage (no engine here): data folder from PLAYER_DATA, app id, OpenURL printed, Quit asks the player to stop, language from the OS locale.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class Application
	{
		// PLAYER_DATA, else ./PlayerData (made on first use)
		public static string persistentDataPath
		{
			get
			{
				var env = Environment.GetEnvironmentVariable("PLAYER_DATA");
				var path = Path.GetFullPath(string.IsNullOrEmpty(env) ? "PlayerData" : env);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// the Android build's application id (its Google Play page is ...details?id=com.example.piggy3)
		public static string identifier { get { return "com.example.piggy3"; } }

		/// <summary>
		/// Always true in this stub, unlike Unity, where it is false in the Editor outside Play
		/// mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }

		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }

		public static void Quit() { Engine.quitRequested = true; }

		public static SystemLanguage systemLanguage { get { return languageOf(localeName()); } }

		// .NET's UI culture; without one (invariant) the POSIX locale variables.
		static string localeName()
		{
			var name = CultureInfo.CurrentUICulture.Name;
			if (!string.IsNullOrEmpty(name)) return name;
			foreach (var v in new[] { "LC_ALL", "LC_MESSAGES", "LANG" })
			{
				var value = Environment.GetEnvironmentVariable(v);
				if (!string.IsNullOrEmpty(value)) return value.Split('.', '@')[0].Replace('_', '-');
			}
			return "";
		}

		static readonly Dictionary<string, SystemLanguage> languages = new Dictionary<string, SystemLanguage>
		{
			{"af", SystemLanguage.Afrikaans}, {"ar", SystemLanguage.Arabic}, {"eu", SystemLanguage.Basque}, {"be", SystemLanguage.Belarusian},
			{"bg", SystemLanguage.Bulgarian}, {"ca", SystemLanguage.Catalan}, {"cs", SystemLanguage.Czech}, {"da", SystemLanguage.Danish},
			{"nl", SystemLanguage.Dutch}, {"en", SystemLanguage.English}, {"et", SystemLanguage.Estonian}, {"fo", SystemLanguage.Faroese},
			{"fi", SystemLanguage.Finnish}, {"fr", SystemLanguage.French}, {"de", SystemLanguage.German}, {"el", SystemLanguage.Greek},
			{"he", SystemLanguage.Hebrew}, {"hu", SystemLanguage.Hungarian}, {"is", SystemLanguage.Icelandic}, {"id", SystemLanguage.Indonesian},
			{"it", SystemLanguage.Italian}, {"ja", SystemLanguage.Japanese}, {"ko", SystemLanguage.Korean}, {"lv", SystemLanguage.Latvian},
			{"lt", SystemLanguage.Lithuanian}, {"nb", SystemLanguage.Norwegian}, {"nn", SystemLanguage.Norwegian}, {"no", SystemLanguage.Norwegian},
			{"pl", SystemLanguage.Polish}, {"pt", SystemLanguage.Portuguese}, {"ro", SystemLanguage.Romanian}, {"ru", SystemLanguage.Russian},
			{"sr", SystemLanguage.SerboCroatian}, {"hr", SystemLanguage.SerboCroatian}, {"bs", SystemLanguage.SerboCroatian},
			{"sk", SystemLanguage.Slovak}, {"sl", SystemLanguage.Slovenian}, {"es", SystemLanguage.Spanish}, {"sv", SystemLanguage.Swedish},
			{"th", SystemLanguage.Thai}, {"tr", SystemLanguage.Turkish}, {"uk", SystemLanguage.Ukrainian}, {"vi", SystemLanguage.Vietnamese},
		};

		static SystemLanguage languageOf(string locale)
		{
			var lower = locale.ToLowerInvariant();
			var lang = lower.Split('-')[0];
			if (lang == "" || lang == "c" || lang == "posix") return SystemLanguage.English; // the invariant culture is English
			if (lang == "zh")
				return lower.Contains("hant") || lower.EndsWith("-tw") || lower.EndsWith("-hk") || lower.EndsWith("-mo")
					? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
			return languages.TryGetValue(lang, out var l) ? l : SystemLanguage.Unknown;
		}
	}

	public enum SystemLanguage
	{
		Afrikaans = 0,
		Arabic = 1,
		Basque = 2,
		Belarusian = 3,
		Bulgarian = 4,
		Catalan = 5,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Estonian = 11,
		Faroese = 12,
		Finnish = 13,
		French = 14,
		German = 15,
		Greek = 16,
		Hebrew = 17,
		Hungarian = 18,
		Icelandic = 19,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Latvian = 24,
		Lithuanian = 25,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Slovak = 32,
		Slovenian = 33,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		Vietnamese = 39,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42,
	}
}
