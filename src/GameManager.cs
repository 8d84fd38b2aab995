/*
 * Runs each level through the static instance set in Start. Start reads CurrentLevel from
 * PlayerPrefs, activates that child of levels, takes its LevelStats objectives and instruction,
 * places the player and extra vehicles, sets health from the saved health level, starts a 300
 * second timer and shows the first objective. Objectives advance through updateObjective, either
 * directly or through updateSubObjective, which waits a second and advances when the current
 * objective has no children left; passing the last one wins after three seconds. Player death
 * loses after three seconds, and GameOver reports only the first result.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Set in Start, so it is null until this component's Start has run.
    /// </summary>
    public static GameManager instance;

    public Transform player;
    public Transform[] otherVehicles;
    public float playerHealth;
    public Transform mainCam;
    public bl_MiniMap miniMap;
    public Transform levels;

    [HideInInspector]
    public bool gameOver;
    [HideInInspector]
    public LevelStats levelStats;
    [HideInInspector]
    public CarEnterAnimation carAnimatoin;

    [HideInInspector]
    public GameObject[] objectives;
    [HideInInspector]
    public Timer TimerRef;
    [HideInInspector]
    public UIManager1 UIRef;

    public GameObject missionDailog;
    public UnityEngine.UI.Text missionText;
    public UnityEngine.UI.Slider HealthSlider;
    public GameObject blast;
    public GameObject[] disableShoot;
    public AudioClip ringSound;
    public GameObject bulletModeBtnPlayer;
    public GameObject missleBtnPlayer;
    private int currentLevel;
    /// <summary>
    /// Starting at -1 makes the first updateObjective call in Start show objective 0.
    /// </summary>
    private int currentObjective = -1;
    private string missionDesc;
    [HideInInspector]
    public bool activeWeapon = true;

    public GameObject friendInCar;


    private AudioSource myAudio;

    /// <summary>
    /// deadOnce guards both death paths so one death sequence runs; callOnce guards GameOver;
    /// callHealthOnce limits the health pop-up to one showing.
    /// </summary>
    bool deadOnce = true;
    bool callOnce = true;
    bool callHealthOnce = true;
    // Use this for initialization
    void Start () {
        instance = this;
        gameOver = false;
        TimerRef = GetComponent<Timer>();
        UIRef = GetComponent<UIManager1>();
        carAnimatoin = GetComponent<CarEnterAnimation>();
        myAudio = GetComponent<AudioSource>();


        // CurrentLevel is stored from 1, so level 1 uses child 0 of levels.
        currentLevel = PlayerPrefs.GetInt("CurrentLevel")-1;
        levels.GetChild(currentLevel).gameObject.SetActive(true);
        levelStats = levels.GetChild(currentLevel).GetComponent<LevelStats>();
        objectives = levelStats.levelObjectives;
        missionDesc = levelStats.levelInstruction;


        miniMap.m_Target = player.gameObject;
        player.position = levelStats.playerStartingPos.position;
        player.rotation = levelStats.playerStartingPos.rotation;
        player.gameObject.SetActive(true);
        mainCam.GetComponent<CameraSmoothFollow>().target = player.GetChild(1);
        ActiveMissionDailog();
        TimerRef.StartTimer(300f);
        updateObjective();
        SetOtherVehicles();
        SetHealthValue();

        // Levels 1 and 2 hide the bullet-mode button, weapons stay off below level 7, and level 10
        // tags otherVehicles[1] as Player so tag checks such as DestroyPlayer's treat it as the
        // player.
        if (PlayerPrefs.GetInt("CurrentLevel") < 3)
        {
            bulletModeBtnPlayer.SetActive(false);
        }

        if (PlayerPrefs.GetInt("CurrentLevel") < 7)
        {
            activeWeapon = false;
        }
        else {
            activeWeapon = true;
        }

        if (PlayerPrefs.GetInt("CurrentLevel") == 10)
        {
            otherVehicles[1].transform.tag = "Player";
        }

    }
    
    
    public void PlayRingSound(){
        myAudio.PlayOneShot(ringSound);
    }

    void SetOtherVehicles()
    {
        for (int i = 0; i < levelStats.otherVehiclePos.Length; i++)
        {
            // Each marker's name is an index into otherVehicles: a marker named 2 places
            // otherVehicles[2]; a non-numeric name makes int.Parse throw.
            int vehicleInNumber = int.Parse( levelStats.otherVehiclePos[i].name);
            otherVehicles[vehicleInNumber].position = levelStats.otherVehiclePos[i].position;
            otherVehicles[vehicleInNumber].rotation = levelStats.otherVehiclePos[i].rotation;
            otherVehicles[vehicleInNumber].gameObject.SetActive(true);
        }
    }

    void SetHealthValue()
    {

        // healthLevel 3, 2 and 1 give 100, 85 and 65; any other value leaves the slider and
        // playerHealth at their inspector values.
        if (PlayerPrefs.GetInt("healthLevel") == 3)
        {
            HealthSlider.maxValue = 100f;
            HealthSlider.value = 100f;
            playerHealth = 100f;
        }
        else if (PlayerPrefs.GetInt("healthLevel") == 2)
        {
            HealthSlider.maxValue = 85f;
            HealthSlider.value = 85f;
            playerHealth = 85f;
        }
        else if (PlayerPrefs.GetInt("healthLevel") == 1)
        {
            HealthSlider.maxValue = 65f;
            HealthSlider.value = 65f;
            playerHealth = 65f;
        }
    }

    public void ReducePlayerHealth(float damage)
    {
        playerHealth -= damage;
        HealthSlider.value = playerHealth;
        if (playerHealth <= 0 && deadOnce)
        {
            deadOnce = false;
            gameOver = true;
            // A player object named other than Player, as a boarded vehicle, explodes; the one
            // named Player plays its Dead animation.
            if (player.transform.name != "Player")
            {

                GameObject explo = Instantiate(blast, player.position, player.rotation);
                Destroy(explo, 2f);
                
            }
            else {
                player.GetComponent<Animator>().SetTrigger("Dead");
            }
            DisableShoots();
            Invoke("LoseDelay", 3f);
        }
        // On Android and iPhone only, dropping below 10 health while an ad is ready shows the
        // health pop-up once.
        if ((Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer))
        {
            if (playerHealth < 10 && callHealthOnce  && UnityEngine.Advertisements.Advertisement.IsReady())
            {
                callHealthOnce = false;
                UIRef.ShowHealthPopUp();
            }
            
        }
    }

    /// <summary>
    /// Death path that switches off the player's TankController, TankSound and audio, stops the
    /// camera following, zeroes its motion, raises drag to 5 at two seconds and loses at three.
    /// </summary>
    public void BlastPlayer()
    {
        if (deadOnce)
        {
            deadOnce = false;
            gameOver = true;
            
             player.GetComponent<TankController>().enabled = false;
             player.GetComponent<TankSound>().enabled = false;
             player.GetComponent<AudioSource>().enabled = false;
             mainCam.GetComponent<CameraSmoothFollow>().target = null;
            player.GetComponent<Rigidbody>().velocity = Vector3.zero;
            player.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            GameObject explo = Instantiate(blast, player.position, player.rotation);
            Destroy(explo, 2f);
            
            Invoke("LoseDelay", 3f);
            Invoke("IncreaseDrag", 2f);
        }
    }

    public void UpdateObjectiveAfterDelay()
    {
        Invoke("updateObjective", 2f);
    }

    void IncreaseDrag() {
        player.GetComponent<Rigidbody>().drag = 5f;
    }

    void DisableShoots()
    {
        foreach (GameObject otherObjs in disableShoot)
        {
            otherObjs.SetActive(false);
        }
    }

    public void ActiveMissionDailog()
    {
        missionText.text = missionDesc;
        missionDailog.SetActive(true);
        // Time is scaled to 1 percent rather than 0, so physics and Invoke timers crawl instead of
        // stopping while the dialog is open.
        Time.timeScale = 0.01f;
    }

    public void DeActiveMissionDailog()
    {
        missionText.text = " ";
        missionDailog.SetActive(false);
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// Moving past the last objective stops the timer and wins three seconds later; otherwise the
    /// next objective is activated, and the earlier one is left as it was.
    /// </summary>
    public void updateObjective()
    {
        currentObjective++;
        if (currentObjective >= objectives.Length)
        {
            TimerRef.stop = true;            
            Invoke("WinDelay", 3f);
        }
        else
        {
           
            objectives[currentObjective].gameObject.SetActive(true);
        }
    }

    public void updateSubObjective()
    {
        // Cancelling before re-invoking makes several kills within a second lead to one check, a
        // second after the last.
        CancelInvoke("checkAfterWait");
        Invoke("checkAfterWait", 1f);
    }

    void checkAfterWait(){
        // An objective counts as done once its child targets are gone; CarDamage and
        // EnemyFireGrounded unparent themselves on death, so the count drops at once.
        if (objectives[currentObjective].transform.childCount <= 0)
        {
            //to start animation for level 10
            if (PlayerPrefs.GetInt("CurrentLevel") == 10)
            {              
                    // In level 10 the main camera is switched off for four seconds; StopAnimation
                    // then hides this objective, shows friendInCar and advances once more on top
                    // of the advance below.
                    mainCam.GetComponent<Camera>().enabled = false;
                    Invoke("StopAnimation", 4f);          
            }
           
            updateObjective();
        }
    }

    void LoseDelay() {
        GameOver(false);
    }

    void StopAnimation()
    {
        objectives[currentObjective].gameObject.SetActive(false);
        mainCam.GetComponent<Camera>().enabled = true;
        friendInCar.SetActive(true);
            updateObjective();
    }

    void WinDelay()
    {
        GameOver(true);
    }

  /// <summary>
  /// Saves PlayerPrefs and passes the win or loss to UIManager1 on the first call only; later calls
  /// do nothing.
  /// </summary>
  public  void GameOver(bool status)
    {
        if (callOnce)
        {
            callOnce = false;
            PlayerPrefs.Save();
            UIRef.GameOverUI(status);
        }
    }
}
