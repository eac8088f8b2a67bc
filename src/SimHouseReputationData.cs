/*
 * Tracks how one ruling house regards another as a list of opinion modifiers whose current values
 * add up to a reputation score, which is then banded into a relationship status. Modifiers are
 * added with at most one per type. UpdateLogic ages them each tick, and when a governance or
 * diplomacy modifier expires it is replaced by a fresh one whose value comes from the judged
 * ruler's stats. Plot resolution and other callers reach these objects through
 * SimHouseDataManager's registry, keyed by the two houses' IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class SimHouseReputationData
{
    /// <summary>
    /// Us holds the opinion and Them is the house being judged; Them's ruler stats feed the renewed
    /// governance and diplomacy values.
    /// </summary>
    public SimRulingHouse Us;
    public SimRulingHouse Them;

    /// <summary>
    /// Additions go through AddOpinionMod, which drops an existing modifier of the same type first,
    /// so the list holds at most one per type.
    /// </summary>
    private List<OpinionModifier> OpinionMods = new List<OpinionModifier>();

    public SimHouseReputationData() {}

    public bool HasOpinion(OpinionModifierEnum op)
    {
        return OpinionMods.Find(o => o.Data.Type == op) != null;
    }

    public List<OpinionModifier> GetOpinionIfExists(OpinionModifierEnum op)
    {
        return OpinionMods.FindAll(o => o.Data.Type == op);
    }

    public OpinionModifier AddOpinionMod(OpinionModifierEnum mod)
    {
        return AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[mod], true, false);
    }

    public OpinionModifier AddOpinionMod(OpinionModifierEnum mod, bool exclusive, bool dontUpdateUnlessNew)
    {
        return AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[mod], exclusive, dontUpdateUnlessNew);
    }

    public OpinionModifier AddOpinionMod(OpinionModifierEnum mod, bool exclusive)
    {
        return AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[mod], exclusive, false);
    }

    public OpinionModifier AddOpinionMod(OpinionModifierData mod)
    {
        return AddOpinionMod(mod, true, false);
    }

    public OpinionModifier AddOpinionMod(OpinionModifierData mod, bool exclusive, bool dontUpdateUnlessNew)
    {
        OpinionModifier m = new OpinionModifier(mod);

        // The match is on type only. When dontUpdateUnlessNew is set, the old instance is returned
        // untouched. Otherwise it is swapped for the new instance built above, so its value and
        // timer start over.
        OpinionModifier duplicateMod = this.OpinionMods.Find(f => f.Data.Type == mod.Type); 
        if (duplicateMod != null)
        {
            if (dontUpdateUnlessNew)
                return duplicateMod;
            this.OpinionMods.Remove(duplicateMod);
        }

        this.OpinionMods.Add(m);
        return m;
    }

    public List<OpinionModifier> GetAllOpinions()
    {
        // Returns a copy, so callers can loop over it while modifiers are added or removed here.
        return new List<OpinionModifier>(this.OpinionMods);
    }

    public void UpdateLogic()
    {
        for (int i = 0; i < this.OpinionMods.Count; i++)
        {
            // A true result marks the modifier as expired. After removal the index is stepped back
            // so the element that shifts into slot i is not skipped.
            if (OpinionMods[i].UpdateLogic())
            {
                OpinionModifier expired = OpinionMods[i];
                switch (expired.Data.Type)
                {
                    case OpinionModifierEnum.GovernanceOpinion: {
                            OpinionModifierData data = DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.GovernanceOpinion];
                            // Goes through the registry for this house pair rather than this list.
                            // When that entry is this object, the add finds the expired modifier
                            // by type and replaces it, and the new one is appended after the
                            // loop's current position.
                            OpinionModifier um = SimHouseDataManager.Instance.HouseRep[this.Us.UNIQUE_ID][this.Them.UNIQUE_ID].AddOpinionMod(data);
                            // The stored value divides the judged ruler's stat by the modifier's
                            // starting value; for example, governance 12 over a starting value of
                            // 4 gives 3.
                            um.CurrentValue = this.Them.PersonInCharge.Stats.Governance / um.CurrentValue;
                            break;
                        }
                    case OpinionModifierEnum.DiplomacyOpinion: {
                            OpinionModifierData data = DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DiplomacyOpinion];
                            OpinionModifier um = SimHouseDataManager.Instance.HouseRep[this.Us.UNIQUE_ID][this.Them.UNIQUE_ID].AddOpinionMod(data);
                            um.CurrentValue = this.Them.PersonInCharge.Stats.Diplomacy / um.CurrentValue;
                            break;
                        }
                }

                OpinionMods.Remove(expired);
                i--;
            }
        }
    }

    public void RemoveAllOpinions()
    {
        // Assigns a new empty list rather than clearing the old one, so copies handed out earlier
        // keep their contents.
        OpinionMods = new List<OpinionModifier>();
    }

    public void RemoveOpinionsByType(OpinionModifierEnum type)
    {
        RemoveOpinionsByType(new OpinionModifierEnum[] { type });
    }

    public void RemoveOpinionsByType(params OpinionModifierEnum[] types)
    {
        // Drops every modifier whose type appears in the array; an empty array removes nothing.
        OpinionMods.RemoveAll(o => types.Contains(o.Data.Type));
        for (int i = 0; i < OpinionMods.Count; i++)
        {
            if (types.Contains(OpinionMods[i].Data.Type))
            {
                OpinionMods[i] = null;
                OpinionMods.RemoveAt(i--);
            }
        }
    }

    public float Rep
    {
        get
        {
            // With no modifiers the sum is 0, which bands as NEUTRAL.
            return OpinionMods.Sum(o => o.CurrentValue);
        }
    }

    public HouseRelationship GetRelationshipStatus()
    {
        // Bands use strict greater-than. A score of exactly 80 is FRIENDLY, 20 is NEUTRAL, -20 is
        // UNFRIENDLY, and -80 or lower is SEETHING_HATRED.
        float rep = this.Rep;
        if (rep > 80)
        {
            return HouseRelationship.GREAT_FRIENDS;
        }
        else if (rep > 20)
        {
            return HouseRelationship.FRIENDLY;
        }
        else if (rep > -20)
        {
            return HouseRelationship.NEUTRAL;
        }
        else if (rep > -80)
        {
            return HouseRelationship.UNFRIENDLY;
        }
        else
        {
            return HouseRelationship.SEETHING_HATRED;
        }
    }
}
