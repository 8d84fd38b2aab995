// Stand-in for the minimap package: bl_MiniMap follows m_Target; nothing is drawn.
using UnityEngine;

public class bl_MiniMap : MonoBehaviour {
    public GameObject m_Target;
}
