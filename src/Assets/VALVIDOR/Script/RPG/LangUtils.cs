/*
 * Reports the device's system language by passing on Unity's Application.systemLanguage unchanged.
 */
using UnityEngine;

namespace VALVIDOR.RPG.Utils
{
    public static class LangUtils
    {
        /// <summary>
        /// 系统语言
        /// </summary>
        public static SystemLanguage GetSystemLanguage()
        {
            return Application.systemLanguage;
        }
    }
}
