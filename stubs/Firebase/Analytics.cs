// Stand-in for Firebase Analytics (Firebase.Analytics): every event and screen is printed to the log.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    /// <summary>Prints each event with its parameters instead of sending it.</summary>
    public static class FirebaseAnalytics
    {
        public const string EventLevelUp = "level_up";
        public const string EventLogin = "login";
        public const string EventSelectContent = "select_content";
        public const string EventTutorialBegin = "tutorial_begin";
        public const string EventTutorialComplete = "tutorial_complete";
        public const string ParameterCharacter = "character";
        public const string ParameterContentType = "content_type";
        public const string ParameterItemId = "item_id";
        public const string ParameterLevel = "level";

        public static void LogEvent(string name)
        {
            Debug.Log("[FirebaseAnalytics] " + name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("[FirebaseAnalytics] " + name + " {" + string.Join(", ", parameters.Select(p => p.ToString())) + "}");
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Debug.Log("[FirebaseAnalytics] screen " + screenName + " (" + screenClass + ")");
        }
    }

    /// <summary>One named value of an event.</summary>
    public sealed class Parameter
    {
        private readonly string _name;
        private readonly object _value;

        /// <summary>
        /// The Firebase SDK's Parameter also takes a double value; this stub accepts only string
        /// and long values.
        /// </summary>
        public Parameter(string parameterName, string parameterValue)
        {
            _name = parameterName;
            _value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            _name = parameterName;
            _value = parameterValue;
        }

        public override string ToString() => _name + ": " + _value;
    }
}
