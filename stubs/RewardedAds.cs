// Stand-in for a rewarded-ad service: no ad is shown. Show reports the ad watched, then calls the reward.
using UnityEngine;

public static class RewardedAds
{
    public static int watched;

    public static void Show(System.Action onRewarded)
    {
        watched++;
        Debug.Log("[ad] rewarded ad watched");
        onRewarded();
    }
}
