using UnityEngine;

/// <summary>
/// Puts the party on the stage: makes the stage object of each living member from its class
/// prefab when it has none, and lines the party up. In the player's control it walks the party
/// along the stage shown, so the leader reaches the stage's props.
/// </summary>
public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Space between party members standing in line.
    /// </summary>
    public float SpacingBetweenMembers = 50f;

    /// <summary>
    /// While the game is in the player's control with a stage shown, left and right (held) walk
    /// every member that way at the leader's movement speed, facing it; the props' triggers answer
    /// the leader's circle as it walks in and out of them.
    /// </summary>
    private void Update()
    {
        float move = TioInputManager.Instance.HandleInput(TioInputAction.MOVE_HORIZ);
        if (move == 0f || StateManager.Instance.CurrentGameState != GameState.PlayerControl || TioDungeons.Instance == null || TioDungeons.Instance.CurrentTile == null)
        {
            return;
        }
        float step = move * PartyManager.Instance.GetLeader().StageObject.MovementSpeed * Time.deltaTime;
        foreach (BaseClass member in PartyManager.Instance.GetCurrentAliveParty())
        {
            member.StageObject.transform.position += new Vector3(step, 0f, 0f);
            member.StageObject.SetFacing(move > 0f);
        }
    }

    /// <summary>
    /// Makes the stage objects of the living party members that have none, under the floor.
    /// </summary>
    public void CreatePartyObjects()
    {
        GameObject floor = GameObject.Find("Floor");
        foreach (BaseClass member in PartyManager.Instance.GetCurrentAliveParty())
        {
            if (member.StageObject != null)
            {
                member.StageObject.gameObject.SetActive(true);
                continue;
            }
            GameObject go = Instantiate(Loader.Instance.LoadAsset(member.ResourceObject, BundleEnum.CharacterClasses), Vector3.zero, Quaternion.identity);
            if (floor != null)
            {
                go.transform.SetParent(floor.transform, false);
            }
            BaseUnitStageObject stageObject = go.GetComponent<BaseUnitStageObject>();
            stageObject.SetCharacterClassObject(member);
            member.SetStageObject(stageObject);
        }
    }

    /// <summary>
    /// Makes the party's stage objects and lines the members up from position toward the
    /// left, the leader first. On entering a dungeon they face right, into it. The party's
    /// stat panels are shown too: traps, barks and event choices read them outside combat.
    /// </summary>
    public void SpawnParty(bool enteringDungeon, Vector2 position)
    {
        CreatePartyObjects();
        int loc = 0;
        foreach (BaseClass member in PartyManager.Instance.GetCurrentAliveParty())
        {
            member.StageObject.transform.position = new Vector3(position.x - loc * SpacingBetweenMembers, position.y, 0f);
            if (enteringDungeon)
            {
                member.StageObject.SetFacing(true);
            }
            loc++;
        }
        GameObject.Find("Canvas/CombatUIOther/PlayerTeamStats").GetComponent<PlayerTeamStatsUI>().SetPlayers(PartyManager.Instance.GetCurrentAliveParty(), 0f);
    }
}
