/*
 * Wall arrow trap: DestroyObject hits the party leader for 10 piercing damage, then destroys the
 * parent object.
 */
using UnityEngine;
using TIO.Quests;

public class ArrowFromWallTrap : MonoBehaviour {

    void Start () {
	
    }
    public void DestroyObject(){
        PartyManager.Instance.GetLeader ().TakeDamage (null, DamageType.PIERCING, 10f, null, false);
        Destroy (this.transform.parent.gameObject);
    }
}
