// Stand-in for the Google Mobile Ads plug-in's demo script (an outside ad service, not rebuilt): it only logs the ads it would show.
using UnityEngine;

public class GoogleMobileAdsDemoScript : MonoBehaviour
{
    public static GoogleMobileAdsDemoScript Instance;

    void Awake()
    {
        Instance = this;
    }

    public void ShowInterstitialAd()
    {
        Debug.Log("Ads: an interstitial ad would show here");
    }
}
