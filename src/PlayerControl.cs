using UnityEngine;

/// <summary>
/// Puts the party on the stage: makes the stage object of each living member from its class
/// prefab when it has none, and lines the party up.
/// </summary>
public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Space between party members standing in line.
    /// </summary>
    public float SpacingBetweenMembers = 50f;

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
