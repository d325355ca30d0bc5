// Stand-in for the Facebook SDK (Facebook.Unity): Init completes at once and calls back; app
// events and purchases are printed and kept in FB.LoggedEvents, so a run or a test can read them.
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class AppEventName
    {
        public const string ViewedContent = "ViewedContent";
    }

    public static class AppEventParameterName
    {
        public const string ContentID = "ContentID";
        public const string ContentType = "ContentType";
        public const string NumItems = "NumItems";
    }

    public static class FB
    {
        public static readonly List<string> LoggedEvents = new List<string>();

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            Log("ActivateApp");
        }

        /// <summary>
        /// valueToSum is dropped in this stub, while the Facebook SDK sends it along with the
        /// event.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Log(logEvent + Describe(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Log("Purchase " + logPurchase + " " + currency + Describe(parameters));
        }

        private static string Describe(Dictionary<string, object> parameters)
        {
            return parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + p.Value)) + "}";
        }

        private static void Log(string entry)
        {
            LoggedEvents.Add(entry);
            UnityEngine.Debug.Log("Facebook: " + entry);
        }
    }
}
