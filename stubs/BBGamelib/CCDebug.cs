// Stand-in for BBGamelib's CCDebug (cocos2d's CCLOG and assert switches): Log prints only when COCOS2D_DEBUG >= 1, Error always.
using UnityEngine;

namespace BBGamelib
{
	public static class CCDebug
	{
		// 0: no CCLOG output; 1 or more: Log prints (cocos2d's COCOS2D_DEBUG).
		public static int COCOS2D_DEBUG = 1;
		// When true, a failed NSUtils.Assert (and the framework's own asserts) throws.
		public static bool COCOS2D_ASSERT = true;

		public static void Log(string format, params object[] args)
		{
			if (COCOS2D_DEBUG >= 1)
				Debug.Log(Format(format, args));
		}

		public static void Error(string format, params object[] args)
		{
			Debug.LogError(Format(format, args));
		}

		// The format is used as a format string only when arguments are given ("{0}" in a plain message is kept as is).
		static string Format(string format, object[] args)
		{
			if (format == null)
				return "";
			if (args == null || args.Length == 0)
				return format;
			return string.Format(format, args);
		}
	}
}
