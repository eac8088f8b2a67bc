/*
 * Removes the caster from the grid, blinds adjacent good-guy units, and brings the caster back at
 * the start of its next turn. DealDamage subscribes OnNextTurn to the turn-start event, frees and
 * unmarks the caster's cell, and remembers that cell in OldCell. OnNextTurn picks a free cell
 * beside the most hated hero within range of OldCell. Failing that, it falls back to OldCell and
 * its surroundings, then places the caster there. OnCasterDeath detaches the handler if the caster
 * dies while hidden.
 */
using UnityEngine;
using System.Linq;



public class AbilityBackstabberVanish : BaseSkill
{
    /// <summary>
    /// The cell the caster left. It is null from DoSkill until DealDamage runs, which is how
    /// OnCasterDeath tells whether OnNextTurn was subscribed. OnNextTurn may replace it while
    /// searching for a fallback cell.
    /// </summary>
    Cell OldCell;
    public AbilityBackstabberVanish(BaseClass c)
        : base(c)
    {
        Name = "Vanish";
        mResourceSkillIcon = string.Empty;

        Description = " ";
        mDefaultTargetEnemy = true;
        CanWeCrit = false;
        mDamageType = DamageType.NONE;

        mFocusCost = FocusCostAmount[1];
        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack1";
        ExtraRowsEffected = 0;
        ExtraColsEffected = 0;
        CurrentSkillTypeClassification = SkillTypeClassification.BUFF_SELF;

        mRange = 3;
        StatXP = CharacterEnums.CharacterStats.DEX;

        mToolTipInfo.name = Name;

    }

    protected override void DealDamage(float attackStrength)
    {
        EventManager.Instance.OnStartCombatTurnEvent += OnNextTurn;

        foreach (var n in mLastUser.StageObject.Cell.GetNeighbours())
        {
            var hero = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(n);
            if(hero != null)
            {
                if(hero.CharacterClass.IsGoodGuy)
                {
                    var enemy = hero.CharacterClass;
                    DebuffBlind de = new DebuffBlind(enemy, mLastUser, 1);
                    enemy.AddDebuff(de);
                }
            }
        }
        OldCell = mLastUser.StageObject.Cell;

        mLastUser.RemoveDebuffByType(ResistType.FLANKED);
        mLastUser.StageObject.IsFlanked = false;

        // Freeing the cell, clearing the reference and parking the transform far off the grid
        // leave the spot open to other units while the caster is gone.
        mLastUser.StageObject.Cell.IsTaken = false;
        mLastUser.StageObject.Cell = null;
        mLastUser.StageObject.transform.position = new Vector3(-99999, -99999, -99999);
        OldCell.MarkAsTurnover();
        OldCell.UnMark();
    }

    void OnNextTurn(BaseClass character)
    {
        // The event fires for every character's turn, and only the caster's own turn ends the
        // vanish and removes the handler.
        if(character == mLastUser)
        {
            EventManager.Instance.OnStartCombatTurnEvent -= OnNextTurn;
            BaseClass target = null;
            var targets = PartyManager.Instance.GetCurrentAlivePartySortedByMostHated((mLastUser as BaseEnemy));
            Cell destination = null;
            for (int i = 0; i < targets.Count; ++i)
            {
                if (destination != null)
                {
                    break;
                }

                // Heroes are tried in hate order, and the first one with a free valid neighbour
                // wins. For example, with mRange 3 a hero three hexes from OldCell qualifies, and
                // one four hexes away is skipped.
                if (OldCell.GetDistance(targets[i].StageObject.Cell) <= mRange)
                {
                    var neighbours = targets[i].StageObject.Cell.GetNeighbours(true);
                    foreach (var n in neighbours)
                    {
                        if (!n.IsTaken && n.ValidHexInCombat)
                        {
                            target = targets[i];
                            destination = n;
                            break;
                        }
                    }
                }
                
            }

            var landedBesideHero = destination != null;

            // Fallback: take OldCell if it is still free, or else a free valid neighbour of it. If
            // there is none, OldCell moves to a random valid neighbour and the search repeats from
            // there.
            while(destination == null)
            {
                if(OldCell.IsTaken == false)
                {
                    destination = OldCell;
                }
                else
                {
                    var neighbours = OldCell.GetNeighbours(true);
                    foreach (var n in neighbours)
                    {
                        if (!n.IsTaken && n.ValidHexInCombat)
                        {
                            destination = n;
                            break;
                        }
                    }

                    if(destination == null)
                    {
                        var validNeighbours = neighbours.Where(x => x.ValidHexInCombat).ToList();
                        OldCell = validNeighbours[Random.Range(0, validNeighbours.Count)];
                    }
                }
            }

            if(destination == null)
            {
                Debug.LogWarning("Somehow we vanish and tried to return but couldn't find a valid cell!");
            }

            mLastUser.StageObject.Cell = destination;
            mLastUser.StageObject.Cell.IsTaken = true;
            // Only the fallback path reveals the caster here. When the caster lands beside a hero,
            // ShowHim is not called, and Puncture's coroutine reveals a caster whose HasVanished
            // is set.
            if(!landedBesideHero)
                (mLastUser as OutlawBackstabber).ShowHim();
        }
    }

    public override void OnCasterDeath()
    {
        if(OldCell != null)
        {
            EventManager.Instance.OnStartCombatTurnEvent -= OnNextTurn;
        }

        base.OnCasterDeath();
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        OldCell = null;
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
		FModSounds.Instance.PlayOneShot(FModEvents.VanishOut, mLastUser.StageObject.transform.position);
    }
}
