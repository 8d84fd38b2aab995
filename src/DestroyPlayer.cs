/*
 * Any collision with an object tagged Player deals 1000 damage through GameManager, more than any
 * starting health.
 */
using UnityEngine;

public class DestroyPlayer : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    void OnCollisionEnter(Collision other)
    {
        if (other.transform.CompareTag("Player"))
        {
            GameManager.instance.ReducePlayerHealth(1000f);
        }
    }
}
