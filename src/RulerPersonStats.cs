/*
 * Holds a ruler's five attributes and their traits. Each attribute getter returns a base value
 * plus the sum of every AttributeMod of that attribute type, recomputed on each read. The
 * constructor randomizes the bases and then draws traits per category in the order Personality,
 * Abilities, Health. Each accepted trait adds its AttributeMods to the shared list. Because of
 * this order, conflicts with traits drawn earlier can block traits in later categories.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RulerPersonStats
{
    private float _diplomacy;
    private float _governance;
    private float _warfare;
    private float _scheming;
    private float _devotion;
    public List<AttributeMod> AttributeMods = new List<AttributeMod>();
    private readonly Dictionary<RulerTraitsEnum, RulerTraits> _Traits = new Dictionary<RulerTraitsEnum, RulerTraits>();
    private ShortGuid HouseId;

    public RulerPersonStats(ShortGuid houseId)
    {
        HouseId = houseId;
        // The integer Random.Range excludes its upper bound, so each base value is a whole number
        // from 0 to 99. Trait mods are added afterwards and stay separate from the base.
        this.Diplomacy = UnityEngine.Random.Range(0, 100);
        this.Scheming = UnityEngine.Random.Range(0, 100);
        this.Devotion = UnityEngine.Random.Range(0, 100);
        this.Warfare = UnityEngine.Random.Range(0, 100);
        this.Governance = UnityEngine.Random.Range(0, 100);

       SetupTraits(RulerTraitCategory.Personality);
       SetupTraits(RulerTraitCategory.Abilities);
       SetupTraits(RulerTraitCategory.Health);
    }

    public float Diplomacy
    {
        get
        {
            return _diplomacy + AttributeMods.Where(a => a.Type == RulerAttribute.Diplomacy).Sum(a => a.Value);
        }
        set
        {
            _diplomacy = value;
        }
    }
    public float Governance
    {
        get
        {
            return _governance + AttributeMods.Where(a => a.Type == RulerAttribute.Governance).Sum(a => a.Value);
        }
        set
        {
            _governance = value;
        }
    }
    public float Warfare
    {
        get
        {
            return _warfare + AttributeMods.Where(a => a.Type == RulerAttribute.Warfare).Sum(a => a.Value);
        }
        set
        {
            _warfare = value;
        }
    }
    public float Scheming
    {
        get
        {
            return _scheming + AttributeMods.Where(a => a.Type == RulerAttribute.Scheming).Sum(a => a.Value);
        }
        set
        {
            _scheming = value;
        }
    }
    public float Devotion
    {
        get
        {
            return _devotion + AttributeMods.Where(a => a.Type == RulerAttribute.Devotion).Sum(a => a.Value);
        }
        set
        {
            _devotion = value;
        }
    }

    public IDictionary<RulerTraitsEnum, RulerTraits> Traits
    {
        get
        {
            return _Traits;
        }
    }

    /// <summary>
    /// The category's trait list must be non-empty whenever at least one draw happens, because a
    /// draw indexes element 0 of it.
    /// </summary>
    private void SetupTraits(RulerTraitCategory category)
    {
        int traitsToHave = 0;
        List<RulerTraits> traitsInCategory = PopulationManager.Instance.TraitsByCategory[category];

        switch (category)
        {
            case RulerTraitCategory.Personality:
                // Personality makes 2 or 3 draws.
                traitsToHave = UnityEngine.Random.Range(2, 4);
                break;
            case RulerTraitCategory.Abilities:
                // Range(0, 4) - 2 clamped at zero yields 0, 0, 0 or 1, so there is one Abilities
                // draw with a 1 in 4 chance.
                traitsToHave = Mathf.Max(0, UnityEngine.Random.Range(0, 4) - 2);
                break;
            case RulerTraitCategory.Health:
                // Range(0, 5) - 3 clamped yields 1 only when 4 is rolled, so there is one Health
                // draw with a 1 in 5 chance.
                traitsToHave = Mathf.Max(0, UnityEngine.Random.Range(0, 5) - 3);
                break;
        }

        //randomize persons traits
        for (int i = 0; i < traitsToHave; i++)
        {
            // The same trait can be drawn twice; a repeat draw is skipped below so its mods are
            // added only once.
            RulerTraits trait = traitsInCategory[UnityEngine.Random.Range(0, traitsInCategory.Count)];

            bool hasNoConflictingTraits = true;
            for (int k = 0; k < trait.ConflictingTraitEnums.Count; k++)
            {
                if (_Traits.ContainsKey(trait.ConflictingTraitEnums[k]))
                {
                    hasNoConflictingTraits = false;
                    break;
                }
            }

            // Rejected draws are not retried, so a conflict or a repeat lowers the final trait
            // count.
            if (hasNoConflictingTraits && !_Traits.ContainsKey(trait.Type))
            {
                // The trait's own mod objects are added to the list. This list is shared with the
                // trait definition rather than copied.
                this.AttributeMods.AddRange(trait.AttributeMods);
                _Traits[trait.Type] = trait;
            }
        }
    }
}
