/*
 * Connects AdBridge to a Java class named BaiduAppXBridge on Android, which shows banners and
 * loads and shows interstitials. Init adds this component to AdBridge's GameObject. Each call
 * passes that object's name and a method name, so results come back as FAIL, SUCCESS or CLICK
 * strings to the two event methods, which relay them to AdBridge. On other platforms every call
 * does nothing.
 */
using UnityEngine;

public class BridgeToBaiduAppX : MonoBehaviour {
	public static string AndroidAppKey;
	public static string AndroidBannerId;
	public static string AndroidInterstitalId;

	/// <summary>
	/// Strings other than the three cases are logged in debug builds and otherwise ignored.
	/// </summary>
	void BaiduAppXBannerEvents(string evt) {
		if (Debug.isDebugBuild) print("OnBannerEvents: " + evt);
		switch(evt) {
		case "FAIL":
			AdBridge.failedToReceiveAdEvent("BaiduAppX");
			break;
		case "SUCCESS":
			AdBridge.receivedAdEvent("BaiduAppX");
			break;
		case "CLICK":
			AdBridge.clickedAdEventHandler("BaiduAppX");
			break;
		}
	}
	void BaiduAppXInterstitialEvents(string evt) {
		if (Debug.isDebugBuild) print("OnInterstitialEvents: " + evt);
		switch(evt) {
		case "FAIL":
			AdBridge.interstitialFailedToReceiveAdEventHandler("BaiduAppX");
			break;
		case "SUCCESS":
			AdBridge.interstitialReceivedAdEventHandler("BaiduAppX");
			break;
		case "CLICK":
			AdBridge.clickedAdEventHandler("BaiduAppX");
			break;
		}
	}

	/// <summary>
	/// Created only on Android and null elsewhere, so every use sits behind the same platform
	/// check.
	/// </summary>
	static AndroidJavaObject androidBridge;
	
	public static void Init() {
		AndroidAppKey = BuildSettings.instance.BaiduAppX_Android_AppKey;
		AndroidBannerId = BuildSettings.instance.BaiduAppX_Android_BannerId;
		AndroidInterstitalId = BuildSettings.instance.BaiduAppX_Android_InterstitalId;

		AdBridge.instance.gameObject.AddComponent<BridgeToBaiduAppX> ();

		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge = new AndroidJavaObject("BaiduAppXBridge", AndroidAppKey);
		}
	}
	
	public static void ShowBanner() {
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("showBanner", AndroidBannerId, AdBridge.instance.name, "BaiduAppXBannerEvents");
		}
	}
	
	public static void HideBanner() {
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("hideBanner");
		}
	}
	
	/// <summary>
	/// Asks the Java side on each read rather than caching the loaded state.
	/// </summary>
	public static bool isInterstitalReady {
		get {
			if( Application.platform == RuntimePlatform.Android ) {
				return androidBridge.Call<bool>("isInterstitialLoaded");
			} else return false;
		}		
	}

	public static void RequestInterstital() {
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("loadInterstitial", AndroidInterstitalId, AdBridge.instance.name, "BaiduAppXInterstitialEvents");
		}
	}
	
	public static void DisplayInterstital() {
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("showInterstitial");
		}
	}
}
