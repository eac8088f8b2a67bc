/*
 * Fires an arrow trap once, when the party leader's own circle collider enters this trigger:
 * TrapEnabled is set to false on the first hit, then an arrow prefab is created 300 units above
 * the trap as its child.
 */
using UnityEngine;

public class DungeonTrap : MonoBehaviour
{
    public bool TrapEnabled { get; set; }

    void Awake()
    {
        TrapEnabled = true;
    }

	void Update () {

	}

    public virtual void OnTriggerEnter2D(Collider2D obj)
    {
        // Other colliders tagged Player, such as other party members, don't trigger it.
        if (TrapEnabled && obj.tag == "Player" && PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>() == obj)
        {
            Debug.Log("Trap triggered");
            TrapEnabled = false;
            GameObject obj1 = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Dungeons/Traps/Arrow/ArrowFromWallTrap", BundleEnum.Dungeons), transform.position + new Vector3(0f, 300f, 0f), Quaternion.identity);
            obj1.transform.parent = this.transform;          
        }
    }

    public void DisabledTrap()
    {
    }
}
