using UnityEngine;

/// <summary>
/// One level's setup: its objectives in order, the mission text, the player's start, the other
/// vehicles' spots (each named by its index into GameManager.otherVehicles) and the win's points.
/// </summary>
public class LevelStats : MonoBehaviour {
    public GameObject[] levelObjectives;
    public string levelInstruction;
    public Transform playerStartingPos;
    public Transform[] otherVehiclePos;
    public int levelPoints;
}
