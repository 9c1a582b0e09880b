// Stand-in for the Unity Ads service (UnityEngine.Advertisements): no ad is shown; a shown ad is answered as finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool initialized;

        public static void Initialize(string appId, bool testMode = false)
        {
            initialized = true;
            Debug.Log("Advertisement.Initialize: " + appId);
        }

        public static bool IsReady(string placementId = null)
        {
            // The placement is ignored and every ad is ready right after Initialize, where Unity
            // Ads is ready only once that placement's ad has loaded.
            return initialized;
        }

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            ShowResult result = initialized ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("Advertisement.Show: " + placementId + ": " + result);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(result);
            }
        }
    }
}
