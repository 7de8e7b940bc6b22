/*
 * Fetches the remote configuration. Init stores the id, channel and version, then starts a
 * coroutine that sends them, with the system language, as query parameters. A successful reply
 * goes to BraneVioConfig.ParseJson and then to the callback. The static instance also hosts the
 * download coroutines of BraneVioAssets.
 */
using UnityEngine;
using System.Collections;

public class BraneVio : MonoBehaviour
{
    const string BraneVioPath = "https://gamer-service.example/fire";
    public static BraneVio instance;

    string BraneVioID;
    string Channel;
    string Version;

    System.Action OnBraneVioReceived;

    void Awake()
    {
        // The last instance to wake becomes the one BraneVioAssets runs its downloads on.
        instance = this;
    }

    public void Init(string id, string channel, string version, System.Action braneVioReceived)
    {
        // An empty id sends no request, so the callback never fires; a null id throws here.
        if(id.Length > 0)
        {
            BraneVioID = id;
            Channel = channel;
            Version = version;
            OnBraneVioReceived = braneVioReceived;
            StartCoroutine(InitRoutine());
        }
        else
        {
            Debug.LogWarning("No BraneVioID.");
        }
    }

    IEnumerator InitRoutine()
    {
        string query = string.Format("?id={0}&channel={1}&version={2}&lang={3}", BraneVioID, Channel, Version, Application.systemLanguage.ToString());
        string path = BraneVioPath + query;
        Debug.Log("BraneVio load: " + path);
        WWW www = new WWW(path);
        // Yielding the WWW suspends the coroutine until the request completes or fails.
        yield return www;
        if(!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("BraneVio error:" + www.error);
        }
        else
        {
            Debug.Log("BraneVio return:" + www.text);
            BraneVioConfig.ParseJson(www.text);
            // Runs only after a download without error, once ParseJson has returned, even if the
            // reply did not parse.
            if(OnBraneVioReceived != null)
                OnBraneVioReceived();
        }
    }
}
