// Stand-ins for outside services that are not rebuilt here: the vehicle physics of Realistic Car Controller
// (RCCCarControllerV2, only its control switch), the ad service (SDKManager: shows no ad, counts the
// interstitials asked for) and the analytics service (AnalyticsEvent: keeps the events logged).
using System.Collections.Generic;
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
    public bool canControl = true;
}

public class SDKManager
{
    public enum InterstitialAdsType
    {
        InterstitialHouseAd
    }

    static readonly SDKManager instance = new SDKManager();
    public int interstitialsShown;

    public static SDKManager Instance() => instance;

    public void ShowInterstitialAds(InterstitialAdsType type) => interstitialsShown++;
}

public static class AnalyticsEvent
{
    public static readonly List<string> events = new List<string>();

    public static void LogEvent(string eventName) => events.Add(eventName);
}
