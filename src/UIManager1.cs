/*
 * Drives the in-game UI of a Unity scene: it toggles dialog panels, keeps coins, upgrade levels,
 * level unlocks and flags in PlayerPrefs, and loads scenes asynchronously. Start copies the saved
 * coins and upgrade levels into the HUD and shows the story panel on level 1. Pausing and the
 * popups slow Time.timeScale instead of zeroing it, and the resume and close handlers set it back
 * to 1. Each scene change stores its load operation in asyncLevelLoad, which Update mirrors into
 * the loading slider. The rewarded-video handlers keep one reward callback at a time on the ad
 * completion event, and each callback removes itself when it runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class UIManager1 : MonoBehaviour {

    public Transform LoadingDailog;
    public Transform pauseDailog;
    public Transform gameLoseDailog;
    public Transform gameWinDailog;
    public Transform helpDailog;
	public Transform storyDailog;
	public Transform carBuyDailog;
	public Transform noCashDailog;
	public Transform moreTimeDailog;
	public Transform moreHealthDailog;

    public Slider loadingSlider;
    public GameObject nextBtn;
    public AudioClip gameWin,gameLose;
    public AudioSource[] stopAudios;

    [HideInInspector]
    public AsyncOperation asyncLevelLoad;

    AudioSource myAudio;

	public Text coinsText;

	public GameObject[] gunLevels;
	public GameObject[] healthLevels;

	public AudioClip buyUpgrade;
	public AudioClip notEnoughMoney;

	public GameObject gunUpgradeBtn;
	public GameObject healthUpgradeBtn;
	// Use this for initialization
	void Start () {
        myAudio = GetComponent<AudioSource>();
		coinsText.text = PlayerPrefs.GetInt("coins").ToString();
		SetGunLevels();
		SetHealthLevels();
		if(PlayerPrefs.GetInt("CurrentLevel")==1)
		{storyDailog.gameObject.SetActive(true);}
		
	}
	
	// Update is called once per frame
	void Update () {
        
        try
        {
            if (asyncLevelLoad != null)
            {
                // The clamp keeps the slider within 0..1 while the load operation reports
                // progress.
                loadingSlider.value = Mathf.Clamp(asyncLevelLoad.progress, 0, 1f);
            }
        }
        catch (System.NullReferenceException)
        {
            Debug.Log("Async not loaded!");
        }

	}

    void PlayButtonSound()
    {
        myAudio.Play();
    }

    public void GameOverUI(bool status)
    {
        if (status)
        {
            // Level points add to the saved balance, e.g. 2000 coins and 500 points give 2500.
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + ((GameManager.instance.levelStats.levelPoints)));
            PlayerPrefs.Save();

            // Expects the win dialog's second child to carry a Text component.
            gameWinDailog.GetChild(1).GetComponent<Text>().text="YOU HAVE EARNED : "+GameManager.instance.levelStats.levelPoints+" CASH";
            gameWinDailog.gameObject.SetActive(true);

            UnlockNextLevel();
            myAudio.PlayOneShot(gameWin);

			if(Application.platform==RuntimePlatform.Android||Application.platform==RuntimePlatform.IPhonePlayer)
			{
				// The ad call is scheduled by method name one second later on mobile only, so
				// renaming WinDelay or LoseDelay breaks it silently.
				Invoke("WinDelay",1f);	
			}
            

        }
        else
        {
            gameLoseDailog.gameObject.SetActive(true);
            myAudio.PlayOneShot(gameLose);

			if(Application.platform==RuntimePlatform.Android||Application.platform==RuntimePlatform.IPhonePlayer)
			{
				Invoke("LoseDelay",1f);	
			}
        }
        // Runs for both outcomes, muting the listed sources once the result dialog is up.
        foreach (AudioSource A in stopAudios)
        {
            A.enabled = false;
        }
        
    }

	void WinDelay()
	{
		ConsoliAds.Instance.LogScreen("Level Win: " + PlayerPrefs.GetInt("CurrentLevel"));
        if (PlayerPrefs.GetInt("RemoveAds") == 0)
        {
            ConsoliAds.Instance.ShowInterstitial(3);
        }
	}

	void LoseDelay()
	{
		ConsoliAds.Instance.LogScreen("Level Lose: " + PlayerPrefs.GetInt("CurrentLevel"));
        if (PlayerPrefs.GetInt("RemoveAds") == 0)
        {
            ConsoliAds.Instance.ShowInterstitial(4);
        }
	}

    public void UnlockNextLevel()
    {
        if (PlayerPrefs.GetInt("CurrentLevel") < 10)
        {
            // Unlocks only when the level just won is the highest unlocked one, so replaying an
            // earlier level unlocks nothing. With UnlockLevels 3: CurrentLevel 3 gives 4,
            // CurrentLevel 2 leaves 3.
            if (PlayerPrefs.GetInt("UnlockLevels") == PlayerPrefs.GetInt("CurrentLevel"))
            {
                PlayerPrefs.SetInt("UnlockLevels", PlayerPrefs.GetInt("UnlockLevels") + 1);
            }

        }
        else {
            // From level 10 upward nothing is unlocked and the next-level button is hidden.
            nextBtn.SetActive(false);
        }
    }
    public void HelpOK()
    {
        PlayButtonSound();
        
            helpDailog.gameObject.SetActive(false);
            // Records that help was dismissed, saved to disk at once.
            PlayerPrefs.SetInt("showHelp", 1);
            PlayerPrefs.Save();
    }

	public void StoryOK()
	{
		PlayButtonSound();
		storyDailog.gameObject.SetActive(false);
	}

    public void PauseGame()
    {
		if(Application.platform==RuntimePlatform.Android||Application.platform==RuntimePlatform.IPhonePlayer)
		{if (PlayerPrefs.GetInt("RemoveAds") == 0)
        {
            ConsoliAds.Instance.ShowInterstitial(2);
        }}
        PlayButtonSound();
        // Scaled time is slowed almost to a stop rather than set to 0; ResumeGame restores 1 and
        // re-enables the same audio sources.
        Time.timeScale = 0.001f;
        foreach (AudioSource A in stopAudios)
        {
            A.enabled = false;
        }
        pauseDailog.gameObject.SetActive(true);
    }
    public void ResumeGame()
    {
        PlayButtonSound();
        Time.timeScale = 1;
        foreach (AudioSource A in stopAudios)
        {
            A.enabled = true;
        }
        pauseDailog.gameObject.SetActive(false);
    }
    public void RestartGame()
    {
        PlayButtonSound();
        // Time scale must be 1 again before the load, because the pause left it near zero.
        Time.timeScale = 1;
        pauseDailog.gameObject.SetActive(false);
        LoadingDailog.gameObject.SetActive(true);
        StartCoroutine(Loading("GamePlay"));
    }
    public void FreeKillRestart()
    {
        PlayButtonSound();
        Time.timeScale = 1;
        pauseDailog.gameObject.SetActive(false);
        LoadingDailog.gameObject.SetActive(true);
        StartCoroutine(Loading("FreeKillMode"));
    }
    public void MainMenu()
    {
        PlayButtonSound();
        Time.timeScale = 1;
        pauseDailog.gameObject.SetActive(false);
        LoadingDailog.gameObject.SetActive(true);

        StartCoroutine(Loading("MainMenu"));
    }
    public void NextLevel()
    {
        PlayButtonSound();
        Time.timeScale = 1;
        gameWinDailog.gameObject.SetActive(false);
        LoadingDailog.gameObject.SetActive(true);
        // The level is advanced before GamePlay reloads, so the new scene reads the next level
        // number.
        PlayerPrefs.SetInt("CurrentLevel", PlayerPrefs.GetInt("CurrentLevel") + 1);

        StartCoroutine(Loading("GamePlay"));
    }

    IEnumerator Loading(string LevelName)
    {

        // The operation is kept in the field so Update can show its progress; the coroutine only
        // waits for it.
        asyncLevelLoad = SceneManager.LoadSceneAsync(LevelName);
        yield return asyncLevelLoad;
    }

	public void gunUpgrade()
	{
		// Costs 10000 coins, e.g. 12500 leaves 2500; below the price only the failure sound plays.
		if(PlayerPrefs.GetInt("coins")>=10000)
		{			
			PlayerPrefs.SetInt("coins",PlayerPrefs.GetInt("coins")-10000);
			coinsText.text = PlayerPrefs.GetInt("coins").ToString();
			PlayerPrefs.SetInt("gunLevel",PlayerPrefs.GetInt("gunLevel")+1);
			PlayerPrefs.Save();
			// Refreshes the indicators after the level is saved, since SetGunLevels reads
			// PlayerPrefs.
			SetGunLevels();

			myAudio.PlayOneShot(buyUpgrade);
		}
		else
		{
			myAudio.PlayOneShot(notEnoughMoney);	
		}

	}

	public void healthUpgrade()
	{
		if(PlayerPrefs.GetInt("coins")>=10000)
		{			
			PlayerPrefs.SetInt("coins",PlayerPrefs.GetInt("coins")-10000);
			coinsText.text = PlayerPrefs.GetInt("coins").ToString();
			PlayerPrefs.SetInt("healthLevel",PlayerPrefs.GetInt("healthLevel")+1);
			PlayerPrefs.Save();
			SetHealthLevels();
			myAudio.PlayOneShot(buyUpgrade);
		}
		else
		{
			myAudio.PlayOneShot(notEnoughMoney);	
		}
		
	}

	public void SetGunLevels()
	{
		// Turns on the first gunLevel indicators and never turns any off, so gunLevels needs at
		// least gunLevel entries.
		for(int i=0;i<PlayerPrefs.GetInt("gunLevel");i++){
			gunLevels[i].SetActive(true);
		}
		// At level 3 or above the button is hidden, which ends buying from this screen.
		if(PlayerPrefs.GetInt("gunLevel")>=3)
		{
			gunUpgradeBtn.gameObject.SetActive(false);
		}
	}

	public void SetHealthLevels()
	{
		// Same pattern as SetGunLevels, driven by the saved healthLevel.
		for(int i=0;i<PlayerPrefs.GetInt("healthLevel");i++){
			healthLevels[i].SetActive(true);
		}
		if(PlayerPrefs.GetInt("healthLevel")>=3)
		{
			healthUpgradeBtn.gameObject.SetActive(false);
		}
	}

	public void ShowRewardedVideoForHealth()
	{
		if(Application.platform==RuntimePlatform.Android||Application.platform==RuntimePlatform.IPhonePlayer)
		{
			ConsoliAds.Instance.ShowRewardedVideo(6);
			// Subscribed after requesting the ad. The callback unsubscribes itself, so each
			// completion grants the reward once; a time handler left by an unfinished video is dropped.
			ConsoliAds.onRewardedVideoAdCompletedEvent -= RewardedVideoCallBackForTime;
			ConsoliAds.onRewardedVideoAdCompletedEvent += RewardedVideoCallBackForHealth;
			moreHealthDailog.gameObject.SetActive(false);
			// Undoes the slowdown from ShowHealthPopUp as soon as the video is requested.
			Time.timeScale = 1;
		}
	}
	
	public void RewardedVideoCallBackForHealth()
	{
		// Sets health to 50 instead of adding to it.
		GameManager.instance.playerHealth=50;
		// Removing itself limits the reward to one grant for each subscription.
		ConsoliAds.onRewardedVideoAdCompletedEvent -= RewardedVideoCallBackForHealth;
	}
	
	public void ShowHealthPopUp()
	{
		// Slows the game while the popup is open; the video and "no" handlers restore 1.
		Time.timeScale = 0.01f;
		moreHealthDailog.gameObject.SetActive(true);
	}
	
	public void ShowRewardedVideoForTime()
	{
		if(Application.platform==RuntimePlatform.Android||Application.platform==RuntimePlatform.IPhonePlayer)
		{
		ConsoliAds.Instance.ShowRewardedVideo(6);
		// Mirrors the health path, so only the time reward stays subscribed.
		ConsoliAds.onRewardedVideoAdCompletedEvent -= RewardedVideoCallBackForHealth;
		ConsoliAds.onRewardedVideoAdCompletedEvent += RewardedVideoCallBackForTime;
		moreTimeDailog.gameObject.SetActive(false);
		Time.timeScale=1;
		}
	}
	
	public void RewardedVideoCallBackForTime()
	{
		// Gives the timer 60 through StartTimer, then drops the handler.
		GameManager.instance.TimerRef.StartTimer(60);
		ConsoliAds.onRewardedVideoAdCompletedEvent -= RewardedVideoCallBackForTime;
	}

	void OnDestroy()
	{
		// The event is static, so both handlers are removed here to keep it from calling into this
		// destroyed object.
		ConsoliAds.onRewardedVideoAdCompletedEvent -= RewardedVideoCallBackForHealth;
		ConsoliAds.onRewardedVideoAdCompletedEvent -= RewardedVideoCallBackForTime;
	}

	public void ShowTimePopUp()
	{
		Time.timeScale = 0.01f;
		moreTimeDailog.gameObject.SetActive(true);
	}
	
	public void RewardedVideoNo()
	{
		// Closes both popups, since either one may be the one showing.
		Time.timeScale=1;
		moreTimeDailog.gameObject.SetActive(false);
		moreHealthDailog.gameObject.SetActive(false);
		
	}

	public void BuyCarYes()
	{
		// The car costs 50000 coins; the "super" flag is saved as 1 and the game resumes only when
		// the purchase succeeds.
		if(PlayerPrefs.GetInt("coins")>=50000)
		{
			PlayerPrefs.SetInt("coins",PlayerPrefs.GetInt("coins")-50000);
			coinsText.text = PlayerPrefs.GetInt("coins").ToString();
			carBuyDailog.gameObject.SetActive(false);
			PlayerPrefs.SetInt("super",1);
			Time.timeScale=1;	
		}
		else
		{
			// On failure the buy dialog stays open under the no-cash dialog, and time stays as it
			// was.
			noCashDailog.gameObject.SetActive(true);
		}
	}

	public void BuyCarNo()
	{
		carBuyDailog.gameObject.SetActive(false);
		Time.timeScale=1;
		// Five seconds later UnDoDailog sets openDailog on the GameManager's carAnimatoin; the
		// Invoke uses the method name.
		Invoke("UnDoDailog",5f);
	}

	public void NoCashOK()
	{
		carBuyDailog.gameObject.SetActive(false);
		noCashDailog.gameObject.SetActive(false);
		Time.timeScale=1;
		Invoke("UnDoDailog",5f);
	}
	void UnDoDailog()
	{
		GameManager.instance.carAnimatoin.openDailog=true;
	}
}
