// Stand-in for BBGamelib's NSUtils (NSAssert): a failed assert throws while CCDebug.COCOS2D_ASSERT is on, else logs an error.
using System;

namespace BBGamelib
{
	public static class NSUtils
	{
		public static void Assert(bool condition, string message, params object[] args)
		{
			if (condition)
				return;
			string text = (args != null && args.Length > 0) ? string.Format(message, args) : message;
			if (CCDebug.COCOS2D_ASSERT)
				throw new InvalidOperationException("Assertion failed: " + text);
			CCDebug.Error("Assertion failed: {0}", text);
		}
	}
}
