/*
 * Above 2 units per second the engine clip plays with pitch rising with speed, 10 giving 1.3, and
 * idle sound is hidden; otherwise the engine is muted and idle shown.
 */
using UnityEngine;

public class CarSound : MonoBehaviour
{
	public GameObject idleAudio;

	private AudioSource myAudio;
	private float pitch;
	public Rigidbody rb;

	void Start ()
	{
		myAudio = GetComponent<AudioSource>();
	}

    void Update()
    {
		if(rb.velocity.magnitude>2f){
			myAudio.pitch = 1 + ((rb.velocity.magnitude*0.6f)/20);
			myAudio.mute = false;
			idleAudio.SetActive(false);
		}
		else{
			idleAudio.SetActive(true);
			myAudio.mute = true;

		}
    }
}
