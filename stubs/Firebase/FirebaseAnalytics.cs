// Stand-in for the Firebase Unity SDK's Firebase.Analytics (FirebaseAnalytics, Parameter): each logged event is printed to stdout as one line.
using System;
using System.Globalization;
using System.Text;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly string value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            name = parameterName;
            value = parameterValue.ToString(CultureInfo.InvariantCulture);
        }

        public Parameter(string parameterName, double parameterValue)
        {
            name = parameterName;
            value = parameterValue.ToString(CultureInfo.InvariantCulture);
        }
    }

    public static class FirebaseAnalytics
    {
        // Event and parameter names as the real SDK defines them.
        public const string EventAppOpen = "app_open";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string ParameterItemId = "item_id";
        public const string ParameterLevel = "level";
        public const string ParameterScore = "score";
        public const string ParameterValue = "value";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";

        /// <summary>
        /// Nothing is sent anywhere, unlike the real SDK, which records each event for Firebase
        /// Analytics; every overload here only builds and prints the line.
        /// </summary>
        public static void LogEvent(string name)
        {
            Print(name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Print(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            Print(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Print(name, parameters);
        }

        // One line: "Analytics: <event> <name>=<value> ...".
        private static void Print(string name, params Parameter[] parameters)
        {
            StringBuilder sb = new StringBuilder("Analytics: ");
            sb.Append(name);
            if (parameters != null)
            {
                foreach (Parameter p in parameters)
                {
                    if (p == null) continue;
                    sb.Append(' ').Append(p.name).Append('=').Append(p.value);
                }
            }
            Console.Out.WriteLine(sb.ToString());
        }
    }
}
