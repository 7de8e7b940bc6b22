// Stand-in for Prime31's AdMob plugin: an ad service that prints each call and raises its events (empty ids fail).
using System;
using UnityEngine;

namespace Prime31
{
    public static class AdMob
    {
        public static event Action receivedAdEvent;
        public static event Action<string> failedToReceiveAdEvent;
        public static event Action interstitialReceivedAdEvent;
        public static event Action<string> interstitialFailedToReceiveAdEvent;
        static bool interstitialReady;

        static string Id(string iosId, string androidId)
        {
            return Application.platform == RuntimePlatform.IPhonePlayer ? iosId : androidId;
        }

        /// <summary>
        /// Raises the result event at once without loading any ad, whereas the plugin reports its
        /// results later from the native SDK.
        /// </summary>
        public static void createBanner(string iosId, string androidId, object banner, object location)
        {
            string id = Id(iosId, androidId);
            Debug.Log("AdMob createBanner " + id + " " + banner + " " + location);
            if (string.IsNullOrEmpty(id)) { if (failedToReceiveAdEvent != null) failedToReceiveAdEvent("no ad unit id"); }
            else if (receivedAdEvent != null) receivedAdEvent();
        }

        public static void hideBanner(bool shouldHide)
        {
            Debug.Log("AdMob hideBanner " + shouldHide);
        }

        public static void requestInterstital(string androidId, string iosId)
        {
            string id = Id(iosId, androidId);
            Debug.Log("AdMob requestInterstital " + id);
            interstitialReady = !string.IsNullOrEmpty(id);
            if (!interstitialReady) { if (interstitialFailedToReceiveAdEvent != null) interstitialFailedToReceiveAdEvent("no ad unit id"); }
            else if (interstitialReceivedAdEvent != null) interstitialReceivedAdEvent();
        }

        public static bool isInterstitalReady()
        {
            return interstitialReady;
        }

        /// <summary>
        /// Only logs and clears the flag here; no ad appears, unlike the plugin.
        /// </summary>
        public static void displayInterstital()
        {
            Debug.Log(interstitialReady ? "AdMob displayInterstital: interstitial shown" : "AdMob displayInterstital: none ready");
            interstitialReady = false;
        }
    }
}
