using System.Collections;
using UnityEngine;

/// <summary>
/// Taskbar-only skill: selecting it tries the undo at once instead of going through cell targeting.
/// </summary>
public class UndoMoveSkill : PlayerSkill {
	#region constructor
	public UndoMoveSkill(BaseClass c) : base(c) {
		Name = "Undo Movement";
		mResourceSkillIcon = string.Empty;
		Description = "Undo your last movement if possible. Cannot be used if you have triggered any hazards or taken damage.";
		mDefaultTargetEnemy = false;
		CanBeDisabled = false;

		mDamageType = DamageType.NONE;
		mDamageStrength = 0;
		mStatEffect = -1;
		mStatEffectNumRounds = 0;
		mNumRoundsToChangeHP = 0;
		mHPChangePerRound = 0;
		mFocusCost = FocusCostAmount[0];
		mCooldownRounds = 0;
		mResourceSkillAnimation = "Attack1";
		CanTargetEmptyCell = false;
		ForUseOnAlly = true;
		CanTargetSelf = false;
		mRange = 0;
		mToolTipInfo.name = Name;
		mToolTipInfo.minimalDetails = true;

		// settings set to false so that miss/crit won't show up in min dets when hovering over this ability 
		CanBeRedirected = false;
		CurrentSkillTypeClassification = SkillTypeClassification.NONE;
	}

	#endregion

	public override bool OnSelectedOnTaskBar(BaseClass user) {
		base.OnSelectedOnTaskBar(user);

		SystemsManager.Instance.StartChildCoroutine(TryUndo(user));

		// Returning true here, unlike UseItemSkill, which returns false.
		return true;
	}

	private IEnumerator TryUndo(BaseClass user) {
		// yield one to remove weirdness
		yield return null;

		user.StageObject.AttemptUndoMovement();
		// Undone or not, the fighter chooses again.
		if (CombatEngineTIO.Instance.QueuedAbility == this) CombatEngineTIO.Instance.CancelAbility();
	}

	/// <summary>
	/// Deliberately empty; all work is done from OnSelectedOnTaskBar.
	/// </summary>
	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength) { }
}
