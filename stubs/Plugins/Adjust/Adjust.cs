// Stand-in for the Adjust SDK's Adjust component: starts from its appToken/environment and records tracked events; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public class Adjust : MonoBehaviour
    {
        public string appToken;
        // The AdjustEnvironment enum lives in the game's own tree (src/com/adjust/sdk), which this project cannot reference; the value is kept as given.
        public System.Enum environment;

        /// <summary>The configuration the SDK was started with (null until started).</summary>
        public static AdjustConfig config;
        /// <summary>Every event tracked in this process, in order.</summary>
        public static readonly List<AdjustEvent> trackedEvents = new List<AdjustEvent>();

        void Awake()
        {
            if (config == null && !string.IsNullOrEmpty(appToken)) config = new AdjustConfig(appToken, environment);
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent != null) trackedEvents.Add(adjustEvent);
        }
    }
}
