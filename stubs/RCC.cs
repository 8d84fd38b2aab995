// Stand-in for the car controller package: RCC_CarControllerV3 and RCC_Camera, only what src/ calls.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour {
    public bool canControl;
    /// <summary>Speed in km/h, from the car's Rigidbody.</summary>
    public float speed => GetComponent<Rigidbody>().velocity.magnitude * 3.6f;
}

public class RCC_Camera : MonoBehaviour {
    public Transform playerCar;
    public void GetPlayerCar() { Debug.Log("car camera follows " + playerCar.name); }
}
