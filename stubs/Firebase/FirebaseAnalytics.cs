// Stand-in for Firebase Analytics (Firebase.Analytics.FirebaseAnalytics, Parameter) as a plain headless
// service: each event is written with Debug.Log, nothing is sent.
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Firebase.Analytics
{
    /// <summary>
    /// Every LogEvent overload passes its parameters to Write, which builds one line such as
    /// "[Firebase] LogEvent level_end {level: 3, success: 1}", each Parameter printing its name and
    /// its value in invariant culture.
    /// </summary>
    public class Parameter
    {
        internal string Name { get; }
        internal object Value { get; }

        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }

        public override string ToString() => Name + ": " + System.Convert.ToString(Value, CultureInfo.InvariantCulture);
    }

    public static class FirebaseAnalytics
    {
        public const string EventLevelEnd = "level_end";
        public const string EventLevelStart = "level_start";
        public const string ParameterLevel = "level";
        public const string ParameterSuccess = "success";

        public static void LogEvent(string name) => Write(name);
        public static void LogEvent(string name, string parameterName, string parameterValue) => Write(name, new Parameter(parameterName, parameterValue));
        public static void LogEvent(string name, string parameterName, int parameterValue) => Write(name, new Parameter(parameterName, parameterValue));
        public static void LogEvent(string name, params Parameter[] parameters) => Write(name, parameters);

        static void Write(string name, params Parameter[] parameters)
        {
            var sb = new StringBuilder("[Firebase] LogEvent ").Append(name);
            if (parameters != null && parameters.Length > 0)
            {
                sb.Append(" {");
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (i > 0) sb.Append(", ");
                    sb.Append(parameters[i]);
                }
                sb.Append('}');
            }
            Debug.Log(sb.ToString());
        }
    }
}
