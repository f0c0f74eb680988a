/*
 * Wraps a single GoogleAnalyticsV4 component found in the scene and forwards session, screen,
 * event, timing, transaction, item and exception hits to it. Initialize must run first: it is the
 * only place the field is set, and until then, or if no component was found, every forwarding
 * method returns without doing anything or logging. The same file also holds FPS, a text and color
 * pair, and HUDFPS, a MonoBehaviour exposing a shared frame-rate value.
 */
using UnityEngine;
using System;
using Obrivel;

namespace Obrivel
{
    public class GoogleAnalyticsSingleton : Singleton<GoogleAnalyticsSingleton>
    {
        #region Private Member Variables

        //-----------------------------------------------------------------------------------------------------------
        GoogleAnalyticsV4 googleAnalytics;

        //-----------------------------------------------------------------------------------------------------------
        #endregion
		
		protected GoogleAnalyticsSingleton() {}
        /// <summary>
        /// FindObjectOfType returns one active loaded instance, so with several in the scene any
        /// one may be picked; calling again replaces the stored reference.
        /// </summary>
        public void Initialize()
        {			
            googleAnalytics = GameObject.FindObjectOfType<GoogleAnalyticsV4>();

            // UnityEngine.Object converts to false when null or destroyed, so a destroyed
            // component takes the warning branch rather than being dispatched.
            if (googleAnalytics)
            {
                googleAnalytics.DispatchHits();
            }
            else
            {
                Debug.LogWarning( "GoogleAnalyticsV4 type not found." );
            }
        }
        public void StartSession()
        {
            // The overloaded == null also treats a destroyed component as null, so hits sent
            // before Initialize or after the component is destroyed are silently dropped.
            if (googleAnalytics == null) { return; }

            googleAnalytics.StartSession();
        }
        public void StopSession()
        {
            if (googleAnalytics == null) { return; }

            googleAnalytics.StopSession();
        }
        public void LogScreen()
        {
            if (googleAnalytics == null) { return; }

            // The screen name is not a parameter; it is always the name of whichever scene is
            // active at the moment of the call.
            googleAnalytics.LogScreen( Util.SceneHelper.GetActiveSceneName() );
        }
        public void LogEvent(EventHitBuilder inEvent)
        {
            if (googleAnalytics == null) { return; }

            googleAnalytics.LogEvent(inEvent);
        }
        /// <summary>
        /// inValue defaults to 0 when the caller has no numeric value for the event.
        /// </summary>
        public void LogEvent(string inCategory, string inAction, string inLabel, long inValue = 0)
        {
            if (googleAnalytics == null) { return; }

            googleAnalytics.LogEvent(inCategory, inAction, inLabel, inValue);
        }
        public void LogTiming(string inCategory, long inInterval, string inName, string inLabel)
        {
            if (googleAnalytics == null) { return; }

            googleAnalytics.LogTiming(inCategory, inInterval, inName, inLabel);
        }
        public void LogTiming(TimingHitBuilder inBuilder)
        {
            if (googleAnalytics == null) { return; }

            googleAnalytics.LogTiming(inBuilder);
        }
        public void LogTransaction(TransactionHitBuilder inBuilder)
        {
            if (googleAnalytics == null) { return; }

            googleAnalytics.LogTransaction(inBuilder);
        }
        public void LogTransaction(string inID, string inAffiliation, float inRevenue, float inTax, float inShipping, string inCode)
        {
            if (googleAnalytics == null) { return; }

            googleAnalytics.LogTransaction(inID, inAffiliation, inRevenue, inTax, inShipping, inCode);
        }
        public void LogItem(ItemHitBuilder inBuilder)
        {
            if (googleAnalytics == null) { return; }

            googleAnalytics.LogItem(inBuilder);
        }
        public void LogItem(string inID, string inName, string inSKU, string inCategory, double inPrice, long inQuantity)
        {
            if (googleAnalytics == null) { return; }

            googleAnalytics.LogItem(inID, inName, inSKU, inCategory, inPrice, inQuantity);
        }
        public void LogException(string inMessage, bool bFatal)
        {
            if (googleAnalytics == null) { return; }

            googleAnalytics.LogException(inMessage, bFatal);
        }

        /// <summary>
        /// Logs its warning even when no component was found, and leaves the field set, so calls
        /// after Dispose still reach the same component.
        /// </summary>
        public void Dispose()
        {
            Debug.LogWarning("GoogleAnalyticsSingleton Dispose() called.");

            if (googleAnalytics == null) return;

            googleAnalytics.Dispose();
        }
    }
}

/// <summary>
/// Defaults are an empty string and white, so a new instance is usable before any value is
/// assigned.
/// </summary>
public class FPS
{
    public string fps = String.Empty;
    public Color color = Color.white;
};

public class HUDFPS : MonoBehaviour
    {
    public bool                 ShowGUI;
    public float    updateInterval = 0.5f;

    /// <summary>
    /// Static, so every HUDFPS instance reads and writes one shared value; HudFps exposes it
    /// without a setter.
    /// </summary>
    private static float    hudFPS;
    public static FPS      _FPS  = new FPS();
    public static float HudFps
    {
        get { return hudFPS; }
    }
    
    /// <summary>
    /// SerializeField lets the Unity inspector assign this private label.
    /// </summary>
    [SerializeField]
    private UILabel myUI;
    }
