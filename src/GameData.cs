/*
 * Holds the logged-in player's state as static fields shared across scenes. Saved credentials and
 * the VIP flag are kept in PlayerPrefs so they survive restarts. Server replies are handed in as
 * JSON. UpdateUser replaces the player record and copies its username and password into the saved
 * credentials. Login state is simply whether user is set.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using LitJson;
using System;

public class GameData
{
    /// <summary>
    /// Backed by PlayerPrefs, so every read and write goes to persistent storage.
    /// </summary>
    public static string account {
        get {
            return PlayerPrefs.GetString("account");
        }
        set {
            PlayerPrefs.SetString("account", value);
        }
    }

    public static string password {
        get {
            return PlayerPrefs.GetString("password");
        }
        set {
            PlayerPrefs.SetString("password", value);
        }
    }

    [JsonProperty]
    public static PlayerData user;
    [JsonProperty]
    public static List<PlayerData> friends;
    [JsonProperty]
    public static DateTime date;
    [JsonProperty]
    public static int checkInLevel;
    [JsonProperty]
    public static ServerConfig config;

    /// <summary>
    /// Parses json as a GameData and then copies the credentials from user into PlayerPrefs.
    /// </summary>
    public static void Update(string json)
    {
        JsonConvert.DeserializeObject<GameData>(json);
        account = user.username;
        password = user.password;
    }

    /// <summary>
    /// Replaces the whole player record; ChargeWin passes the "user" entry of a charge reply here.
    /// </summary>
    public static void UpdateUser(string json)
    {
        user = JsonConvert.DeserializeObject<PlayerData>(json);
        account = user.username;
        password = user.password;
    }

    /// <summary>
    /// Must run after user is set, as HUD.OnConnected does; it copies the member flag into IsVip
    /// and asks the server to update the country when it differs.
    /// </summary>
    public static void Init()
    {
        IsVip = user.isMember;
        if (user.country != BraneVioConfig.CountryCode) {
            CloudNet.UpdateCountry(BraneVioConfig.CountryCode, string.Empty, s => {
                Debug.Log("UpdateCountry success!");
            });
        }
    }

    /// <summary>
    /// Clearing user is what makes IsLogin false, so CloudNet commands that check login stop
    /// sending.
    /// </summary>
    public static void Logout()
    {
        user = null;
        friends = null;
    }

    /// <summary>
    /// Stored as the int 1 or 0 under "IsVip"; a missing key reads as false.
    /// </summary>
    public static bool IsVip {
        get {
            return PlayerPrefs.GetInt("IsVip", 0) == 1? true : false;
        }
        set {
            PlayerPrefs.SetInt("IsVip", value? 1 : 0);
        }
    }

    public static bool IsLogin {
        get {
            if (user != null) {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// True when the record has not changed since creation; requires user to be set.
    /// </summary>
    public static bool IsNewAccount {
        get {
            return user.updateAt == user.createAt;
        }
    }

    /// <summary>
    /// True when either email or phone is a non-empty string.
    /// </summary>
    public static bool IsInformationed {
        get {
            return user.email != string.Empty || user.phone != string.Empty;
        }
    }
}
