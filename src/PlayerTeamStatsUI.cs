/*
 * Manages the party's column of PlayerStatsUI bars, one per character, stacked downward from the
 * object at mParentTransformLocation. Bar i sits at y = -PLAYER_STAT_BOX_SIZE * i. SetPlayers
 * either rebuilds the column or fades out bars for characters missing from the given team, and
 * AddPlayer appends a bar at the bottom. HideBar fades a bar out, removes it and slides the rest
 * up to close the gap. While a bar is dragged, it calls MoveItemInList, which keeps
 * CurrentSlotIndex and positions in step and pushes the resulting order to PartyManager. Bars are
 * matched to characters by UNIQUE_ID, or by reference in the highlight and target methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerTeamStatsUI : MonoBehaviour
{
    /// <summary>
    /// Not kept in slot order during drags; MoveItemInList and HideBar sort by CurrentSlotIndex
    /// when order matters.
    /// </summary>
    private List<PlayerStatsUI> mPlayerStats = new List<PlayerStatsUI>();

    protected string mParentTransformLocation = "Canvas/CombatUIOther/PlayerTeamStats";
    protected string mPrefabName = "Prefabs/UI/Combat/TioPlayerStats.prefab";

    /// <summary>
    /// Vertical spacing between bars. PlayerStatsUI also divides by it to turn a drag height into a
    /// slot.
    /// </summary>
    public virtual float PLAYER_STAT_BOX_SIZE
    {
        get
        {
            return 151;
        }
    }

    public virtual void Awake()
    {
    }

    /// <summary>
    /// After sorting by CurrentSlotIndex, index prevSlot is the bar occupying that slot, assuming
    /// slots run 0..n-1. That bar gets newSlot and its y position. The characters are then sent to
    /// PartyManager in the sorted order computed before the change.
    /// </summary>
    public void MoveItemInList(int prevSlot, int newSlot)
    {
        List<PlayerStatsUI> orderedPlayerStats = mPlayerStats.OrderBy(o => o.CurrentSlotIndex).ToList();

        orderedPlayerStats[prevSlot].CurrentSlotIndex = newSlot;
        orderedPlayerStats[prevSlot].transform.localPosition = new Vector3(orderedPlayerStats[prevSlot].transform.localPosition.x, -PLAYER_STAT_BOX_SIZE * newSlot);

        List<BaseClass> newOrderedChars = new List<BaseClass>();
        foreach(PlayerStatsUI playerStat in orderedPlayerStats)
        {
            newOrderedChars.Add(playerStat.mCharacter);
        }
        PartyManager.Instance.SetOrder(newOrderedChars);
    }

    public void SetPlayers(IList<BaseClass> players, float delay)
    {
        SetPlayers(players, delay, false);
    }

    public void DestroyAllPlayerStatsObject()
    {
        for (int i = 0; i < mPlayerStats.Count; i++)
        {
            Destroy(mPlayerStats[i].gameObject);
            mPlayerStats[i] = null;
        }
        mPlayerStats = new List<PlayerStatsUI>();
    }

    /// <summary>
    /// A character whose UNIQUE_ID already has a bar is skipped with a warning. Otherwise a new bar
    /// takes slot Count, the bottom of the column.
    /// </summary>
    public void AddPlayer(BaseClass playerToAdd)
    {
        for(int i = 0; i < mPlayerStats.Count; i++)
        {
            if (mPlayerStats[i].mCharacter.UNIQUE_ID == playerToAdd.UNIQUE_ID)
            {
                Debug.LogWarning("Tried to add a character to our team stats ui that already exists | " + playerToAdd.CharacterInfo.FirstLastName);
                return;
            }
        }
        
        // We don't have a player bar obj for this at all yet, so make one
        Transform statParent = GameObject.Find(mParentTransformLocation).transform;

        // The position given to Instantiate becomes the local position, because SetParent keeps
        // local values. Example: with 2 bars and box size 151, the new bar sits at local y -302.
        // The parent object must exist, or GameObject.Find returns null.
        PlayerStatsUI newStatsUI = Instantiate(Loader.Instance.LoadAsset(mPrefabName), new Vector3(0, -PLAYER_STAT_BOX_SIZE * mPlayerStats.Count, 0), Quaternion.identity).GetComponent<PlayerStatsUI>();
        newStatsUI.CurrentSlotIndex = mPlayerStats.Count;
        newStatsUI.transform.SetParent(statParent, false);
        newStatsUI.SetCharacter(playerToAdd);
        newStatsUI.SetHealthPercent(playerToAdd.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP));
        newStatsUI.SetSpiritPercent(playerToAdd.GetCurStatPercent(CharacterEnums.CharacterSubStats.SPIRIT));
        newStatsUI.SetFocusPercent(playerToAdd.GetCurStatPercent(CharacterEnums.CharacterSubStats.FOCUS));

        mPlayerStats.Add(newStatsUI);

        StartCoroutine(ShowNewStatBar(0, newStatsUI));
    }

    /// <summary>
    /// Only the first bar with a matching UNIQUE_ID is hidden. It stays in mPlayerStats until
    /// HideBar finishes fading it.
    /// </summary>
    public void RemovePlayer(BaseClass playerToRemove)
    {
        for (int i = 0; i < mPlayerStats.Count; i++)
        {
            if(mPlayerStats[i].mCharacter.UNIQUE_ID == playerToRemove.UNIQUE_ID)
            {
                StartCoroutine(HideBar(mPlayerStats[i]));
                break;
            }
        }
    }

    /// <summary>
    /// With updateCurrentTeam false, all bars are destroyed and rebuilt in list order from
    /// current/max stat ratios, then revealed after delay. With true, the only action is fading out
    /// bars whose character's UNIQUE_ID is not in players.
    /// </summary>
    public void SetPlayers(IList<BaseClass> players, float delay, bool updateCurrentTeam)
    {
        if (updateCurrentTeam == false)
        {
            DestroyAllPlayerStatsObject();

            Transform statParent = GameObject.Find(mParentTransformLocation).transform;

            for (int i = 0; i < players.Count; ++i)
            {
                PlayerStatsUI statsUI = Instantiate(Loader.Instance.LoadAsset(mPrefabName), new Vector3(0, -PLAYER_STAT_BOX_SIZE * i, 0), Quaternion.identity).GetComponent<PlayerStatsUI>();
                statsUI.CurrentSlotIndex = i;
                statsUI.transform.SetParent(statParent, false);
                statsUI.SetCharacter(players[i]);
                statsUI.SetHealthPercent(((float)players[i].GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) / (float)players[i].GetMaxSubStat(CharacterEnums.CharacterSubStats.HP)));
                statsUI.SetSpiritPercent(((float)players[i].GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT) / (float)players[i].GetMaxSubStat(CharacterEnums.CharacterSubStats.SPIRIT)));
                statsUI.SetFocusPercent(((float)players[i].GetCurrentSubStat(CharacterEnums.CharacterSubStats.FOCUS) / (float)players[i].GetMaxSubStat(CharacterEnums.CharacterSubStats.FOCUS)));

                mPlayerStats.Add(statsUI);
            }

            StartCoroutine(ShowStatBars(delay));
        }
        else
        {
            // Remove any players that are not part of the new team
            for (int i = 0; i < mPlayerStats.Count; i++)
            {
                bool foundInTeam = false;
                for (int j = 0; j < players.Count; j++)
                {
                    if (mPlayerStats[i].mCharacter.UNIQUE_ID == players[j].UNIQUE_ID)
                    {
                        foundInTeam = true;
                        break;
                    }
                }

                if (foundInTeam == false)
                {
                    StartCoroutine(HideBar(mPlayerStats[i]));
                }
            }
        }
    }


    /// <summary>
    /// Fades alpha by 4 per second, about 0.25 s from 1, while drifting down 45 units per second.
    /// The bar is then removed, the list re-sorted by slot and the object destroyed. Finally the
    /// remaining bars are renumbered 0..n-1 and slid into place. Example: slots 0,1,2 with slot 1
    /// removed leave slots 0 and 1.
    /// </summary>
    private IEnumerator HideBar(PlayerStatsUI playerStat)
    {
        CanvasGroup group = playerStat.GetComponent<CanvasGroup>();
        while (group != null && group.alpha > 0)
        {
            group.alpha -= 4 * Time.deltaTime;
            playerStat.transform.localPosition += new Vector3(0, -45 * Time.deltaTime, 0);
            yield return null;
        }

        if (group != null)
        {
            group.alpha = 0;
        }

        this.mPlayerStats.Remove(playerStat);
        this.mPlayerStats = this.mPlayerStats.OrderBy(o => o.CurrentSlotIndex).ToList();
        Destroy(playerStat.gameObject);

        float curTime = 0;
        float endTime = 0.75f;

        while (true)
        {
            float curPercent = curTime / endTime;

            if (curPercent > 1)
            {
                curPercent = 1;
            }

            curTime += Time.deltaTime;

            for (int i = 0; i < mPlayerStats.Count; i++)
            {
                // Each bar is lerped from its current y toward its slot position, reaching it
                // exactly once curPercent hits 1 after 0.75s. CurrentSlotIndex is set to match
                // here.
                mPlayerStats[i].CurrentSlotIndex = i;
                mPlayerStats[i].transform.localPosition = new Vector3(mPlayerStats[i].transform.localPosition.x, Mathf.Lerp(this.mPlayerStats[i].transform.localPosition.y, -PLAYER_STAT_BOX_SIZE * i, curPercent), mPlayerStats[i].transform.localPosition.z);
            }

            // The frame where curPercent is clamped to 1 places every bar exactly, and then the
            // loop stops.
            if (curPercent == 1)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// All bars are made invisible first, then shown in order after delay. Bars with an Animator
    /// play "Show" 0.2 s apart; bars without a character stay at alpha 0.
    /// </summary>
    private IEnumerator ShowStatBars(float delay)
    {
        for (int i = 0; i < mPlayerStats.Count; i++)
        {
            mPlayerStats[i].GetComponent<CanvasGroup>().alpha = 0;
        }

        yield return new WaitForSeconds(delay);

        for (int i = 0; i < mPlayerStats.Count; i++)
        {
            if (mPlayerStats[i].mCharacter != null)
            {
                mPlayerStats[i].GetComponent<CanvasGroup>().alpha = 1;
                if (mPlayerStats[i].GetComponent<Animator>() != null)
                {
                    mPlayerStats[i].GetComponent<Animator>().Play("Show");
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }

    }

    /// <summary>
    /// Reveals a single bar added by AddPlayer; a bar with no character is left invisible and
    /// logged.
    /// </summary>
    private IEnumerator ShowNewStatBar(float delay, PlayerStatsUI statsUI)
    {
        statsUI.GetComponent<CanvasGroup>().alpha = 0;

        yield return new WaitForSeconds(delay);

        if (statsUI.mCharacter != null)
        {
            statsUI.GetComponent<CanvasGroup>().alpha = 1;
            statsUI.GetComponent<Animator>().Play("Show");
            yield return new WaitForSeconds(0.2f);
        }
        else
        {
            Debug.LogWarning("Tried to show a stats bar ui without a character!");
        }
    }

    /// <summary>
    /// Highlights only the bar whose character is the same object as player and clears the rest.
    /// </summary>
    public void SetCurrentPlayer(BaseClass player)
    {
        for (int i = 0; i < mPlayerStats.Count; i++)
        {
            if (mPlayerStats[i].mCharacter == player)
            {
                mPlayerStats[i].ShowHighlight();
            }
            else
            {
                mPlayerStats[i].HideHighlight();
            }
        }
    }

    public void ShowTargetInfo(BaseClass caster, BaseSkill skill, List<BaseClass> players)
    {
        for (int i = 0; i < mPlayerStats.Count; i++)
        {
            for (int j = 0; j < players.Count; j++)
            {
                if (mPlayerStats[i].mCharacter == players[j])
                {
                    mPlayerStats[i].ShowTargetInfo(caster, skill, mPlayerStats[i].mCharacter);
                }
            }
        }
    }

    public void HideTargetInfo()
    {
        for (int i = 0; i < mPlayerStats.Count; i++)
        {
            mPlayerStats[i].HideTargetInfo();
        }
    }

    /// <summary>
    /// Refreshes the first matching bar's three stat bars from current/max ratios, then its paper
    /// doll and injuries.
    /// </summary>
    public void UpdatePlayerInfo(BaseClass player)
    {
        for (int i = 0; i < mPlayerStats.Count; i++)
        {
            if (mPlayerStats[i].mCharacter.UNIQUE_ID == player.UNIQUE_ID)
            {
                mPlayerStats[i].SetHealthPercent(((float)player.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) / (float)player.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP)));
                mPlayerStats[i].SetSpiritPercent(((float)player.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT) / (float)player.GetMaxSubStat(CharacterEnums.CharacterSubStats.SPIRIT)));
                mPlayerStats[i].SetFocusPercent(((float)player.GetCurrentSubStat(CharacterEnums.CharacterSubStats.FOCUS) / (float)player.GetMaxSubStat(CharacterEnums.CharacterSubStats.FOCUS)));
                mPlayerStats[i].UpdatePaperDoll();
                break;
            }
        }
    }


    /// <summary>
    /// Returns null when no bar has the character's UNIQUE_ID.
    /// </summary>
    public PlayerStatsUI GetPlayerStatsUI(BaseClass player)
    {
        for (int i = 0; i < mPlayerStats.Count; i++)
        {
            if (mPlayerStats[i].mCharacter.UNIQUE_ID == player.UNIQUE_ID)
            {
                return mPlayerStats[i];
            }
        }

        return null;
    }
}
