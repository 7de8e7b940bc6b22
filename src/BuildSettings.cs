/*
 * Holds per-build settings for one scene object: bundle details, a channel, and ids for BraneVio,
 * Tracking and several ad networks. Awake publishes the component through the static instance
 * field. Start then initialises the BraneVio and Tracking components on the same GameObject and
 * registers the purchase product ids. When BraneVio's callback fires, it copies remote ad settings
 * into AdBridge.
 */
using UnityEngine;

public class BuildSettings : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts should read it from their Start or later. A second
    /// BuildSettings overwrites it.
    /// </summary>
    public static BuildSettings instance;

    public string Channel = "";
    public string BundleIdentifier = "";
    public string BundleVersion = "";
    public string BundleBuild = "";
    public bool TestBuild;

    public string BraneVioID = "";
    public string TrackingID = "";

    public string Admob_iOS_BannerId;
    public string Admob_iOS_InterstitalId;
    public string Admob_Android_BannerId;
    public string Admob_Android_InterstitalId;
    public BridgeToAdmob.Banner Admob_Banner = BridgeToAdmob.Banner.SmartBanner;
    public BridgeToAdmob.Location Admob_Location = BridgeToAdmob.Location.TopCenter;

    public string Baitong_iOS_AppKey;
    public string Baitong_Android_AppKey;
    public string BaiduAppX_Android_AppKey;
    public string BaiduAppX_Android_BannerId;
    public string BaiduAppX_Android_InterstitalId;
    public string Mvad_Android_BannerId;
    public string Mvad_Android_InterstitalId;
    public string UnityAds_GameId;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // GetComponent finds nothing when BraneVio or Tracking is missing from this GameObject,
        // and Start then fails on the Init call.
        GetComponent<BraneVio>().Init(BraneVioID, Channel, BundleVersion, OnBraneVioReceived);
        GetComponent<Tracking>().Init(TrackingID, Channel, true, false);
        string id = BundleIdentifier.ToLower();
        // Product ids are the lowercased bundle identifier plus a suffix. For example, "A.B" gives
        // "a.b.ship1", "a.b.gold6" and so on down to "a.b.gold".
        PurchaseBridge.Init(new string[] { id + ".ship1", id + ".gold6", id + ".gold5", id + ".gold4", id + ".gold3", id + ".gold2", id + ".gold" });
    }

    // The ad settings arrive as strings in the remote config; missing keys keep the current values.
    void OnBraneVioReceived()
    {
        AdBridge.banner = BraneVioConfig.GetString("banner", AdBridge.banner);
        AdBridge.interstital = BraneVioConfig.GetString("interstital", AdBridge.interstital);
        AdBridge.videoad = BraneVioConfig.GetFloat("videoad", AdBridge.videoad);
        AdBridge.adcooldown = BraneVioConfig.GetInt("adcooldown", AdBridge.adcooldown);
    }
}
