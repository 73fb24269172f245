// Stand-in for the Google Mobile Ads client (GoogleMobileAds.Api): it serves no ad. LoadAd prints
// which interstitial unit is asked for and keeps it in Requests for the host; a load never
// completes, so IsLoaded stays false and there is never an ad to show.
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        public static readonly List<string> Requests = new List<string>();

        private readonly string adUnitId;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("ad: request interstitial " + adUnitId + " (stand-in, no ad served)");
            Requests.Add(adUnitId);
        }

        public bool IsLoaded() => false;

        // Never reached: no load completes here.
        public void Show()
        {
        }
    }
}
