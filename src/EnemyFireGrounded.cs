/*
 * Drives a shooting enemy. Each frame it takes GameManager's player as target, turns its health
 * canvas toward it and, when in range, faces the player, spawns bullets and plays the gun sound on
 * two separate timers, and sets the animator's Shoot flag once per engagement. Leaving range or
 * game over clears Shoot and re-arms that start. ReduceEnemyHealth applies damage and runs the
 * death once.
 */
using UnityEngine;

public class EnemyFireGrounded : MonoBehaviour {

    public GameObject bullet;
    public Transform bulletSpawnLocation;

    public float fireRate;
    public float fireRateSound;
    public AudioClip gunSound;
    public float maxRange;

    public float enemyHealth;
    public GameObject mainCanvas;
    public UnityEngine.UI.Slider healthSlider;
    public GameObject blast;
    public bool useBlastOnDeath;
    private bool startFire;

    private float nextFireTime;
    private float nextFireTimeSound;

    private AudioSource audioSource;
    private Animator anime;
    private Transform target;
    private Vector3 toPlayer;
    private bool isInRange;
    private bool dead;
    public float destroyEnemyAfterDeathIn = 3f;
    public bool lockToYaxis = true;
    

    // Use this for initialization
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        anime = GetComponent<Animator>();
    }

    /// <summary>
    /// Cleared when shooting begins and set again by StopAnimation, so StartAnimation runs once
    /// each time the target comes into range.
    /// </summary>
    bool triggerAnime = true;
    // Update is called once per frame
    void Update()
    {
        if (GameManager.instance.player)
        {
            target = GameManager.instance.player;
        }

        if (GameManager.instance.gameOver)
        {
            StopAnimation();
            return;
        }

        mainCanvas.transform.LookAt(target);
        toPlayer = target.position - transform.position;

        // The squared distance is compared directly, so maxRange is a squared length: 400 means a
        // 20-unit range.
        if (toPlayer.sqrMagnitude < maxRange)
        {
            isInRange = true;
        }
        else
        {
            isInRange = false;
        }

        if (!isInRange)
        {
            StopAnimation();
        }

        // Out-of-range or dead enemies stop here, before turning or firing.
        if (!isInRange || dead)
        {
            return;
        }

        

        transform.LookAt(target);

        if (lockToYaxis)
        {
            // Keeps only the yaw, so the enemy turns but does not tilt toward a target above or
            // below it.
            transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
        }

        // Fires once the time passes the stamp, which is set to now plus fireRate, so shots are
        // one fireRate apart.
        if (Time.time > nextFireTime)
        {
            nextFireTime = Time.time;
            Instantiate(bullet, bulletSpawnLocation.position, bulletSpawnLocation.rotation);
            
            nextFireTime += fireRate;
        }

        // Sound runs on its own period: with fireRate 0.2 and fireRateSound 0.4 it plays on every
        // other bullet.
        if (Time.time > nextFireTimeSound)
        {
            nextFireTimeSound = Time.time;
            if (audioSource)
            {
                audioSource.PlayOneShot(gunSound);
            }
            
            nextFireTimeSound += fireRateSound;
        }

        if (triggerAnime)
        {
            triggerAnime = false;
            StartAnimation();
        }


    }

/// <summary>
/// Each hit moves the health slider; the death branch runs once, disables a capsule collider or
/// else a box collider, unparents the enemy so its objective's child count drops, and destroys it
/// after the set delay.
/// </summary>
public void ReduceEnemyHealth(float damage)
    {
        enemyHealth -= damage;
        healthSlider.value = enemyHealth;
        if (enemyHealth <= 0 && !dead)
        {
            dead = true;
            if (anime)
            {
                anime.SetTrigger("Dead");
            }
            mainCanvas.SetActive(false);

            if (GetComponent<CapsuleCollider>())
            {
                GetComponent<CapsuleCollider>().enabled = false;
            }
            else if (GetComponent<BoxCollider>())
            {
                GetComponent<BoxCollider>().enabled = false;
            }
           
            transform.parent = null;
            GameManager.instance.updateSubObjective();

            if (useBlastOnDeath)
            {
                GameObject explo = Instantiate(blast, transform.position, transform.rotation);
                Destroy(explo, 2f);
            }
            Destroy(gameObject, destroyEnemyAfterDeathIn);
        }
    }

    void StartAnimation()
    {
        startFire = true;
         if (anime)
         {
             anime.SetBool("Shoot", true);
         }
    }

    void StopAnimation()
    {
        startFire = false;
        if (anime)
        {
            anime.SetBool("Shoot", false);
        }
        triggerAnime = true;
    }
}
