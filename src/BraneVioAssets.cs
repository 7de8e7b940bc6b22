/*
 * Serves string assets from PlayerPrefs and refreshes them in the background. Each GetString call
 * returns the stored copy at once and starts a download on BraneVio.instance. The request carries
 * the SHA-1 of the cached text, and any non-empty reply replaces the stored copy.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

public class BraneVioAssets
{
    /// <summary>
    /// The first call for a key returns an empty string; the downloaded text shows up only on a
    /// later call.
    /// </summary>
    public static string GetString(string key)
    {
        LoadAsset(key);
        return PlayerPrefs.GetString(key, string.Empty);
    }

    static void LoadAsset(string key)
    {
        // Needs a BraneVio to have woken first, since instance is otherwise null.
        BraneVio.instance.StartCoroutine(LoadAssetRoutine(key));
    }

    static IEnumerator LoadAssetRoutine(string assetID)
    {
        string cache = null;
        string cacheHash = null;
        if(PlayerPrefs.HasKey(assetID))
        {
            cache = PlayerPrefs.GetString(assetID);
            // With no cached copy the hash stays null, leaving the last path segment empty.
            cacheHash = Hash(cache);
        }
        WWW w = new WWW(string.Format("https://assets.gamer-service.example/index.php/assets/get/{0}/{1}", assetID, cacheHash));
        yield return w;
        if(!string.IsNullOrEmpty(w.error))
        {
            Debug.LogWarning(w.error);
            yield break;
        }
        // An empty reply keeps the cached copy.
        if(w.bytesDownloaded > 0)
        {
            PlayerPrefs.SetString(assetID, w.text);
        }
    }

    static string Hash(string text)
    {
        HashAlgorithm hasher = SHA1.Create();
        byte[] bytes = hasher.ComputeHash(Encoding.UTF8.GetBytes(text));
        string str = string.Empty;
        foreach(var b in bytes)
        {
            // Two lowercase hex digits per byte, so SHA-1's 20 bytes give 40 characters.
            str += b.ToString("x2");
        }
        return str;
    }
}
