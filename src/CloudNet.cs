/*
 * Sends every server command as a POST form through one coroutine, Routine, and reports the reply
 * text to success or error callbacks. Each public method fills a "cmd" field plus its arguments,
 * usually including GameData.user.id. Most of them return silently, calling neither callback, when
 * no user is logged in. The static methods rely on the instance set in Awake to run coroutines, so
 * a CloudNet component must be awake before the first call. Requests flagged as queued share a
 * counter that shows a loading overlay while any of them is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using LitJson;

public class CloudNet : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; every static call starts its coroutine on this object.
    /// </summary>
    static CloudNet instance;
    static string url = "https://api.gameservice.example/";
    /// <summary>
    /// Used instead of url when local is set.
    /// </summary>
    static string url2 = "http://127.0.0.1/";
    /// <summary>
    /// Number of queued requests still in flight.
    /// </summary>
    int _queue = 0;
    public int queue {
        get {
            return _queue;
        }
        // Toggles the loading overlay only when the count crosses zero. With two queued requests
        // it goes 0→1 (show), 1→2, 2→1, then 1→0 (hide).
        set {
            if (_queue == 0 && value > 0) {
                Loading.Show();
            }
            if (_queue > 0 && value == 0) {
                Loading.Hide();
            }
            _queue = value;
        }
    }
    public bool local;
    public bool showText;
    public bool showError;

    void Awake()
    {
        instance = this;
    }

    static IEnumerator Routine(WWWForm form, System.Action<string> success, System.Action<string> error, bool inQueue = false)
    {
        if (inQueue) {
            instance.queue++;
        }
        WWW www = new WWW(instance.local? url2:url, form);
        yield return www;
        // Decrements before the callbacks run, so the overlay can hide even if a callback throws.
        if (inQueue) {
            instance.queue--;
        }
        // Debug switches that print the raw error and body of every reply.
        if (instance.showError) {
            print(www.error);
        }
        if (instance.showText) {
            print(www.text);
        }
        if (www.responseHeaders.ContainsKey("STATUS")) {
            string status = www.responseHeaders["STATUS"];
            if (status.Contains("200")) {
                if (success != null) {
                    success(www.text);
                }
            } else {
                if (error != null) {
                    error(status);
                }
            }
        } else {
            if (error != null) {
                error(www.error);
            }
        }
    }

    /// <summary>
    /// Login needs no existing session; it sends the credentials with the device identifier and is
    /// queued, so the loading overlay covers it.
    /// </summary>
    public static void Login(string account, string password, System.Action<string> success = null, System.Action<string> error = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("cmd", "login");
        form.AddField("account", account);
        form.AddField("password", password);
        form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
        instance.StartCoroutine(Routine(form, success, error, true));
    }

    public static void BindAccount(string email, string phone, string password, System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "bind_account");
        form.AddField("id", GameData.user.id);
        form.AddField("email", email);
        form.AddField("phone", phone);
        form.AddField("password", password);
        instance.StartCoroutine(Routine(form, success, error, true));
    }

    public static void Leaderboard(System.Action<string> success = null, System.Action<string> error = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("cmd", "leaderboard");
        // Not queued and needs no login, so it runs without the loading overlay.
        instance.StartCoroutine(Routine(form, success, error));
    }

    /// <summary>
    /// GameData.Init calls this with an empty name when the stored country differs from the
    /// configured one.
    /// </summary>
    public static void UpdateCountry(string country, string name, System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "update_country");
        form.AddField("id", GameData.user.id);
        form.AddField("name", name);
        form.AddField("country", country);
        instance.StartCoroutine(Routine(form, success, error));
    }

    public static void ReName(string name, System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "rename");
        form.AddField("id", GameData.user.id);
        form.AddField("name", name);
        instance.StartCoroutine(Routine(form, success, error, true));
    }

	public static void Escape(System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "escape");
        form.AddField("id", GameData.user.id);
        instance.StartCoroutine(Routine(form, success, error, true));
    }

    public static void Win(System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "win");
        form.AddField("id", GameData.user.id);
        instance.StartCoroutine(Routine(form, success, error));
    }

    public static void Lose(System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "lose");
        form.AddField("id", GameData.user.id);
        instance.StartCoroutine(Routine(form, success, error));
    }

    /// <summary>
    /// Unlike most commands, this has no login check and reads GameData.user.id directly.
    /// </summary>
    public static void Like(string id, System.Action<string> success = null, System.Action<string> error = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("cmd", "like");
        form.AddField("id", GameData.user.id);
        form.AddField("targetId", id);
        instance.StartCoroutine(Routine(form, success, error));
    }

    public static void FriendUpdate(System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "friends");
        form.AddField("id", GameData.user.id);
        instance.StartCoroutine(Routine(form, success, error));
    }

    public static void FriendAdd(string friendId, System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "friend_add");
        form.AddField("id", GameData.user.id);
        form.AddField("friendId", friendId);
        instance.StartCoroutine(Routine(form, success, error));
    }

    public static void FriendRemove(string friendId, System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "friend_remove");
        form.AddField("id", GameData.user.id);
        form.AddField("friendId", friendId);
        instance.StartCoroutine(Routine(form, success, error));
    }

    public static void VerifyIAP(string product, string data, System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "verify_iap");
        form.AddField("id", GameData.user.id);
        form.AddField("product", product);
        form.AddField("data", data);
        instance.StartCoroutine(Routine(form, success, error));
    }

    /// <summary>
    /// Sends the crystal amount as text; ChargeWin checks the balance before calling.
    /// </summary>
    public static void Charge(int num, System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "charge");
        form.AddField("id", GameData.user.id);
        form.AddField("num", num.ToString());
        instance.StartCoroutine(Routine(form, success, error, true));
    }

    /// <summary>
    /// Carries both a target player and an amount.
    /// </summary>
    public static void Morale(string targetId, int num, System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "morale");
        form.AddField("id", GameData.user.id);
        form.AddField("targetId", targetId);
        form.AddField("num", num.ToString());
        instance.StartCoroutine(Routine(form, success, error, true));
    }

    /// <summary>
    /// Both check-in commands are queued and differ only in their cmd value.
    /// </summary>
    public static void PreCheckIn(System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "pre_check_in");
        form.AddField("id", GameData.user.id);
        instance.StartCoroutine(Routine(form, success, error, true));
    }

    public static void CheckIn(System.Action<string> success = null, System.Action<string> error = null)
    {
        if (!GameData.IsLogin) {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("cmd", "check_in");
        form.AddField("id", GameData.user.id);
        instance.StartCoroutine(Routine(form, success, error, true));
    }
}
