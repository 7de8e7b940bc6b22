/*
 * Drives a Java class named BaitongAdBridge on Android for banners, interstitials and an app list,
 * with app keys read from BuildSettings. It registers no result callbacks, and off Android every
 * call does nothing.
 */
using UnityEngine;

public class BridgeToBaitongAd : MonoBehaviour {

	public static string iOSAppKey;
	public static string AndroidAppKey;
	
	/// <summary>
	/// Tells the Java side to quit when this component is destroyed; the platform check matches the
	/// one in Init, because the bridge exists only on Android.
	/// </summary>
	void OnDestroy() {
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("quit");
		}
	}
	static AndroidJavaObject androidBridge;
	
	public static void Init() {
		iOSAppKey = BuildSettings.instance.Baitong_iOS_AppKey;
		AndroidAppKey = BuildSettings.instance.Baitong_Android_AppKey;

		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge = new AndroidJavaObject("BaitongAdBridge", new object[] {});
		}
	}
	
	public static void ShowBanner() {
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("showBanner");
		}
	}
	
	public static void HideBanner() {
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("hideBanner");
		}
	}
	
	public static void ShowInterstital() {
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("showInterstitial");
		}
	}
	
	public static void ShowAppList() {
		if( Application.platform == RuntimePlatform.Android ) {
			androidBridge.Call("showAppList");
		}
	}
}
