// Stand-ins for the tank and helicopter controllers, of which src/ only switches `enabled`.
using UnityEngine;

public class TankController : MonoBehaviour { }
public class TankSound : MonoBehaviour { }
public class HeliController : MonoBehaviour { }
