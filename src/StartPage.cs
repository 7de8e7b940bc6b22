/*
 * Title screen controller kept as a static instance: enabling it starts the title music, shows a
 * banner ad when enabled and opens the start button group. Buttons lead to settings, sharing,
 * single-player or multiplayer. Multiplayer first passes a version check, then logs in with stored
 * credentials when needed and sends new accounts to name setup.
 */
using UnityEngine;

public class StartPage : MonoBehaviour
{
    public static StartPage instance;
    public GameObject btns_start;
    public GameObject btns_login;
    public GameObject account_login;
    public UILabel version_txt;
    public Texture2D shareImage;

    private GameObject currentPage = null;

    void Awake()
    {
        instance = this;
    }
    
    void OnEnable()
    {
        // 主页背景音乐
        if (SoundManager.bgmPlayingClip != "sd_title")
            SoundManager.PlayBGM("sd_title", 2f);

        if (DFE.instance.showAd)
            AdBridge.ShowBanner();
        // Both groups are hidden first because GoToPage deactivates only the page it last opened.
        btns_start.SetActive(false);
        btns_login.SetActive(false);
        GotoStartPage();
    }

    void Update()
    {
        // Rebuilt every frame; test builds append the localized test-mode text to the bundle
        // version.
        version_txt.text = BuildSettings.instance.TestBuild ? BuildSettings.instance.BundleVersion + " " + Localization.Get("test-mode") : BuildSettings.instance.BundleVersion;
    }

    void BaasError(string error)
    {
        Alert.Init(error, null);
    }

    void GoToPage(GameObject page)
    {
        // Only one page is active at a time; on the first call there is no previous page to hide.
        if (currentPage != null)
            currentPage.SetActive(false);

        currentPage = page;
        currentPage.SetActive(true);
    }

    public void GotoStartPage()
    {
        GoToPage(btns_start);
    }

    public void GotoSetNamePage()
    {
        GoToPage(btns_login);
    }

    public void ClickScore()
    {
        Tracking.Event("pages", "pos", "SettingPage");
        HUD.instance.GotoSetting();
    }

    public void ClickShare()
    {
        Tracking.Event("pages", "pos", "HomePage Share");
        MobileNative.ShareImage(shareImage, Localization.Get("share-msg") + ' ' + BraneVioConfig.ShareURL);
    }

    public void ClickStart()
    {
        MyPage.RootPopUp("BattleSingle");
    }

    public void ClickMultiPlayer() {
        if (IsNewest()) {
            if (GameData.IsLogin) {
                HUD.instance.GotoMultiPlay();
            } else {
                CloudNet.Login(GameData.account, GameData.password, 
                               delegate(string s) {
                                    GameData.Update(s);
                                    // The login reply is stored first, and new accounts go to the
                                    // name page instead of multiplayer.
                                    if (GameData.IsNewAccount) {
                                        GotoSetNamePage();
                                    } else {
                                        HUD.instance.GotoMultiPlay();
                                    }                                   
                               },
                               delegate(string e) {
                                    Alert.Init(e, null);
                               }
                );
            }
        }
    }

    bool IsNewest()
    {
        string msg = Localization.Format("upgrade-popup", BraneVioConfig.NewestVersion);
        string upgrade = Localization.Get("btn-yes"); 
        string upgradeNow = Localization.Get("btn-no");
        // Multiplayer proceeds only when this returns true; the newest version and build come from
        // config.
        return MobileNative.UpgradeTest(string.Empty, msg, upgrade, upgradeNow, BraneVioConfig.NewestVersion, BraneVioConfig.NewestBuild);
    }

    void OnGUI()
    {
        // Only in the macOS editor: a button shows the stored account and password, and clicking
        // it deletes all PlayerPrefs.
        if (Application.platform == RuntimePlatform.OSXEditor && GUI.Button(new Rect(100, 100, 400, 100), "usr:" + GameData.account + "\npwd:" + GameData.password)) {
            PlayerPrefs.DeleteAll();
        }
    }
}
