/*
 * Dungeon tile with a "camping" child that Awake hides. When the party leader's circle collider
 * leaves this trigger during player control, resting is switched off.
 */
using UnityEngine;

public class RestingGameObject : DungeonTile {
    private Transform CampingObjects;

	private void Awake() {
        CampingObjects = this.transform.Find("camping");
        CampingObjects.gameObject.SetActive(false);
	}
    private void OnTriggerExit2D(Collider2D obj)
    {
        if (StateManager.Instance.CurrentGameState == GameState.PlayerControl && obj.tag == "Player" && PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>() == obj)
        {
            PartyManager.Instance.SetCanWeRest(false);
        }
    }


}
