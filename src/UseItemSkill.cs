/*
 * Turns item use into a targeted skill in three steps. Selecting it switches the grid to wait for
 * input and opens the inventory. OnItemSelect stores the chosen item and puts the grid into
 * ability-selected state for targeting. DoSkill then consumes the item on the targeted unit and
 * advances the turn.
 */
using UnityEngine;

public class UseItemSkill : PlayerSkill {
	#region constructor
	public UseItemSkill(BaseClass c) : base(c) {
		Name = "Use Item";
		IdName = "UseItem";
		mResourceSkillIcon = string.Empty;
		Description = "Use an item from your bag. This will end your turn.";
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
		CanTargetSelf = true;
		mRange = 1;
		mToolTipInfo.name = Name;
		mToolTipInfo.minimalDetails = true;

		// settings set to false so that miss/crit won't show up in min dets when hovering over this ability 
		CanBeRedirected = false;
		CurrentSkillTypeClassification = SkillTypeClassification.NONE;
	}
	#endregion

	/// <summary>
	/// Set by OnItemSelect and read by DoSkill, so an item must be chosen before the skill runs.
	/// </summary>
	private Item itemToUse;

	public override bool OnSelectedOnTaskBar(BaseClass user) {
		base.OnSelectedOnTaskBar(user);

		CombatEngineTIO.Instance.CellGrid.CellGridState = new CellGridStateWaitingForInput(CombatEngineTIO.Instance.CellGrid, mLastUser.StageObject.CharacterUnit);

		PlayerInventory.Instance.OpenInventory();
		return false;
	}

	public void OnItemSelect(Item item) {
		itemToUse = item;

		CombatEngineTIO.Instance.CellGrid.CellGridState = new CellGridStateAbilitySelected(
			CombatEngineTIO.Instance.CellGrid, mLastUser.StageObject.CharacterUnit, this);
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength) {
		// The cell must hold a unit, because its character is read directly; the turn then moves
		// on.
		GuildManager.Instance.OnConsumeItem(itemToUse, CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell).CharacterClass);
			
		CombatEngineTIO.Instance.GoToNextTurn();
	}
}
