// Stand-in for the ad network SDK (AdManager, CcClass): no ad is shown; each call prints one line.
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public static AdManager instance;

    private void Awake()
    {
        instance = this;
    }

    public void ShowBanner()
    {
        Debug.Log("AdManager: ShowBanner");
    }

    public void DestroyBanner()
    {
        Debug.Log("AdManager: DestroyBanner");
    }

    public void ShowInterstitial()
    {
        Debug.Log("AdManager: ShowInterstitial");
    }

    public void FetchInterstitials()
    {
        Debug.Log("AdManager: FetchInterstitials");
    }

    public void FetchVideos()
    {
        Debug.Log("AdManager: FetchVideos");
    }

    public void ShowRewardedVideo()
    {
        Debug.Log("AdManager: ShowRewardedVideo");
    }
}

public static class CcClass
{
    public static void post_show_inter(int a, int b)
    {
        Debug.Log("CcClass: post_show_inter " + a + " " + b);
    }
}
