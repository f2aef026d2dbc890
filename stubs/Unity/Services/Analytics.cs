// Stand-in for Firebase Analytics and GameAnalytics: each call only logs its arguments.
using System.Globalization;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        private readonly string _name;
        private readonly object _value;

        public Parameter(string name, int value) : this(name, (object)value)
        {
        }

        public Parameter(string name, long value) : this(name, (object)value)
        {
        }

        public Parameter(string name, double value) : this(name, (object)value)
        {
        }

        public Parameter(string name, string value) : this(name, (object)value)
        {
        }

        private Parameter(string name, object value)
        {
            _name = name;
            _value = value;
        }

        public override string ToString()
        {
            return _name + "=" + System.Convert.ToString(_value, CultureInfo.InvariantCulture);
        }
    }

    public static class FirebaseAnalytics
    {
        public const string ParameterLevel = "level";

        public static void LogEvent(string name)
        {
            Debug.Log("Firebase: LogEvent(" + name + ")");
        }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            Debug.Log("Firebase: LogEvent(" + name + ", " + parameterName + "=" + parameterValue + ")");
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Debug.Log("Firebase: LogEvent(" + name + ", " + parameterName + "=" + parameterValue + ")");
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("Firebase: LogEvent(" + name + ", " + string.Join(", ", (object[])parameters) + ")");
        }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("Firebase: SetUserProperty(" + name + ", " + property + ")");
        }
    }
}

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source,
        Sink
    }

    public enum GAProgressionStatus
    {
        Start,
        Complete,
        Fail
    }

    public static class GameAnalytics
    {
        /// <summary>
        /// None of these calls needs GameAnalytics.Initialize() first, whereas the real SDK sends
        /// nothing until it has been initialized.
        /// </summary>
        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId,
            string cartType, string receipt, string signature)
        {
            Debug.Log("GameAnalytics: NewBusinessEventGooglePlay(" + currency + ", " + amount + ", " + itemType + ", "
                + itemId + ", " + cartType + ", " + receipt + ", " + signature + ")");
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount,
            string itemType, string itemId)
        {
            Debug.Log("GameAnalytics: NewResourceEvent(" + flowType + ", " + currency + ", "
                + amount.ToString(CultureInfo.InvariantCulture) + ", " + itemType + ", " + itemId + ")");
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01,
            string progression02, string progression03)
        {
            Debug.Log("GameAnalytics: NewProgressionEvent(" + progressionStatus + ", " + progression01 + ", "
                + progression02 + ", " + progression03 + ")");
        }

        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("GameAnalytics: NewDesignEvent(" + eventName + ")");
        }

        public static void SetCustomDimension01(string customDimension)
        {
            Debug.Log("GameAnalytics: SetCustomDimension01(" + customDimension + ")");
        }

        public static void SetFacebookId(string facebookId)
        {
            Debug.Log("GameAnalytics: SetFacebookId(" + facebookId + ")");
        }
    }
}
