// Stand-in for the TalkingData Game Analytics SDK: every call prints one line "TalkingData <Method> <values>".
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TalkingDataGA
{
    internal static void Log(string method, params object[] values)
    {
        Debug.Log("TalkingData " + method + " " + string.Join(" ", values.Select(v => v is Dictionary<string, object> d ? string.Join(" ", d.Select(p => p.Key + "=" + p.Value)) : v)));
    }

    public static void OnStart(string appId, string channelId) { Log("OnStart", appId, channelId); }
    public static void OnEnd() { Log("OnEnd"); }
    public static void OnEvent(string actionId, Dictionary<string, object> parameters) { Log("OnEvent", actionId, parameters); }
    public static void SetVerboseLogDisabled() { Log("SetVerboseLogDisabled"); }
}

public class TDGAAccount
{
    public string accountId;

    public static TDGAAccount SetAccount(string accountId)
    {
        TalkingDataGA.Log("SetAccount", accountId);
        return new TDGAAccount { accountId = accountId };
    }

    public void SetLevel(int level) { TalkingDataGA.Log("SetLevel", accountId, level); }
}

public static class TDGAItem
{
    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency) { TalkingDataGA.Log("OnPurchase", item, itemNumber, priceInVirtualCurrency); }
    public static void OnUse(string item, int itemNumber) { TalkingDataGA.Log("OnUse", item, itemNumber); }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId) { TalkingDataGA.Log("OnBegin", missionId); }
    public static void OnCompleted(string missionId) { TalkingDataGA.Log("OnCompleted", missionId); }
    public static void OnFailed(string missionId, string cause) { TalkingDataGA.Log("OnFailed", missionId, cause); }
}

public static class TDGAVirtualCurrency
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
        TalkingDataGA.Log("OnChargeRequest", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
    }

    public static void OnChargeSuccess(string orderId) { TalkingDataGA.Log("OnChargeSuccess", orderId); }
    public static void OnReward(double virtualCurrencyAmount, string reason) { TalkingDataGA.Log("OnReward", virtualCurrencyAmount, reason); }
}
