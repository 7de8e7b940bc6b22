/*
 * Wraps the Prime31 AdMob plugin for AdBridge. Init copies ad unit ids, banner size and position
 * from BuildSettings, then forwards the plugin's load and failure events to AdBridge. After the
 * first banner has loaded, ShowBanner reuses it instead of creating another.
 */
using UnityEngine;

public class BridgeToAdmob : MonoBehaviour
{
	public enum Banner
	{
		Phone_320x50,
		Tablet_300x250,
		Tablet_468x60,
		Tablet_728x90,
		SmartBanner
	}
	
	public enum Location
	{
		TopLeft,
		TopCenter,
		TopRight,
		Centered,
		BottomLeft,
		BottomCenter,
		BottomRight
	}
	
	/// <summary>
	/// Set by the received-ad event and never cleared, so it marks that a banner already exists.
	/// </summary>
	private static bool isReceivedAd = false;
	
	public static bool isInterstitalReady {
		get {
			return Prime31.AdMob.isInterstitalReady();
		}
	}	
	public static string iOSBannerId;
	public static string iOSInterstitalId;
	public static string AndroidBannerId;
	public static string AndroidInterstitalId;
	public static Banner banner = Banner.SmartBanner;
	public static Location location = Location.TopCenter;
	public static void Init ()
	{
		iOSBannerId = BuildSettings.instance.Admob_iOS_BannerId;
		iOSInterstitalId = BuildSettings.instance.Admob_iOS_InterstitalId;
		AndroidBannerId = BuildSettings.instance.Admob_Android_BannerId;
		AndroidInterstitalId = BuildSettings.instance.Admob_Android_InterstitalId;
		banner = BuildSettings.instance.Admob_Banner;
		location = BuildSettings.instance.Admob_Location;
		
		// Init must run only once, because each call adds another handler to these static plugin
		// events and duplicates every callback.
		Prime31.AdMob.receivedAdEvent += () => { isReceivedAd = true; AdBridge.receivedAdEvent ("Admob"); };
		Prime31.AdMob.failedToReceiveAdEvent += (string obj) => {
			AdBridge.failedToReceiveAdEvent ("Admob");
		};
		Prime31.AdMob.interstitialReceivedAdEvent += () => AdBridge.interstitialReceivedAdEventHandler ("Admob");
		Prime31.AdMob.interstitialFailedToReceiveAdEvent += (string obj) => AdBridge.interstitialFailedToReceiveAdEventHandler ("Admob");
	}
		
	public static void ShowBanner ()
	{
		if(isReceivedAd)
			Prime31.AdMob.hideBanner(false);
		else
			Prime31.AdMob.createBanner (iOSBannerId, AndroidBannerId, banner, location);
	}
	
	public static void HideBanner ()
	{
		Prime31.AdMob.hideBanner (true);
	}

	public static void RequestInterstital ()
	{
		Prime31.AdMob.requestInterstital (AndroidInterstitalId, iOSInterstitalId);
	}

	public static void DisplayInterstital ()
	{
		Prime31.AdMob.displayInterstital ();
	}
	
}
