// Stand-in for the Google Mobile Ads client (GoogleMobileAds.Api): it serves no ad. Show prints
// which interstitial unit would show and keeps it in Shown for the host.
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        public static readonly List<string> Shown = new List<string>();

        private readonly string adUnitId;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void Show()
        {
            Debug.Log("ad: interstitial " + adUnitId + " (stand-in, no ad served)");
            Shown.Add(adUnitId);
        }
    }
}
