/*
 * Wraps analytics SDK calls in static helpers for sessions, custom events, accounts, items,
 * missions and virtual currency. Init, called on the component, starts a session only when an ID
 * is given, and it can register the device identifier as the account. The component then ends the
 * session on pause and restarts it with the stored ID and channel on resume. The account calls
 * share one static account object set by SetAccount.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tracking : MonoBehaviour {

    private string TrackingID;
    private string Channel;
    /// <summary>
    /// Set by SetAccount and used by SetLevel, so SetLevel needs an earlier SetAccount call.
    /// </summary>
    private static TDGAAccount account;

    public void Init(string id, string channel, bool deviceAccount, bool disableLog) {
        // An empty ID skips the session start, the log setting and the account setup, and only
        // logs a warning.
        if (id.Length > 0) {
            TrackingID = id;
            Channel = channel;
            Start(TrackingID, Channel);
            if (disableLog) {
                TalkingDataGA.SetVerboseLogDisabled();
            }
            if (deviceAccount) {
                SetAccount(SystemInfo.deviceUniqueIdentifier);
            }
        } else {
            Debug.LogWarning("No TrackingID.");
        }
    }

    /// <summary>
    /// Pausing ends the session; resuming starts it again with the ID and channel that Init stored.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if(pauseStatus) {
            End();
        } else {
            Start(TrackingID, Channel);
        }
    }
    //global
    public static void Start(string appID, string channelId) {
        TalkingDataGA.OnStart(appID, channelId);
    }
    
    public static void End() {
        TalkingDataGA.OnEnd();
    }
    
    //events
    
    public static void Event(string actionId, Dictionary<string, object> parameters) {
        // A null parameter set is replaced with one entry whose key and value are both the action
        // ID. A given dictionary is passed through unchanged.
        if (parameters == null) {
            parameters = new Dictionary<string, object>{{ actionId, actionId }};
        }
        TalkingDataGA.OnEvent(actionId, parameters);
    }
    
    public static void Event(string actionId, string dictKey, object dictValue) {
        TalkingDataGA.OnEvent(actionId, new Dictionary<string, object>{{ dictKey, dictValue }});
    }

    public static void Event(string actionId) {
        // Sends a single entry with an empty key and an empty value in place of parameters.
        TalkingDataGA.OnEvent(actionId, new Dictionary<string, object>{{ string.Empty, string.Empty }});
    }
    
    //accounts
    
    public static void SetAccount(string accountId) {
        account = TDGAAccount.SetAccount(accountId);
    }
   
    public static void SetLevel(int level) {
        account.SetLevel(level);
    }
    
    //items
    
    public static void ItemPurchase(string item, int itemNumber, double priceInVirtualCurrency) {
        TDGAItem.OnPurchase(item, itemNumber, priceInVirtualCurrency);
    }
    
    public static void ItemUse(string item, int itemNumber) {
        TDGAItem.OnUse(item, itemNumber);
    }
    
    //quests
    
    public static void MissionBegin(string missionId) {
        TDGAMission.OnBegin(missionId);
    }
    
    public static void MissionCompleted(string missionId) {
        TDGAMission.OnCompleted(missionId);
    }
    
    /// <summary>
    /// Failures reported without a cause use the text none.
    /// </summary>
    public static void MissionFailed(string missionId, string failedCause = "none") {
        TDGAMission.OnFailed(missionId, failedCause);
    }
    
    //virtual currencies
    public static void ChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType) {
        TDGAVirtualCurrency.OnChargeRequest(orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
    }
    
    public static void ChargeSuccess(string orderId) {
        TDGAVirtualCurrency.OnChargeSuccess(orderId);
    }
    
    public static void Reward(double virtualCurrencyAmount, string reason) {
        TDGAVirtualCurrency.OnReward(virtualCurrencyAmount, reason);
    }

}
