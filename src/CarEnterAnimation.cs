/*
 * Lets the player get into and out of cars and board a tank or helicopter. FixedUpdate casts a
 * short ray forward from rayCastPoint on layer 12 and, going by the hit collider's name, shows the
 * matching enter button and caches the vehicle, its enter point, sit point and door. Update reacts
 * to the cross-platform buttons: entering a car hides the player and shows the animated figure
 * dumyAnimationMan, and a timed Invoke chain (EnterCar, CloseDoor, CloseDoorReset) walks it in,
 * swings the door and hands camera and controls to the car. Exiting runs ExitCar, UpDumy,
 * CloseDoorAferExiting and CloseDoorResetAfterExit, then ResetScript. Tank and helicopter boarding
 * switch controls and camera at once.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Picks which local Euler axis the door swings about; while the door moves, the other two angles
/// are written as zero every frame.
/// </summary>
public enum DoorAxis
{
    Xaxis, Yaxis, Zaxis
};

public class CarEnterAnimation : MonoBehaviour
{
    public Transform player;
    public Transform dumyAnimationMan;

    public Transform rayCastPoint;
    public Transform mainCam;
   
    [HideInInspector]
    public Transform car;
    [HideInInspector]
    public Transform tank;
    [HideInInspector]
    public Transform heli;

    public Transform buyDailog;

    public float openDoorAngle = 60;
    public DoorAxis useDoorAxis;
    public bool useNegativeAxis;
    private Animator anime;
    public float rayForwardDistance = 2f;

    private AudioSource myAudio;

    public AudioClip doorOpenSound;
    public AudioClip doorCloseSound;

    public GameObject carEnterButton;
    public GameObject carExitButton;
    public GameObject tankEnterButton;
    public GameObject heliEnterButton;

    public GameObject playerControlles;
    public GameObject commonControlles;
    public GameObject carControlles;
    public GameObject tankControlles;
    public GameObject heliControlles;

    private RaycastHit hit;
    public float characterMovementSmoothing = 5f;
    public float characterSittingSmoothing = 5f;
    private Transform carEnterPoint;
    private Transform carSitPoint;
    private Transform carDoor;
    private bool enteringCar;
    private bool enteringTank;
    private bool closeDoor;
    private bool openDoor;
    private bool exitingCar;
    /// <summary>
    /// Only bit 12 is set, so the raycast sees colliders on layer 12 alone.
    /// </summary>
    int layerMask = 1 << 12;
    [HideInInspector]
    public bool openDailog = true;

    // Use this for initialization
    void Start()
    {
        anime = dumyAnimationMan.GetComponent<Animator>();
        myAudio = GetComponent<AudioSource>();
        car = null;
    }

    /// <summary>
    /// True while the figure walks to carEnterPoint; false from EnterCar until CloseDoorReset, when
    /// Update eases it to carSitPoint instead.
    /// </summary>
    bool triggerAnimation=true;
    int doorRotationDirection = 1;
    /// <summary>
    /// Limits the level 6 tutorial objective step to one run; ResetScript does not restore it.
    /// </summary>
    bool doOnce = true;

    // Update is called once per frame
	void Update()
	{
        // enteringCar stays true until CloseDoorReset, so presses during the entry sequence are
        // ignored.
        if (CrossPlatformInputManager.GetButtonDown("EnterCar") && !enteringCar)
        {
            enteringCar = true;
            
       
            // The height is fixed at 0.9 instead of copying the player's y, so the figure starts
            // at a set level.
            dumyAnimationMan.position = new Vector3(player.position.x,0.9f,player.position.z);
            dumyAnimationMan.rotation = player.rotation;
           
            player.gameObject.SetActive(false);

            playerControlles.SetActive(false);
            commonControlles.SetActive(false);            
            dumyAnimationMan.gameObject.SetActive(true);

            // For the second before EnterCar runs, the lerp block below pulls the figure toward
            // carEnterPoint.
            Invoke("EnterCar", 1f);

            //disabled timer in tutorial
            if (PlayerPrefs.GetInt("CurrentLevel") == 6 && car.transform.name == "SuperCar" && doOnce)
            {
                doOnce = false;
                GameManager.instance.objectives[0].gameObject.SetActive(false);
                GameManager.instance.updateObjective();
            }
        }

        if (enteringCar && triggerAnimation)
        {
            // Lerp by smoothing times deltaTime closes a fixed share of the remaining gap each
            // frame: at 5 and 60 fps about 8 percent, so the figure eases in and ends near, not
            // exactly on, the point.
            dumyAnimationMan.position = Vector3.Lerp(dumyAnimationMan.position, carEnterPoint.position,characterMovementSmoothing * Time.deltaTime);
            dumyAnimationMan.rotation = Quaternion.Slerp(dumyAnimationMan.rotation, carEnterPoint.rotation,characterMovementSmoothing * Time.deltaTime);
        }

        if (!triggerAnimation)
        {
            dumyAnimationMan.position = Vector3.Lerp(dumyAnimationMan.position, carSitPoint.position, characterSittingSmoothing * Time.deltaTime);
            dumyAnimationMan.rotation = Quaternion.Slerp(dumyAnimationMan.rotation, carSitPoint.rotation, characterSittingSmoothing * Time.deltaTime);
        }

        // openDoor and closeDoor are set by the Invoke chain; LerpAngle goes the short way round,
        // so a reading of 350 degrees heads to 0 through 360 instead of unwinding, at 3 times
        // deltaTime per frame.
        if (openDoor)
        {
            if (useDoorAxis == DoorAxis.Xaxis)
            {
                carDoor.localEulerAngles = new Vector3(Mathf.LerpAngle(carDoor.localEulerAngles.x, openDoorAngle, 3f * Time.deltaTime), 0f, 0f);
            }

            else if (useDoorAxis == DoorAxis.Yaxis)
            {
                carDoor.localEulerAngles = new Vector3(0f, Mathf.LerpAngle(carDoor.localEulerAngles.y, openDoorAngle, 3f * Time.deltaTime), 0f);            
            }

            else if (useDoorAxis == DoorAxis.Zaxis)
            {
                carDoor.localEulerAngles = new Vector3(0f, 0f, Mathf.LerpAngle(carDoor.localEulerAngles.z, openDoorAngle, 3f * Time.deltaTime));
            }
        }

        if (closeDoor)
        {
            if (useDoorAxis == DoorAxis.Xaxis)
            {
                carDoor.localEulerAngles = new Vector3(Mathf.LerpAngle(carDoor.localEulerAngles.x, 0f, 3f * Time.deltaTime), 0f, 0f);
            }

            else if (useDoorAxis == DoorAxis.Yaxis)
            {
                carDoor.localEulerAngles = new Vector3(0f, Mathf.LerpAngle(carDoor.localEulerAngles.y, 0f, 3f * Time.deltaTime), 0f);
            }

            else if (useDoorAxis == DoorAxis.Zaxis)
            {
                carDoor.localEulerAngles = new Vector3(0f, 0f, Mathf.LerpAngle(carDoor.localEulerAngles.z, 0f, 3f * Time.deltaTime));
            }

        }

        // The exit button is shown only while the car controller's speed is under 1.
        if (car != null)
        {
            if (car.GetComponent<RCC_CarControllerV3>().speed < 1)
            {
                carExitButton.SetActive(true);
            }
            else {
                carExitButton.SetActive(false);
            }
        }

        // Driving is switched off on the car before the exit animation starts.
        if (CrossPlatformInputManager.GetButtonDown("ExitCar") && !exitingCar)
        {
            exitingCar = true;
            carControlles.SetActive(false);
            car.GetComponent<RCC_CarControllerV3>().canControl = false;
            ExitCar();          
        }

        // Tank boarding has no walk animation; the tank becomes GameManager.player, so
        // EnemyFireGrounded aims at it, and the follow camera tracks its first child.
        if (CrossPlatformInputManager.GetButtonDown("EnterTank") && !enteringTank)
        {
            enteringTank = true;      

            player.gameObject.SetActive(false);

            playerControlles.SetActive(false);
            commonControlles.SetActive(false);
            tankControlles.SetActive(true);
            //disabled timer in tutorial
            GameManager.instance.objectives[0].gameObject.SetActive(false);
            GameManager.instance.updateObjective();


            GameManager.instance.miniMap.m_Target = tank.gameObject;
            GameManager.instance.player = tank;
            mainCam.GetComponent<UnityStandardAssets.Utility.SmoothFollow>().enabled = false;
            mainCam.GetComponent<CameraSmoothFollow>().target = tank.GetChild(0);
            mainCam.GetComponent<CameraSmoothFollow>().enabled = true;
        }

        // This shares the enteringTank flag with tank boarding, and ResetScript does not clear it,
        // so once either vehicle is boarded neither button acts again.
        if (CrossPlatformInputManager.GetButtonDown("EnterHeli") && !enteringTank)
        {
            enteringTank = true;

            player.gameObject.SetActive(false);

            playerControlles.SetActive(false);         
            heliControlles.SetActive(true);
            //disabled timer in tutorial
            GameManager.instance.objectives[0].gameObject.SetActive(false);
            GameManager.instance.updateObjective();


            GameManager.instance.miniMap.m_Target = heli.gameObject;
            GameManager.instance.player = heli;
            heli.GetChild(1).gameObject.SetActive(false);
            heli.GetComponent<HeliController>().enabled = true;
            mainCam.GetComponent<UnityStandardAssets.Utility.SmoothFollow>().enabled = false;
            mainCam.GetComponent<CameraSmoothFollow>().target = heli.GetChild(0);
            mainCam.GetComponent<CameraSmoothFollow>().enabled = true;
        }


    }

    /// <summary>
    /// Clears the car-entry flags and the cached car so a new entry can start; the exit chain calls
    /// it last.
    /// </summary>
    public void ResetScript()
    {
        enteringCar = false;
        triggerAnimation = true;
        openDoor = false;
        closeDoor = false;
        openDoor = false;
        exitingCar = false;
        car = null;
    }

    /// <summary>
    /// Second step, one second after the button: the figure now eases toward the seat, the door
    /// starts opening, and root motion is off so the enter animation leaves the transform to the
    /// lerp.
    /// </summary>
    void EnterCar()
    {
        triggerAnimation = false;
        openDoor = true;
        anime.applyRootMotion = false;
        anime.SetTrigger("CarEnter");
        
        myAudio.PlayOneShot(doorOpenSound);
        Invoke("CloseDoor", 1f);
       
    }
    
    /// <summary>
    /// Third step: the door starts closing, the main camera swaps SmoothFollow for RCC_Camera aimed
    /// at the car, and the figure is parented to carSitPoint so it moves with the car.
    /// </summary>
    void CloseDoor()
    {
        openDoor = false;
        closeDoor = true;
        mainCam.GetComponent<UnityStandardAssets.Utility.SmoothFollow>().enabled = false;
        mainCam.GetComponent<RCC_Camera>().enabled = true;
        mainCam.GetComponent<RCC_Camera>().playerCar = car;
        mainCam.GetComponent<RCC_Camera>().GetPlayerCar();
        
        dumyAnimationMan.parent = carSitPoint;

        Invoke("CloseDoorReset", 1f);
    }

    /// <summary>
    /// Last entry step, one second after CloseDoor: snaps the door shut and the figure to the
    /// seat's zero local pose, then gives the car control and its UI, about three seconds after the
    /// button.
    /// </summary>
    void CloseDoorReset()
    {
        closeDoor = false;

        triggerAnimation = true;
        enteringCar = false;
        carDoor.localEulerAngles = Vector3.zero;
        dumyAnimationMan.localPosition = Vector3.zero;
        dumyAnimationMan.localRotation = Quaternion.identity;
        car.GetComponent<RCC_CarControllerV3>().canControl = true;
        carControlles.SetActive(true);
        GameManager.instance.miniMap.m_Target = car.gameObject;
        myAudio.PlayOneShot(doorCloseSound);
    }

    /// <summary>
    /// Exit runs in reverse with root motion on, so the exit animation carries the figure out;
    /// UpDumy follows at 2.5 s, door closing at 4 s and the final reset at 4.5 s.
    /// </summary>
    void ExitCar()
    {     
        openDoor = true;        
        anime.applyRootMotion = true;
        anime.SetTrigger("ExitCar");      
        myAudio.PlayOneShot(doorOpenSound);
        Invoke("UpDumy", 2.5f);
        Invoke("CloseDoorAferExiting", 4f);
    }

    void UpDumy()
    {
        openDoor = false;
        // The figure is still parented to carSitPoint here, so 0.7 is a height relative to the
        // seat.
        dumyAnimationMan.localPosition = new Vector3(dumyAnimationMan.localPosition.x, 0.7f, dumyAnimationMan.localPosition.z);
    }

    void CloseDoorAferExiting()
    {
        closeDoor = true;
        
        Invoke("CloseDoorResetAfterExit", 0.5f);
    }

    void CloseDoorResetAfterExit()
    {
        closeDoor = false;
        carDoor.localEulerAngles = Vector3.zero;
        // The player reappears where the figure ended in x and z, at a fixed height of 1.3, facing
        // its way.
        player.position = new Vector3(dumyAnimationMan.position.x, 1.3f, dumyAnimationMan.position.z);
        player.rotation = dumyAnimationMan.rotation;
        mainCam.GetComponent<RCC_Camera>().enabled = false;
        mainCam.GetComponent<UnityStandardAssets.Utility.SmoothFollow>().enabled = true;
        dumyAnimationMan.gameObject.SetActive(false);
        player.gameObject.SetActive(true);
        playerControlles.SetActive(true);
        commonControlles.SetActive(true);
        myAudio.PlayOneShot(doorCloseSound);
        GameManager.instance.miniMap.m_Target = player.gameObject;
        // Unparenting before ResetScript leaves the figure behind in the scene when the car moves
        // off.
        dumyAnimationMan.parent = null;
        ResetScript();
    }

    /// <summary>
    /// Time is scaled to 1 percent rather than stopped, and the saved coin count is written into
    /// the dialog's third child.
    /// </summary>
    public void OpenBuyDailog()
    {
        Time.timeScale = 0.01f;
        buyDailog.GetChild(2).GetComponent<UnityEngine.UI.Text>().text = "YOU HAVE: " + PlayerPrefs.GetInt("coins") + " CASH";
        buyDailog.gameObject.SetActive(true);
    }

    void FixedUpdate()
    {
         // hit.transform is the rigidbody's transform when the collider has one, so children 1 and
         // 2 of the vehicle give the enter and sit points while the door is the collider's own
         // parent.
         if (Physics.Raycast(rayCastPoint.position, rayCastPoint.forward, out hit, rayForwardDistance, layerMask))
         {
             if (hit.collider.transform.name == "DoorColliderCar")
             {
                 // In level 6 an unbought SuperCar (super equal to 0) opens the buy dialog once
                 // instead of offering entry; openDailog is only cleared here.
                 if (PlayerPrefs.GetInt("CurrentLevel") == 6 && hit.transform.name == "SuperCar" && PlayerPrefs.GetInt("super") == 0)
                 {
                     if (openDailog)
                     {
                         openDailog = false;
                         OpenBuyDailog();
                     }
                 }
                 else
                 {
                     carEnterButton.SetActive(true);
                     carEnterPoint = hit.transform.GetChild(1);
                     carSitPoint = hit.transform.GetChild(2);
                     carDoor = hit.collider.transform.parent;                     
                     car = hit.transform;                     
                 }
             }
             else if (hit.collider.transform.name == "DoorColliderTank")
             {
                 tankEnterButton.SetActive(true);              
                 tank = hit.transform;
             }
             else if (hit.collider.transform.name == "DoorColliderHeli")
             {
                 heliEnterButton.SetActive(true);
                 heli = hit.transform;
             }
         }
         else
         {
             // A miss hides all three buttons; a hit on a differently named collider leaves them
             // as they were.
             carEnterButton.SetActive(false);
             tankEnterButton.SetActive(false);
             heliEnterButton.SetActive(false);
         }

        Debug.DrawRay(rayCastPoint.position, rayCastPoint.forward * rayForwardDistance, Color.green);
        
        
    }
}
