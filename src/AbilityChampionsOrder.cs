/*
 * Gives the targeted ally 10 spirit and 1 focus, puts them at the front of the combat turn order,
 * and plays the same effect on the target's cell and on the caster's cell. DoSkill runs the base
 * skill and queues DoAnimation; PrepareDamage applies these effects and, one second later, calls
 * CheckIfDone.
 */
using System.Collections;
using UnityEngine;

public class AbilityChampionsOrder : PlayerSkill
{
    public AbilityChampionsOrder(BaseClass c) : base(c)
    {
        UpgradeData.SetMaxUses(3);
        IdName = "ChampionsOrder";
        Name = "Champions Order";
        mResourceSkillIcon = "ChampionsOrder";
        Description = "Ends her turn and passes it to an ally, allowing them to act next.";
        mDefaultTargetEnemy = false;
        mDamageType = DamageType.HOLY;
        mDamageStrength = 0f;
        mFocusCost = BaseSkill.FocusCostAmount[1];
        mResourceSkillAnimation = "Attack4";
        StatXP = CharacterEnums.CharacterStats.CHA;
        ForUseOnAlly = true;
        mRange = 2;
        CanWeCrit = false;
        mToolTipInfo.name = Name;
        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.range = "2";
        mToolTipInfo.castTimeInfo = "Instant";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
    }

    public override void PrepareDamage()
    {
        GameObject gameObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Valkyrie/ChampionsOrder/ChampionsOrder.prefab"), mLastTarget.Cell.transform.position, Quaternion.identity);
        gameObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Valkyrie/ChampionsOrder/ChampionsOrder.prefab"), mLastUser.StageObject.CharacterUnit.Cell.transform.position, Quaternion.identity);
        mLastTarget.CharacterClass.ModifySpirit(10);
        mLastTarget.CharacterClass.ModifyFocus(1);
        // Setting the engine's ForceToFrontOfOrder field to the target is the only step here that
        // moves this ally ahead in the turn order.
        CombatEngineTIO.Instance.ForceToFrontOfOrder = mLastTarget.CharacterClass;
        SystemsManager.Instance.StartChildCoroutine(DelayEndOfTurn());
    }

    private IEnumerator DelayEndOfTurn()
    {
        // The one-second wait lets both effects and the resource changes show before CheckIfDone
        // runs.
        yield return new WaitForSeconds(1f);
        CheckIfDone();
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        // DoAnimation is queued through SystemsManager rather than called directly, the same
        // delayed path the other skills here use.
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation");
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieChampionsOrder , mLastUser.StageObject.transform.position);
    }
}
