using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

// Over Unity Ads: waits until a placement is ready, then shows it; a finished rewarded ad is
// reported through OnShowResultFINISHED.
public class AdsController : MonoBehaviour
{
    public string gameId = string.Empty;
    public string rewardedPlacement = "rewardedVideo";
    public string videoPlacement = "video";
    public bool isLoading;

    public Action OnAdsIsReady;
    public Action<ShowResult> OnShowResultFINISHED;

    void Start()
    {
        Advertisement.Initialize(gameId);
        StartCoroutine(ShowWhenReady(rewardedPlacement, null));
    }

    public void LoadIncentivizeAds(bool show)
    {
        Load(rewardedPlacement, show ? OnRewardedResult : (Action<ShowResult>)null);
    }

    public void LoadDefaultVideoPictureAds(bool show)
    {
        Load(videoPlacement, show ? OnVideoResult : (Action<ShowResult>)null);
    }

    void Load(string placement, Action<ShowResult> onResult)
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        StartCoroutine(ShowWhenReady(placement, onResult));
    }

    IEnumerator ShowWhenReady(string placement, Action<ShowResult> onResult)
    {
        while (!Advertisement.IsReady(placement))
        {
            yield return null;
        }

        isLoading = false;
        if (OnAdsIsReady != null)
        {
            OnAdsIsReady();
        }

        if (onResult != null)
        {
            Advertisement.Show(placement, new ShowOptions { resultCallback = onResult });
        }
    }

    void OnRewardedResult(ShowResult result)
    {
        Debug.Log("AdsController rewarded: " + result);
        if (result == ShowResult.Finished && OnShowResultFINISHED != null)
        {
            OnShowResultFINISHED(result);
        }
    }

    void OnVideoResult(ShowResult result)
    {
        Debug.Log("AdsController video: " + result);
    }
}
