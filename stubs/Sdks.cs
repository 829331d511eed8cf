// Stand-in for the analytics and ad SDKs (Reporter, TalkingData, the ad SDK): each call prints one line; nothing goes over a network.
using System;
using System.Collections.Generic;
using System.Linq;

public static class Reporter
{
    public static void Init(string url, string appsFlyerKey, string trafficId, string channel, string buglyId, string appId, string encodeKey, string decodeKey, string extra)
    {
        Console.WriteLine($"reporter: Init({string.Join(", ", url, appsFlyerKey, trafficId, channel, buglyId, appId, encodeKey, decodeKey, extra)})");
    }
    public static void SetDebug(bool debug) => Console.WriteLine($"reporter: SetDebug({debug})");
    public static void SendRealActiveEvent() => Console.WriteLine("reporter: SendRealActiveEvent()");
    public static void SendEvent(string category, string action, string label, string value, string extra1, string extra2)
    {
        Console.WriteLine($"reporter: SendEvent({string.Join(", ", category, action, label, value, extra1, extra2)})");
    }
}

public static class TalkingDataPlugin
{
    public static void SessionStarted(string appKey, string channelId) => Console.WriteLine($"talkingdata: SessionStarted({appKey}, {channelId})");
    public static void SessionStoped() => Console.WriteLine("talkingdata: SessionStoped()");
    public static void TrackEvent(string eventId) => Console.WriteLine($"talkingdata: TrackEvent({eventId})");
    public static void TrackEventWithParameters(string eventId, string label, Dictionary<string, object> parameters)
    {
        Console.WriteLine($"talkingdata: TrackEventWithParameters({eventId}, {label}, {string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))})");
    }
}

namespace SdkTools
{
    public class AdsManager
    {
        static AdsManager instance;
        readonly HashSet<string> loaded = new HashSet<string>();

        public static AdsManager Instance => instance ?? (instance = new AdsManager());

        public void Init() => Console.WriteLine("ads: Init()");
        public void LoadInterstitialAds(string unitId)
        {
            loaded.Add(unitId);
            Console.WriteLine($"ads: interstitial {unitId} loaded");
        }
        /// <summary>Shows only a unit that was loaded and not shown since.</summary>
        public void ShowInterstitialAds(string unitId)
        {
            Console.WriteLine(loaded.Remove(unitId) ? $"ads: interstitial {unitId} shown" : $"ads: no interstitial ad is ready for {unitId}");
        }
    }
}
