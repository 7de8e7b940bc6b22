/*
 * Routes banner and interstitial ad calls from the game to one of several ad network bridges. The
 * choice depends on network names stored in PlayerPrefs, the device language and a random video
 * chance. Awake stores the singleton and initialises every bridge. The bridges report load,
 * failure and click results back through the static event methods, which log them and may hide the
 * banner or start a click cooldown. While that cooldown, also stored in PlayerPrefs, is active,
 * show and request calls return without doing anything.
 */
using UnityEngine;
using System;
using System.Globalization;

public class AdBridge : MonoBehaviour {
	public static AdBridge instance;
	/// <summary>
	/// Stored in PlayerPrefs so the chosen banner network persists between runs, and it defaults to
	/// admob when never set. The value hide suppresses banners. Other names only matter on
	/// Chinese-language devices.
	/// </summary>
	public static string banner {
		get {
			return PlayerPrefs.GetString("AdBridgeBanner", "admob");
		}
		set {
			PlayerPrefs.SetString("AdBridgeBanner", value);
		}
	}
	public static string interstital {
		get {
			return PlayerPrefs.GetString("AdBridgeInterstital", "admob");
		}
		set {
			PlayerPrefs.SetString("AdBridgeInterstital", value);	
		}
	}
	public bool debugLog = true;
	public bool useCooldown = false;
	/// <summary>
	/// Chance from 0 to 1 that ShowInterstital uses Unity Ads. Left at 0, Random.value &lt; 0 is
	/// never true, so that branch is skipped.
	/// </summary>
	public static float videoad;
	/// <summary>
	/// Minutes after an ad click during which ads are withheld.
	/// </summary>
	public static int adcooldown = 60;
	
	public bool debugUI = false;
	
	void Awake() {
		// Set before the Init calls because the Baidu and Mvad bridges add components to
		// instance.gameObject, and trace reads instance.
		instance = this;
		BridgeToAdmob.Init ();
		BridgeToMvad.Init ();
		
		BridgeToBaitongAd.Init();

		BridgeToBaiduAppX.Init();
		
		BridgeToUnityAds.Init();
	}
	
	void OnGUI() {
		if(!debugUI) return;
		
		if(GUI.Button(new Rect(200,100,200,100),"Create Banner")) {
			ShowBanner();
		}
		if(GUI.Button(new Rect(400,100,200,100),"Hide Banner")) {
			HideBanner();
		}
		if(GUI.Button(new Rect(200,200,200,100),"Request Interstital")) {
			RequestInterstital();
		}
		if(GUI.Button(new Rect(400,200,200,100),"Display Interstital")) {
			ShowInterstital();
		}
	}
	
	static void trace(string str) {
		if(instance.debugLog) Debug.Log(str);
	}
	
	/// <summary>
	/// Set by HideBanner and cleared by ShowBanner, so an ad that finishes loading after a hide
	/// request is hidden when it arrives.
	/// </summary>
	private static bool shouldHide = false;
	
	public static void receivedAdEvent(string info) {
		trace ("AdBridge :: Received Ad -> " + info);
		if(shouldHide) HideBanner();
	}
	
	public  static void failedToReceiveAdEvent(string info) {
		trace ("AdBridge :: Failed To Receive Ad -> " + info);
	}
	
	public static void interstitialReceivedAdEventHandler(string info) {
		trace ("AdBridge :: Interstitial Received Ad -> " + info);
	}
	
	public static void interstitialFailedToReceiveAdEventHandler(string info) {
		trace ("AdBridge :: Interstitial Failed To Receive Ad -> " + info);
	}
	
	public static void clickedAdEventHandler(string info) {
		trace ("AdBridge :: Clicked Ad -> " + info);
		// Only writes the click time; the cooldown getter then blocks ads for adcooldown minutes.
		if(instance.useCooldown) cooldown = true;
	}
	
