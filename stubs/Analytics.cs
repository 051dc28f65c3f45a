// Stand-in for the analytics services (AnalyticsManager): each call prints one line
// "Analytics: <call> <arguments>"; the install version and the A/B group are kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class AnalyticsManager
{
    public static List<string> ABGroupList = new List<string>
    {
        "CrossPromo_1.78_NoMargin",
        "CrossPromo_1.78_Margin",
        "CrossPromo_1.78_NoMargin_Top",
        "CrossPromo_1.5_NoMargin",
        "CrossPromo_1.5_Margin",
        "CrossPromo_1.5_NoMargin_Top",
        "CrossPromo_Square",
        "CrossPromo_BigSquare",
        "NoAds",
        "AdsPlacement",
        "AdsFrequency",
        "Challenges",
        "EasierSkins",
        "InfiniteSwish",
        "NoPostProcess",
        "NoVibration",
        "NormalModeTimerSpeed",
    };

    public static void SetAppLaunchFirst()
    {
        Print("SetAppLaunchFirst");
        if (!PlayerPrefs.HasKey("App version install"))
        {
            PlayerPrefs.SetString("App version install", Application.version);
        }
    }

    /// <summary>
    /// Sets PlayerPrefs "ABGroupe" from the ids that DebugManager stores.
    /// </summary>
    public static void MixPanelInitPlayerDatas()
    {
        Print("MixPanelInitPlayerDatas");
        if (!PlayerPrefs.HasKey("mixpanelGeneratedID") || PlayerPrefs.GetInt("mixpanelGeneratedID") == 100)
        {
            PlayerPrefs.DeleteKey("ABGroupe");
        }
        else
        {
            int mod = (int)Math.Floor(100f / ABGroupList.Count);
            PlayerPrefs.SetString("ABGroupe", ABGroupList[PlayerPrefs.GetInt("abtestGeneratedID") / mod - 1]);
        }
    }

    public static void LogGameStart(int gameCount)
    {
        Print("LogGameStart", gameCount);
    }

    public static void LogNbPartiesTenjin(int gameCount)
    {
        Print("LogNbPartiesTenjin", gameCount);
    }

    public static void LogChallenge(string challengeId, bool success)
    {
        Print("LogChallenge", challengeId, success);
    }

    public static void LogRewardedVideoTrySkin()
    {
        Print("LogRewardedVideoTrySkin");
    }

    public static void LogRewardedVideoContinue()
    {
        Print("LogRewardedVideoContinue");
    }

    public static void LogCrossPromoClicked(string gameName, string format)
    {
        Print("LogCrossPromoClicked", gameName, format);
    }

    public static void LogCrossPromoShown(string gameName, string format)
    {
        Print("LogCrossPromoShown", gameName, format);
    }

    public static void LogCrossPromoError(string error)
    {
        Print("LogCrossPromoError", error);
    }

    public static void LogPurchase(string storeSpecificId, double price, string isoCurrencyCode, float dollarPrice, string name, bool adsFree, string extra, string receipt, string signature)
    {
        Print("LogPurchase", storeSpecificId, price, isoCurrencyCode, dollarPrice, name, adsFree, extra, receipt, signature);
    }

    private static void Print(string call, params object[] arguments)
    {
        string line = "Analytics: " + call;
        foreach (object argument in arguments)
        {
            line += " " + (argument == null ? "null" : Convert.ToString(argument, CultureInfo.InvariantCulture));
        }
        Debug.Log(line);
    }
}
