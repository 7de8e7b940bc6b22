/*
 * Account settings page that lays itself out every frame from login state. Logged out, it offers
 * sign-in. Logged in, it shows the nickname and a bind button. Once account details exist, it also
 * shows email and phone and a logout button, and moves both buttons lower.
 */
using UnityEngine;

public class SettingsPage : MonoBehaviour {
    public GameObject logout_btn;
    public GameObject back_btn;
    public GameObject bing_btn;
    public UILabel account_txt;
    public UILabel account_info;

    void Awake () {
		UIEventListener.Get(logout_btn).onClick += onClick;
        UIEventListener.Get(back_btn).onClick += onClick;
        UIEventListener.Get(bing_btn).onClick += onClick;
    }

    void OnEnable() {
        AdBridge.HideBanner();
        // Calling Update directly lays the page out before its first frame.
        Update();
    }

    void Update() {
        UILabel label = bing_btn.GetComponentInChildren<UILabel>();
        // Logout and account info are hidden on every pass and switched back on only in the branch
        // where account details exist.
        logout_btn.SetActive(false);
        account_info.enabled = false;
        if (GameData.IsLogin) {
            account_txt.text = GameData.user.nickname;
            if (GameData.IsInformationed) {
                label.text = Localization.Get("modify-bind");
                logout_btn.SetActive(true);
                account_info.enabled = true;
                account_info.text = Localization.Format("account-information", GameData.user.email, GameData.user.phone);
                bing_btn.transform.localPosition = new Vector3(0, -170, 0);
                logout_btn.transform.localPosition = new Vector3(0, -260, 0);
            }else {
                label.text = Localization.Get("bing");
                bing_btn.transform.localPosition = new Vector3(0, -90, 0);
                logout_btn.transform.localPosition = new Vector3(0, -180, 0);
            }
        }else {
            account_txt.text = Localization.Get("account");
            label.text = Localization.Get("account-in");
            bing_btn.transform.localPosition = new Vector3(0, -89, 0);
        }
    }

    void onClick(GameObject go) {
        if (go == logout_btn) {
            GameData.Logout();
        }
        if (go == back_btn) {
            HUD.instance.GotoTitle();
        }
        if (go == bing_btn) {
            // The same button opens the bind window when logged in and the login window otherwise,
            // both under the page's parent.
            if (GameData.IsLogin) {
                GameObjectPool.Instantiate<LoginWin>("BindWin", transform.parent, Vector3.zero);
            }else {
                GameObjectPool.Instantiate<LoginWin>("LoginWin", transform.parent, Vector3.zero);
            }
        }
    }
}
