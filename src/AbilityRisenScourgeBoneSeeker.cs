/*
 * Throws a spinning bone projectile along a line to the north-east or west of the caster.
 * GetTargettableCells offers the attackable cells up to three steps in those two directions, and
 * GetTargettedCells picks the direction from the side the target is on. DealDamage starts a
 * coroutine that tweens the prefab from the caster to the unit on the targeted cell. The coroutine
 * then rolls block, dodge and crit, applies crushing damage, signals the caster's animation as
 * complete and destroys the projectile.
 */
using System.Collections;
using System.Collections.Generic;
using TinyTween;
using UnityEngine;



public class AbilityRisenScourgeBoneSeeker : BaseSkill
{
    /// <summary>
    /// True when the target lies left of the caster. It selects the west line in GetTargettedCells
    /// and mirrors the projectile in DoAnim.
    /// </summary>
    bool FlipHoriz;
    public AbilityRisenScourgeBoneSeeker(BaseClass c)
        : base(c)
    {
        Name = "BoneSeeker";
        Description = string.Empty;

        CanTargetAlly = false;
        mDefaultTargetEnemy = true;
        CanTargetEmptyCell = false;
        RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;

        mDamageType = DamageType.CRUSHING;
        mDamageStrength = 1f;

        CurrentSkillTypeClassification = SkillTypeClassification.RANGE_DMG;
        mResourceSkillAnimation = "Attack2";
        mRange = 15;

        StatXP = CharacterEnums.CharacterStats.STR;


    }

    IEnumerator DoAnim(BaseClass target)
    {
        FlipHoriz = target.StageObject.transform.position.x < mLastUser.StageObject.transform.position.x;
        float scaleX = (FlipHoriz) ? -1 : 1;
        GameObject effect = Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Enemies/BoneSeeker/BoneSeeker.prefab"), mLastUser.StageObject.transform.position, Quaternion.identity);
        effect.transform.localScale = new Vector3(scaleX, 1f, 1f);
        effect.transform.GetComponentInChildren<AnimCallbackHelper>().SoundEffect = FModEvents.SpinningWeapon;

        Vector2Tween tween = new Vector2Tween();
        // Flight time grows with distance: two points 400 units apart give a modifier of 4 and a
        // 0.3 s tween.
        var distanceMod = (Vector2.Distance(effect.transform.position, target.StageObject.transform.position) / 100f);
        tween.Start(effect.transform.position, target.StageObject.transform.position, 0.075f * distanceMod, ScaleFuncs.Linear);


        while (tween.State == TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            Vector2 newPos = tween.CurrentValue;
            // Only x and y come from the tween, and z keeps the projectile's own depth.
            effect.transform.position = new Vector3(newPos.x, newPos.y, effect.transform.position.z);
            yield return null;
        }
        if (!CheckForBlockOrDodge(target))
        {
            float meleeDamageAmount = GetDamageAmount(mLastUser, mDamageStrength, CharacterEnums.CharacterStats.STR);
            bool wasCrit = false;
            if (_CheckForCrit(mLastUser, target))
            {
                wasCrit = true;
                meleeDamageAmount = GetCritDamageAmount(meleeDamageAmount);
            }

            target.TakeDamage(this, DamageType.CRUSHING, meleeDamageAmount, mLastUser, wasCrit);
            FModSounds.Instance.PlayOneShot(FModEvents.BluntImpact);
        }

        // Animation completion and cleanup run whether or not the hit landed, so a blocked or
        // dodged throw still completes the caster's animation.
        mLastUser.StageObject.GetComponentInChildren<CharacterAnimationHandler>().OnAnimComplete();
        Object.Destroy(effect);

    }

    protected override void DealDamage(float attackStrength)
    {
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);
        if (unit != null)
        {
            // Damage goes only to the unit on the last targeted cell, and an empty target cell
            // starts no projectile.
            SystemsManager.Instance.StartChildCoroutine(DoAnim(unit.CharacterClass));
        }
    }

    public override List<Cell> GetTargettableCells(Unit unit)
    {
        List<Cell> cellsToExclude = new List<Cell>();

        Cell nextCell = mLastUser.StageObject.Cell;

        // Walks at most three cells. The walk stops at the grid edge, and cells that are not
        // attackable are skipped without ending it.
        for (int i = 0; i < 3; ++i)
        {
            nextCell = nextCell.GetCelInDirection(HexDirection.NE);
            if (nextCell == null)
            {
                break;
            }

            if (CellGrid.IsAttackableCell(nextCell))
            {
                cellsToExclude.Add(nextCell);
            }
        }


        nextCell = mLastUser.StageObject.Cell;

        for (int i = 0; i < 3; ++i)
        {
            nextCell = nextCell.GetCelInDirection(HexDirection.W);
            if (nextCell == null)
            {
                break;
            }

            if (CellGrid.IsAttackableCell(nextCell))
            {
                cellsToExclude.Add(nextCell);
            }
        }

        return cellsToExclude;
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
    {
        FlipHoriz = castingCell.transform.position.x > targetCell.transform.position.x;
        // CanTargetEmptyCell is raised only for this call so the direction search can count empty
        // cells, then lowered back to its constructor value.
        CanTargetEmptyCell = true;
        List<Cell> cells = GetCellsInDirectionFromStart(castingCell, FlipHoriz ? HexDirection.W : HexDirection.NE, 3, true, true);

        CanTargetEmptyCell = false;
        return cells;
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
		FModSounds.Instance.PlayOneShot(FModEvents.RisenScourgeBoneSeeker);
    }
}
