using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Wraps the video ad network; AdBridge shows it in place of an interstitial when it is ready.
/// </summary>
public class BridgeToUnityAds : MonoBehaviour {
	public static string GameId;

	public static void Init() {
		GameId = BuildSettings.instance.UnityAds_GameId;
		Advertisement.Initialize(GameId, BuildSettings.instance.TestBuild);
	}

	public static bool isInterstitalReady {
		get {
			return Advertisement.isInitialized && Advertisement.IsReady();
		}
	}

	public static void DisplayInterstital() {
		Advertisement.Show();
	}
}
