// Stand-in for the ConsoliAds ad SDK: no ad is fetched or shown; each call prints a line, and a
// rewarded video "plays" until the next frame, then reports that it was watched.
using UnityEngine;

public class ConsoliAds {
    public static readonly ConsoliAds Instance = new ConsoliAds();
    public static event System.Action onRewardedVideoAdCompletedEvent;

    public void LogScreen(string screen) { Debug.Log("ConsoliAds screen: " + screen); }
    public void ShowInterstitial(int scene) { Debug.Log("ConsoliAds interstitial " + scene); }

    public void ShowRewardedVideo(int scene) {
        Debug.Log("ConsoliAds rewarded video " + scene);
        System.Action end = null;
        end = () => { Engine.frameEnd -= end; onRewardedVideoAdCompletedEvent?.Invoke(); };
        Engine.frameEnd += end;
    }
}
