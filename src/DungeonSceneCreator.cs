/*
 * Two serialized holders: a theme references a layout, which references a DungeonTile scene.
 */
using UnityEngine;



public class TioDungeonSceneLayout : MonoBehaviour{
    [SerializeField]
    public DungeonTile Scene;
}



public class TioDungeonSceneTheme : MonoBehaviour {
    [SerializeField]
    public TioDungeonSceneLayout Layout;
}
