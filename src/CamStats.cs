using UnityEngine;

/// <summary>
/// Camera offsets for a follow target, read by CameraSmoothFollow when it is enabled.
/// </summary>
public class CamStats : MonoBehaviour {
    public float distance;
    public float height;
    public float heightDamping;
}
