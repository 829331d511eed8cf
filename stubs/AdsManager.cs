// Stand-in for the ad SDK: each call prints one line; an interstitial shows only once loaded; nothing goes over a network.
using System;
using System.Collections.Generic;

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
