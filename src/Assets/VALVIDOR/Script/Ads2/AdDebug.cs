using UnityEngine;

namespace VALVIDOR.Ads2
{
    /// <summary>
    /// 广告调试日志
    /// Log and Warning print only while IsEnable is true; Error always prints.
    /// The format is used with string.Format only when arguments are given, so a message may hold '{' and '}' as they are.
    /// </summary>
    public static class AdDebug
    {
        public static bool IsEnable = true;

        public static void Log(string format, params object[] args)
        {
            if (!IsEnable) {
                return;
            }
            Debug.Log(toMessage(format, args));
        }

        public static void Warning(string format, params object[] args)
        {
            if (!IsEnable) {
                return;
            }
            Debug.LogWarning(toMessage(format, args));
        }

        public static void Error(string format, params object[] args)
        {
            Debug.LogError(toMessage(format, args));
        }

        static string toMessage(string format, object[] args)
        {
            if (args == null || args.Length == 0) {
                return format;
            }
            return string.Format(format, args);
        }
    }
}
