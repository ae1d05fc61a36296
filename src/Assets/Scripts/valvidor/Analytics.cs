/*
 * Wraps Firebase Analytics in static methods. Init starts Firebase's asynchronous dependency check
 * and sets _isReady only if the result is Available. Every Log method returns silently while
 * _isReady is false, so events logged before the check completes, or after it fails, are dropped.
 * The methods either build a Parameter array or use the single-parameter LogEvent overloads.
 */
using Firebase;
using Firebase.Analytics;
using UnityEngine;

namespace valvidor
{
    public class Analytics
    {
        /// <summary>
        /// Set from the ContinueWith continuation, which can run on a thread-pool thread rather
        /// than Unity's main thread.
        /// </summary>
        private static bool _isReady = false;

        public static void Init()
        {
            Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                var dependencyStatus = task.Result;
                // Any status other than Available leaves _isReady false, which turns every logging
                // call into a no-op.
                if (dependencyStatus == Firebase.DependencyStatus.Available) 
                {
                    // Set a flag here to indicate whether Firebase is ready to use by your app.
                    BBGamelib.CCDebug.Log("[Analytics] available");
                    _isReady = true;
                } 
                else 
                {
                    BBGamelib.CCDebug.Error(
                      "[Analytics]Could not resolve all Firebase dependencies: {0}", dependencyStatus);
                    // Firebase Unity SDK is not safe to use here.
                }
            });
        }

        public static void LogBuyItem(string item, string currency_name, float value)
        {
            if (!_isReady)
                return;
            // Logs the standard spend-virtual-currency event, with the item id, currency name and
            // value as standard parameters.
            Firebase.Analytics.Parameter[] parameters = {
              new Firebase.Analytics.Parameter(
                Firebase.Analytics.FirebaseAnalytics.ParameterItemId, item),
              new Firebase.Analytics.Parameter(
                Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, currency_name),
              new Firebase.Analytics.Parameter(
                Firebase.Analytics.FirebaseAnalytics.ParameterValue, value ),
            };
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, parameters);
        }

        public static void LogOnAdVideoOpen(string placement, string adId) {
            if (!_isReady)
                return;
            // Placement and ad id are sent as custom parameters named "Placement" and "AdId".
            Firebase.Analytics.Parameter[] p = {
              new Firebase.Analytics.Parameter("Placement", placement),
              new Firebase.Analytics.Parameter("AdId", adId)
            };
            FirebaseAnalytics.LogEvent("OnAdVideoOpen", p);
        }
        public static void LogOnAdVideoRewarded(string placement, string adId) {
            if (!_isReady)
                return;
            Firebase.Analytics.Parameter[] p = {
              new Firebase.Analytics.Parameter("Placement", placement),
              new Firebase.Analytics.Parameter("AdId", adId)
            };
            FirebaseAnalytics.LogEvent("OnAdVideoRewarded", p);
        }
        public static void LogOnAdInterstitialOpen(string placement, string adId) {
            if (!_isReady)
                return;
            Firebase.Analytics.Parameter[] p = {
              new Firebase.Analytics.Parameter("Placement", placement),
              new Firebase.Analytics.Parameter("AdId", adId)
            };
            FirebaseAnalytics.LogEvent("OpenAdInterstitial", p);
        }
        public static void LogOnRateAlertOpen() {
            if (!_isReady)
                return;
            FirebaseAnalytics.LogEvent("OnRateAlertOpen");
        }
        public static void LogOnRateAlertGo() {
            if (!_isReady)
                return;

            FirebaseAnalytics.LogEvent("OnRateAlertGo");
        }

        public static void LogAppOpen() 
        {
            if (!_isReady)
                return;

            // Logs Firebase's standard app-open event with no parameters.
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen);
        }

        public static void LogEvent(string evt) 
        {
            if (!_isReady)
                return;

            // Passes the given event name through unchanged, with no parameters.
            FirebaseAnalytics.LogEvent(evt);
        }

        public static void LogGoNewgameFromHomePage()
        {
            if (!_isReady)
                return;

            // Both GoNewgame methods log the same event name; only the value of the "From"
            // parameter tells them apart.
            FirebaseAnalytics.LogEvent("GoNewgame", "From", "Home");
        }

        public static void LogGoNewgameFromGamePause()
        {
            if (!_isReady)
                return;

            FirebaseAnalytics.LogEvent("GoNewgame", "From", "GamePause");
        }

        public static void LogGamePlay(int level)
        {
            if (!_isReady)
                return;

            // The level is sent under Firebase's standard level parameter.
            FirebaseAnalytics.LogEvent("GamePlay", FirebaseAnalytics.ParameterLevel,
                    level);
        }
        
        public static void LogGameWin(int level, int stars)
        {
            if (!_isReady)
                return;

            // The star count is sent under the standard score parameter, next to the level.
            Firebase.Analytics.Parameter[] parameters = {
              new Firebase.Analytics.Parameter(
                FirebaseAnalytics.ParameterLevel, level),
              new Firebase.Analytics.Parameter(
                FirebaseAnalytics.ParameterScore, stars),
            };
            FirebaseAnalytics.LogEvent("GameWin", parameters);
        }

        public static void LogGameFailed(int level)
        {
            if (!_isReady)
                return;

            // A failure logs only the level, with no score.
            FirebaseAnalytics.LogEvent("GameFailed", FirebaseAnalytics.ParameterLevel, level);
        }
    }
}
