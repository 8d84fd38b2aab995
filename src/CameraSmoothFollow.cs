using UnityEngine;

/// <summary>
/// Follows a target's transform from a fixed offset, easing position and rotation each physics
/// step; offset values come from the target's CamStats when enabled.
/// </summary>
public class CameraSmoothFollow : MonoBehaviour
    {
    public Transform target;
    private CamStats followStats;

        // The distance in the x-z plane to the target
    public float distance = 3.0f;
        // the height we want the camera to be above the target
    public float height = 3.0f;
    
    public float damping = 5.0f;
        
    public bool smoothRotation = true;
    public bool followBehind = true;
    public float rotationDamping = 10.0f;

    /// <summary>
    /// Runs on every enable, so changing target then re-enabling reloads distance, height and
    /// damping from the new target's CamStats.
    /// </summary>
    void OnEnable()
    {
        followStats = target.GetComponent<CamStats>();
        distance = followStats.distance;
        height = followStats.height;
        damping = followStats.heightDamping;
    }
        
    void FixedUpdate () {
        Vector3 wantedPosition;
        if(followBehind)
            wantedPosition = target.TransformPoint(0, height, -distance);
        else
            wantedPosition = target.TransformPoint(0, height, distance);

        // Lerp factor is deltaTime times damping, so the camera closes a share of the gap per
        // step; with damping 5 and a 0.02 step it moves 10% of the way.
        transform.position = Vector3.Lerp (transform.position, wantedPosition, Time.deltaTime * damping);
       
        if (smoothRotation) 
        {
            Quaternion wantedRotation = Quaternion.LookRotation(target.position - transform.position, target.up);
            transform.rotation = Quaternion.Slerp (transform.rotation, wantedRotation, Time.deltaTime * rotationDamping);
        }
        else transform.LookAt (target, target.up);


            // Check for collision between the target and the desired camera position
            RaycastHit hit;
            // Layer mask 1 is layer 0 only; if geometry on that layer lies between target and
            // wanted spot, the camera snaps to the hit point so it stays in front of it.
            if (Physics.Linecast(target.position, wantedPosition, out hit, 1))
            {
                transform.position = hit.point;
            }
	}
}
