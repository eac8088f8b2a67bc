/*
 * Lowers one resist type by a fixed amount and adds extra damage mitigation whenever its owner
 * takes damage.
 */
using UnityEngine;

public class DebuffResist : DebuffBase
{
    protected int mResistAmount;
    private ResistType mResist;

    public DebuffResist(BaseClass character, BaseClass secondaryCharacter, int roundsToLast)
        : base(character, secondaryCharacter, roundsToLast, ResistType.NONE) {
        mResourceIcon = "genericDebuff";
        mName = "Debuff Resist";

        // Subscribed for the debuff's lifetime; Shutdown removes the handler.
        EventManager.Instance.OnBaseClassTakeDamageEvent += OnDamage;
    }

    public override void Shutdown() {
        EventManager.Instance.OnBaseClassTakeDamageEvent -= OnDamage;

        base.Shutdown();
    }

    public void OnDamage(BaseClass target, BaseSkill skill, float amount) {
        // The event fires for damage to any fighter, so only this debuff's owner is affected.
        if (target == mCharacter) {
            // Adds 1.2 times the damage taken to the static BaseClass.DmgMitigation, so a
            // 10-damage hit adds 12.
            BaseClass.DmgMitigation += amount * 1.2f;
        }
    }

    public void SetResistType( ResistType resist, int amount ) {
        // Stores the amount as negative; a 5 passed in becomes -5.
        if(amount > 0) {
            Debug.Log("Tried to set a resist debuff by a positive number. But its ok we multiplied the number by -1 to fix it!");
            amount *= -1;
        }

        mName = resist + " Resist Debuff";
        mResist = resist;
        mResistAmount = amount;
    }

    public int ResistAmount {
        get { return mResistAmount; }
        set { mResistAmount = value; }
    }

    public override string Description {
        get {
            // Negates the stored amount back for display, so -5 reads as "... resist minus 5".
            return mResist.ToString() + " resist minus " + mResistAmount * -1;
        }
    }
}