	static bool cooldown {
		get { 
			// The invariant-culture format here must match the setter's. With no stored click, the
			// year-2000 default makes elapsed far larger than adcooldown. Example: adcooldown 60,
			// a click at 10:00 and now 10:25 give elapsed 25, so ads are blocked and 35 min left
			// is logged.
			var clickedDate = DateTime.ParseExact(PlayerPrefs.GetString("ClickedAdDate", "01/01/2000 00:00:00"), "MM'/'dd'/'yyyy' 'HH':'mm':'ss", CultureInfo.InvariantCulture);
			var elapsed = (int)(DateTime.Now - clickedDate).TotalMinutes;
			
			if( elapsed < adcooldown) {
				trace ("AdBridge :: cooldown..." + (adcooldown - elapsed) + " min left");
				return true;
			} else return false;
		}
		set {
			// Setting false does nothing, so the cooldown ends only as time passes.
			if(value) { 
				PlayerPrefs.SetString("ClickedAdDate", DateTime.Now.ToString("MM'/'dd'/'yyyy' 'HH':'mm':'ss", CultureInfo.InvariantCulture));
			}
		}	
	}
	
	public static void ShowBanner () { 
		if(cooldown) return;

		trace("AdBridge :: Show Banner -> " + banner);
		
		shouldHide = false;
		
		if(banner == "hide") return;
		
		// Only Chinese and ChineseSimplified use the banner setting; every other language gets
		// AdMob.
		if(Application.systemLanguage == SystemLanguage.Chinese 
			|| Application.systemLanguage == SystemLanguage.ChineseSimplified ) {
			if(banner == "baitong") 
				BridgeToBaitongAd.ShowBanner ();
			else if(banner == "360")
				BridgeToMvad.ShowBanner ();
			else if(banner == "baiduappx")
				BridgeToBaiduAppX.ShowBanner();
			else
				BridgeToAdmob.ShowBanner ();
		}
		else {
			BridgeToAdmob.ShowBanner ();
		}
	}
	public static void HideBanner () {
		trace("AdBridge :: Hide Banner");
		
		// Hides the banner on every network, whichever one showed it, and the cooldown does not
		// block this.
		shouldHide = true;
		
		BridgeToAdmob.HideBanner ();
		BridgeToMvad.HideBanner ();
		BridgeToBaitongAd.HideBanner ();
		BridgeToBaiduAppX.HideBanner();
	}
	
	
	
	public static void RequestInterstital () { 
		if(cooldown) return;

		// Only admob and baiduappx have a preload step here; any other name requests nothing.
		if(interstital == "admob") {
			trace("AdBridge :: Request Interstital admob");
			BridgeToAdmob.RequestInterstital ();
		}
		if(interstital == "baiduappx") {
			trace("AdBridge :: Request Interstital baiduappx");
			BridgeToBaiduAppX.RequestInterstital();
		}
	}
	public static void ShowInterstital () {
		if(cooldown) return;
		trace("AdBridge :: Display Interstital -> " + interstital);
		
		if(interstital == "hide") return;
		
		// Unity Ads is used only when the random roll falls under videoad and it has an ad ready;
		// otherwise the language decides. Names that match nothing fall back to Mvad, and so does
		// AdMob when it has no interstitial ready.
		if(UnityEngine.Random.value < videoad && BridgeToUnityAds.isInterstitalReady) {
			BridgeToUnityAds.DisplayInterstital();
		}
		else if(Application.systemLanguage == SystemLanguage.Chinese 
			|| Application.systemLanguage == SystemLanguage.ChineseSimplified ) {
			if(interstital == "admob" && BridgeToAdmob.isInterstitalReady) 
				BridgeToAdmob.DisplayInterstital ();
			else if(interstital == "360")
				BridgeToMvad.ShowInterstital (); 
			else if(interstital == "baiduappx") 
				BridgeToBaiduAppX.DisplayInterstital ();
				
			else BridgeToMvad.ShowInterstital (); 
		} else {
			if(BridgeToAdmob.isInterstitalReady)
				BridgeToAdmob.DisplayInterstital ();
			else BridgeToMvad.ShowInterstital (); 
		}
	}
}
