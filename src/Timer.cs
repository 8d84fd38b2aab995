using UnityEngine;

/// <summary>
/// Level countdown in game time; running out loses the level. Under 10 s left it offers more time
/// once, on the same terms as the low-health offer in GameManager.ReducePlayerHealth.
/// </summary>
public class Timer : MonoBehaviour {
    public float timeLeft;
    [HideInInspector]
    public bool stop = true;
    bool callTimeOnce = true;

    public void StartTimer(float seconds)
    {
        timeLeft = seconds;
        stop = false;
    }

    void Update () {
        if (stop)
        {
            return;
        }
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0)
        {
            stop = true;
            GameManager.instance.GameOver(false);
        }
        else if (timeLeft < 10 && callTimeOnce && (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) && UnityEngine.Advertisements.Advertisement.IsReady())
        {
            callTimeOnce = false;
            GameManager.instance.UIRef.ShowTimePopUp();
        }
    }
}
