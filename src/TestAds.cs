/*
 * Hooks optional buttons to calls on AdsManager.Instance. Awake initialises the manager, so this
 * happens before Start adds the click listeners. Buttons left unassigned are skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using SdkTools;

public class TestAds : MonoBehaviour
{
    public Button LoadRewardAdsBtn;
    public Button ShowRewardAdsBtn;
    public Button ShowBannerAds;
    public Button LoadInterstitialAdsBtn;
    public Button ShowInterstitialAdsBtn;

    private void Awake()
    {
        AdsManager.Instance.Init();
    }
    private void Start()
    {
        if (LoadRewardAdsBtn != null)
        {
            LoadRewardAdsBtn.onClick.AddListener(OnLoadRewardAdsClick);
        }

        if (ShowRewardAdsBtn != null)
        {
            ShowRewardAdsBtn.onClick.AddListener(OnShowRewardAdsClick);
        }
        if (ShowBannerAds != null)
        {
            ShowBannerAds.onClick.AddListener(OnShowBannerAdsClick);
        }

        if (LoadInterstitialAdsBtn != null)
        {
            LoadInterstitialAdsBtn.onClick.AddListener(OnLoadInterstitialAdsClick);
        }

        if (ShowInterstitialAdsBtn != null)
        {
            ShowInterstitialAdsBtn.onClick.AddListener(OnShowInterstitialAdsClick);
        }
    }

    void OnLoadRewardAdsClick()
    {
    }
    void OnShowRewardAdsClick()
    {
    }
    void OnShowBannerAdsClick()
    {
    }
    void OnLoadInterstitialAdsClick()
    {
        // Passes the same id string as OnShowInterstitialAdsClick.
        AdsManager.Instance.LoadInterstitialAds("YOUR_AD_UNIT_ID");
    }
    void OnShowInterstitialAdsClick()
    {
        AdsManager.Instance.ShowInterstitialAds("YOUR_AD_UNIT_ID");
    }
}
