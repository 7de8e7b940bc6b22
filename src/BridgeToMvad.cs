/*
 * Drives a Java class named MVAdBridge on Android, built in Init with the banner and interstitial
 * ids from BuildSettings. Init adds this component to AdBridge's GameObject. Show calls pass that
 * object's name and a method name, so SUCCESS, FAIL and CLICK strings return to the two event
 * methods and reach AdBridge.
 */
using UnityEngine;

public class BridgeToMvad : MonoBehaviour {
	public static string AndroidBannerId;
	public static string AndroidInterstitalId;
	
	static AndroidJavaObject androidBridge;
	
	/// <summary>
	/// Any other string is ignored.
	/// </summary>
	void MvadBannerEvents(string evt) {
		switch(evt) {
		case "SUCCESS":
			AdBridge.receivedAdEvent("Mvad");
			break;
		case "FAIL":
			AdBridge.failedToReceiveAdEvent("Mvad");
			break;
		case "CLICK":
			AdBridge.clickedAdEventHandler("Mvad");
			break;
		}
	}
	void MvadInterstitialEvents(string evt) {
		switch(evt) {
		case "SUCCESS":
			AdBridge.interstitialReceivedAdEventHandler("Mvad");
			break;
		case "FAIL":
			AdBridge.interstitialFailedToReceiveAdEventHandler("Mvad");
			break;
		case "CLICK":
			AdBridge.clickedAdEventHandler("Mvad");
			break;
		}
	}
	
	public static void Init() {
		AndroidBannerId = BuildSettings.instance.Mvad_Android_BannerId;
		AndroidInterstitalId = BuildSettings.instance.Mvad_Android_InterstitalId;

		AdBridge.instance.gameObject.AddComponent<BridgeToMvad> ();

		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge = new AndroidJavaObject("MVAdBridge",AndroidBannerId, AndroidInterstitalId, false);
		}
	}
	
	
	public static void ShowBanner() {
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("showBanner", AdBridge.instance.name, "MvadBannerEvents");
		}
	}
	
	public static void HideBanner() {
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("hideBanner");
		}
	}
	
	/// <summary>
	/// There is no separate load step here, and AdBridge uses this as its fallback interstitial.
	/// </summary>
	public static void ShowInterstital() {
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("showInterstitial", AdBridge.instance.name, "MvadInterstitialEvents");
		}
	}
	
	public static void HideInterstitial() {
				
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("hideInterstitial");
		}
	}
}
