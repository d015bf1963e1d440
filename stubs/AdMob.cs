// Stand-in for the AdMob ad plug-in. There is no ad network: a rewarded video is shown only when one
// has been loaded (rewardedVideoLoaded), and showing it uses it up.
using UnityEngine;

public class AdMob : MonoBehaviour
{
    public static AdMob Instance;

    public static event System.Action OnRewardedVideoShown;
    public static event System.Action OnRewardedVideoNotShown;

    public bool useRewardBasedVideo;
    public bool rewardedVideoLoaded;

    void Awake() { Instance = this; }

    public void ShowVideoBanner()
    {
        if (rewardedVideoLoaded) {
            rewardedVideoLoaded = false;
            OnRewardedVideoShown?.Invoke();
        }
        else
            OnRewardedVideoNotShown?.Invoke();
    }
}
