/*
 * Debug panel that wires buttons to the AdsManager singleton and logs each ad's outcome. Every
 * frame, Update refreshes the banner label and the interstitial and rewarded buttons' interactable
 * state from the manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdsTest : MonoBehaviour
{
    public Button bannerButton;
    public Button interstitialButton;
    public Button rewardedButton;

    /// <summary>
    /// Toggles on the recorded preference, so while ShowBanner is blocked the label keeps offering
    /// to show.
    /// </summary>
    public void ToggleBanner()
    {
        if (AdsManager.Instance.WantsBanner)
        {
            AdsManager.Instance.HideBanner();
        }
        else
        {
            AdsManager.Instance.ShowBanner();
        }
    }
    
    public void ShowInterstitial()
    {
        Debug.Log("TEST ADS: SHOW INTERSTITIAL");
        // Uses the interval check, so inside minInterstitialInterval nothing shows and no closed
        // message is logged.
        AdsManager.Instance.ShowInterstitial(delegate
        {
            Debug.Log("TEST ADS: INTERSTITIAL CLOSED");
        });
    }
    
    public void ShowRewarded()
    {        
        Debug.Log("TEST ADS: SHOW REWARDED");
        AdsManager.Instance.ShowRewarded(delegate (bool success) { Debug.Log("TEST ADS: WON REWARDED = "+success); });
    }

    // Update is called once per frame
    void Update()
    {
        var bannerText = bannerButton.GetComponentInChildren<Text>();

        bannerText.text = AdsManager.Instance.WantsBanner ? "HIDE BANNER" : "SHOW BANNER";
        interstitialButton.interactable = AdsManager.Instance.IsInterstitialReady;
        rewardedButton.interactable = AdsManager.Instance.IsRewardedReady;
    }

    public void ShowTestSuite()
    {
        Debug.LogWarning("MEDIATION TEST SUITE WILL NOT BE SHOWN: That has been removed from project.");
    }
}
