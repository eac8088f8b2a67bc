/*
 * Models one battle for a city inside a war, from creation until its outcome is applied. Awake
 * stamps the start day and styles the LineRenderer, and Update redraws the debug battle line each
 * frame. EndBattle is where the outcome is written back: it works out whether the war's attacking
 * side won, moves warscore and logs the result. On an away-team win it transfers the city,
 * relocating or clearing the defender's seat or ending the war, and it finally asks the war to
 * check whether it is over.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;
using TMPro;

public class BattleObject : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public CityStageObject BattleArea;
    public SimRulingHouse AttackingHouseLeader;
    public int StartDate;
    public int EndDate;
    public BattleResult Result;
    public WarObject War;
    private WorldMap Map;
    private float mLengthOfBattle;
    public float LengthOfBattle
    {
        get
        {
            return mLengthOfBattle;
        }
        set
        {
            // Assigning a length also resets the remaining days to the same value, so each
            // assignment restarts the countdown; e.g. setting 5 leaves NumDaysOfBattleLeft at 5.
            NumDaysOfBattleLeft = mLengthOfBattle = value;
        }
    }
    public List<MilitaryUnit> HomeTroops = new List<MilitaryUnit>();
    public List<MilitaryUnit> AwayTroops = new List<MilitaryUnit>();
    public float NumDaysOfBattleLeft;
    public float NumHomeTeamCasualties;
    public float NumAwayTeamCasualties;
    public LineRenderer Line;
    private TextMeshPro mOverheadText;
    private int lastDayChecked;

    public void Awake()
    {
        // Awake needs a scene object tagged WorldMap that carries a WorldMap component; StartDate
        // is the world day when the component wakes.
        Map = GameObject.FindGameObjectWithTag("WorldMap").GetComponent<WorldMap>();
        StartDate = WorldInfo.Instance.CurrentDaySinceStartOfTime;

        Line = GetComponent<LineRenderer>();
        Line.startColor = Color.red;
        Line.endColor = Line.startColor;
        Line.startWidth = 4f;
        Line.endWidth = 4f;
    }

    public void ShowBattleLines()
    {
        // If any condition fails, the else branch sets zero positions so no line is drawn.
        if (RealmSimManager.DEBUG_DRAW_BATTLE_LINES && AwayTroops.Count > 0 && AttackingHouseLeader.Faction.Liege.Seat != null)
        {
            Vector3 attackingHouseLeaderPosition = Map.CityNodes[AttackingHouseLeader.Faction.Liege.Seat.CityName].transform.position;
            Vector3 battlePosition = BattleArea.transform.position;
                 
            Line.positionCount = 4;
            // The four points make one polyline, out from this object to the attacking liege's
            // seat, back, then out to the battle city, which gives two spokes from this object.
            Line.SetPositions(new Vector3[] { this.transform.position, attackingHouseLeaderPosition, this.transform.position, battlePosition });
        }
        else
        {
            Line.positionCount = 0;
        }
    }

    public void Update()
    {
        ShowBattleLines();
    }

    public void EndBattle(BattleResult result)
    {
        Result = result;
        EndDate = WorldInfo.Instance.CurrentDaySinceStartOfTime;

        bool attackerWon ;
        
        // The home team is the city's current ruler, so the attacking side won when that ruler is
        // on the attacker side and home won, or is not on it and away won; e.g. a defending ruler
        // beaten by the away team gives true.
        if((War.AttackerSide.Contains(BattleArea.Data.Ruler) && result == BattleResult.HOME_TEAM_WIN) ||
            (!War.AttackerSide.Contains(BattleArea.Data.Ruler) && result == BattleResult.AWAY_TEAM_WIN))
        {
            attackerWon = true;
        }
        else
        {
            attackerWon = false;
        }

        // Only a claim whose area is this city counts; when one is found the list has at least one
        // entry, so the divisor below is never zero.
        SimClaimToLand data = War.ClaimsUsedForWar.FirstOrDefault(d => d.ClaimedArea == BattleArea.Data);
        if(data != null)
        {
            // The claimed-area worth is split evenly across all the war's claims; e.g. a worth of
            // 30 with 3 claims moves warscore by 10 toward the winner.
            War.ModifyWarscore(attackerWon, (RealmSimManager.Instance.Variables.Data.ClaimedAreaScoreTotalWorth / War.ClaimsUsedForWar.Count));
        }

        // This fixed battle change is applied on top, whether or not the city was claimed.
        War.ModifyWarscore(attackerWon, RealmSimManager.Instance.Variables.Data.WarScoreChangeFromBattle);

        RealmSimManager.Instance.AddLogText("Battle for " + BattleArea.Data.CityName + " has ended! Result = " + Result.ToString());

        // Only AWAY_TEAM_WIN changes who owns the city; every other result leaves ownership as it
        // was.
        switch (Result)
        {
            case BattleResult.AWAY_TEAM_WIN:
                {
                    //If the city being attacked is the Ruler's Capital we need to figure out a new capital.
                    if(BattleArea.Data.Ruler.Seat == BattleArea.Data)
                    {
                        CityDetails city = null;
                        // Because of the city == null test, the first eligible holding is picked
                        // even when its military is zero.
                        float highestMilitary = 0;

                        // The remaining holding with the highest military is chosen, skipping the
                        // captured city. With no other holding, city stays null and the last-city
                        // branch runs.
                        for (int i = 0; i < BattleArea.Data.Ruler.Holdings.Count; i++)
                        {
                            if (BattleArea.Data.Ruler.Holdings[i] != BattleArea.Data && (city == null || highestMilitary < BattleArea.Data.Ruler.Holdings[i].Military.ResourceCur))
                            {
                                highestMilitary = BattleArea.Data.Ruler.Holdings[i].Military.ResourceCur;
                                city = BattleArea.Data.Ruler.Holdings[i];
                            }
                        }

                        if(city != null)
                        {
                            BattleArea.Data.Ruler.SetSeat(city);
                            // The new seat leaves the holdings (a seat is kept apart from them);
                            // the captured city is handed to the attacker.
                            BattleArea.Data.Ruler.RemoveHolding(city);
                            BattleArea.Data.Ruler = AttackingHouseLeader;
                            AttackingHouseLeader.AddHolding(BattleArea.Data);
                        }
                        else
                        {                           
                            //Last city of the this ruler has been lost.
                            //If this ruler is NOT the Liege, then they are free to revolt.
                            if(!BattleArea.Data.Ruler.IsFactionLeader)
                            {
                                //Free to revolt
                                BattleArea.Data.Ruler.Faction.OnVassalExit(BattleArea.Data.Ruler, false);
                            }
                            else
                            {
                                //The Leader's last city has been lost. War should be over
                                WarResult warResult = attackerWon ? WarResult.ATTACKER_WIN : WarResult.DEFENDER_WIN;
                                // The war is ended before the seat is cleared and the city
                                // reassigned.
                                War.EndWar(warResult, true);

                                BattleArea.Data.Ruler.SetSeat(null);                                
                            }

                            BattleArea.Data.Ruler = AttackingHouseLeader;
                            BattleArea.Data.Ruler.AddHolding(BattleArea.Data);
                        }
                    }
                    else
                    {
                        //Otherwise, just take over this city
                        BattleArea.Data.Ruler.RemoveHolding(BattleArea.Data);
                        BattleArea.Data.Ruler = War.Attacker;
                        War.Attacker.AddHolding(BattleArea.Data);
                    }
                    
                }
                break;
            default:
                break;
        }

        // This is skipped when the war already has a result, such as after EndWar above, or when
        // the battle ended because the war did.
        if (War.Result == WarResult.UNKNOWN && Result != BattleResult.WAR_ENDED)
        {
            War.CheckForEndOfWar();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Entering and leaving both only remove any overhead text.
        DestroyOverheadText();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        DestroyOverheadText();
    }

    public void DestroyOverheadText()
    {
        if(mOverheadText != null)
        {
            UnityEngine.Object.Destroy(mOverheadText.gameObject);
            // Clearing the field makes later calls do nothing.
            mOverheadText = null;
        }
    }
}
