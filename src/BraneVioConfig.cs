/*
 * Keeps the server configuration in PlayerPrefs and reads values back from it. ParseJson saves the
 * whole reply under one key and copies known fields into typed properties, each backed by its own
 * PlayerPrefs key. GetString, GetInt and GetFloat parse the stored JSON again on every call and
 * convert the requested entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class BraneVioConfig
{
    public static void ParseJson(string json)
    {
        Dictionary<string, object> dict = null;
        try
        {
            dict = JSON.Deserialize(json) as Dictionary<string, object>;
        }
        catch(System.Exception e)
        {
            Debug.Log("ParseJson Failed! " + e);
        }
        // A parse failure or a root that is not an object leaves dict null, so nothing is saved
        // and earlier values stay.
        if(dict != null)
        {
            //save all config
            configJson = json;

            //decode
            if(dict.ContainsKey("version"))
                NewestVersion = (string)dict["version"];
            // Each cast expects a string; a missing key leaves the earlier stored value in place.
            if(dict.ContainsKey("build"))
                NewestBuild = (string)dict["build"];
            if(dict.ContainsKey("shareurl"))
                ShareURL = (string)dict["shareurl"];
            if(dict.ContainsKey("countrycode"))
                CountryCode = (string)dict["countrycode"];
            if(dict.ContainsKey("servertime"))
                ServerTime = (int)dict["servertime"];
            if(dict.ContainsKey("serverdate"))
                ServerDate = (string)dict["serverdate"];
            // A present ad key is passed to Promotion.ShowPromotion on every successful parse.
            if(dict.ContainsKey("ad"))
                Promotion.ShowPromotion((string)dict["ad"]);
        }
    }

    /// <summary>
    /// Raw text of the last reply that parsed to a JSON object.
    /// </summary>
    static string configJson
    {
        get { return PlayerPrefs.GetString("BraneVioConfig", string.Empty); }
        set { PlayerPrefs.SetString("BraneVioConfig", value); }
    }

    public static string GetString(string key, string defaultValue = "")
    {
        Dictionary<string, object> dict = null;
        try
        {
            dict = JSON.Deserialize(configJson) as Dictionary<string, object>;
        }
        catch(System.Exception e)
        {
            Debug.Log("ParseJson Failed! " + e);
        }
        if(dict != null && dict.ContainsKey(key))
            return dict[key] is System.IConvertible ? System.Convert.ToString(dict[key], System.Globalization.CultureInfo.InvariantCulture) : null;
        // A missing key or stored JSON that does not parse returns defaultValue.
        return defaultValue;
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        string str = GetString(key, defaultValue.ToString());
        // Parses with the current culture: a null string gives 0, and text such as "1.5" throws
        // FormatException.
        return System.Convert.ToInt32(str);
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        string str = GetString(key, defaultValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // Formatting and parsing both use the invariant culture, as the server writes 1.5 on any
        // device.
        return System.Convert.ToSingle(str, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 最新的版本號
    /// </summary>
    public static string NewestVersion
    {
        get { return PlayerPrefs.GetString("NewestVersion", "0.0"); }
        set { PlayerPrefs.SetString("NewestVersion", value); }
    }

    /// <summary>
    /// 最新的包號
    /// </summary>
    public static string NewestBuild
    {
        get { return PlayerPrefs.GetString("NewestBuild", string.Empty); }
        set { PlayerPrefs.SetString("NewestBuild", value); }
    }

    /// <summary>
    /// 分享網址
    /// </summary>
    public static string ShareURL
    {
        get { return PlayerPrefs.GetString("ShareURL", string.Empty); }
        set { PlayerPrefs.SetString("ShareURL", value); }
    }

    /// <summary>
    /// 國家代碼
    /// </summary>
    public static string CountryCode
    {
        get { return PlayerPrefs.GetString("CountryCode", "unknow"); }
        set { 
            // The placeholder "unknow" is never written, so a known code stays stored when the
            // server sends the placeholder.
            if(value != "unknow")
                PlayerPrefs.SetString("CountryCode", value);
        }
    }

    /// <summary>
    /// 伺服器時間
    /// </summary>
    public static int ServerTime
    {
        get { return PlayerPrefs.GetInt("ServerTime", 0); }
        set { PlayerPrefs.SetInt("ServerTime", value); }
    }

    /// <summary>
    /// 伺服器日期
    /// </summary>
    public static string ServerDate
    {
        get { return PlayerPrefs.GetString("ServerDate", "01/01/0001 00:00:00"); }
        set { PlayerPrefs.SetString("ServerDate", value); }
    }
}
