/*
 * Tracks a vehicle's health and, the first time it reaches zero, spawns a blast that is removed
 * after two seconds, optionally plays the first child's animation, detaches the object, reports a
 * sub-objective to GameManager and destroys the vehicle three seconds later.
 */
using UnityEngine;

public class CarDamage : MonoBehaviour
{
    public GameObject blast;
    private bool dead;
    public float health = 20.0f;

    public bool useAnimation = true;

    // Use this for initialization
    void Start()
    {

    }

    public void ReduceCarHealth(float damage)
    {
        health -= damage;
        // The dead flag makes the death branch run only once, so later hits just lower health
        // further.
        if (health <= 0 && !dead)
        {
            dead = true;
            GameObject explo = Instantiate(blast, transform.position, transform.rotation);
            Destroy(explo, 2f);
            if (useAnimation)
            {
                transform.GetChild(0).GetComponent<Animation>().Play();
            }
            transform.GetComponent<BoxCollider>().enabled = false;
            transform.parent = null;
            GameManager.instance.updateSubObjective();

            Destroy(gameObject, 3);
        }
    }
}
