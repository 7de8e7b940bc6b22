// Stand-in for the Unity Ads SDK: a video network that prints and refills at once after each show.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = !string.IsNullOrEmpty(gameId);
            Debug.Log("UnityAds Initialize " + gameId + " test:" + testMode + (isInitialized ? "" : " failed: no game id"));
        }

        public static bool IsReady()
        {
            return isInitialized;
        }

        public static void Show()
        {
            Debug.Log(isInitialized ? "UnityAds Show: video shown" : "UnityAds Show: not ready");
        }
    }
}
