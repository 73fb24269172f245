/*
 * Holds designer-tuned game settings as a ScriptableObject asset. Survival and puzzle modes each
 * get a move count, exposed through read-only properties. Admob ad unit IDs and in-app purchase
 * product IDs are kept as plain strings, each starting empty until set in the Inspector.
 */
using UnityEngine;

public class BubbleShooterSettings : ScriptableObject
{
    //survival mode
    [Header("Survival Mode Settings")]
    [Tooltip("After how many moves should new bubbles be added at top?")]
    public int addBubblesAfter;
    /// <summary>
    /// Read-only view of the serialized field, so callers can't change the asset's value through
    /// the property.
    /// </summary>
    public int AddBubblesAfter { get { return addBubblesAfter; } }

    //puzzle mode
    [Space]
    [Header("Puzzle Mode Settings")]
    [Tooltip("After how many moves should the bubbles be shifted down?")]
    public int shiftBubblesAfter;
    public int ShiftBubblesAfter { get { return shiftBubblesAfter; } }

    //Ads
    [Space]
    [Header("Ads Settings")]
    [Header("Admob")]
    [Header("Android")]
    [Tooltip("Admob app id for android.")]
    public string admobAppIdAndroid = string.Empty;
    /// <summary>
    /// Android has an app, interstitial and banner ID, while iOS below has only app and
    /// interstitial IDs.
    /// </summary>
    [Tooltip("Admob interstitial id for android.")]
    public string admobInterstitialIdAndroid = string.Empty;
	[Tooltip("Admob Banner id for android.")]
	public string admobBannerIdAndroid = string.Empty;
    [Header("iOS")]
    [Tooltip("Admob app id for iOS.")]
    public string admobAppIdIOS = string.Empty;
    [Tooltip("Admob interstitial id for iOS.")]
    public string admobInterstitialIdIOS = string.Empty;


    //IAPs
    [Space]
    [Header("IAP Settings")]
    [Tooltip("Product id for 'Remove Ads'")]
    public string removeAdsId = string.Empty;
    [Tooltip("Product id for 'Unlock all Levels'")]
    public string unlockLevelsId = string.Empty;
}
