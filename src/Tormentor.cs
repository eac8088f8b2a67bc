/*
 * A demon melee enemy with five skills keyed by id: spillingBlood, terribleSickness, bloodMagic,
 * and the channelling and respite pair. The IsCharging flag links that pair: channelling's
 * callback sets it, and respite's callback heals 450 and clears it. GetSkillToUseByType chooses
 * between the two by this flag, and DoCombatAi offers nothing while it is set. Sickness and Blood
 * Magic choose a side by comparing the x positions of the two cells, then run coroutines on
 * SystemsManager that damage hexes one after another.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class Tormentor : BaseEnemy
{
		/// <summary>
		/// StartChannel sets this and EndChannel clears it. While it is true, SPELL_DEBUFF requests
		/// resolve to respite rather than channelling.
		/// </summary>
		private bool IsCharging = false;
	    public Tormentor()
	    {
	        mIsGoodGuy = false;
	        Type = EnemyType.MELEE;
	        CanBleed = true;
	        ShowDramaticDeath = true;
	        RemoveFromTurnOrderOnDeath = false;
	        MainDamageType = ResistType.DARK;
			mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
			mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
			mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
	        mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
	        mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
			mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

			WeaponAttack blast = new WeaponAttack("spillingBlood", this);
			blast.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.CHA, "Spilling Blood", "", WeaponDamageAmount.MID, 0f, FModEvents.TormentorSpillingBlood, "", 3, "Attack0", null, OnSpillingBlood);
			blast.OnHitTakeDamageDelayTime = 0.3f;
			blast.OnHitLandedSound = FModEvents.HeavyImpact;
			blast.CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
	        mSkills.Add(blast);

	        SimpleSkillWithCallback sickness = new SimpleSkillWithCallback("terribleSickness", this);
			sickness.InitWeaponAttack(DamageType.DARK, CharacterEnums.CharacterStats.STR, "Terrible Sickness", "", 0f, FModEvents.TormentorTerribleSickness, "", 1, "Attack1", OnTerribleSickness, SkillTypeClassification.MELEE_DMG);
	        mSkills.Add(sickness);

	        sickness = new SimpleSkillWithCallback("bloodMagic", this);
			sickness.InitWeaponAttack(DamageType.DARK, CharacterEnums.CharacterStats.STR, "Blood Magic", "", 0f, FModEvents.TormentorBloodMagic, "", 3, "Attack2", OnBloodMagic, SkillTypeClassification.MELEE_DMG);
			sickness.CooldownRounds = 2;
			sickness.OnHitLandedSound = FModEvents.SwordImpale;
	        mSkills.Add(sickness);


			SimpleSkillWithCallback respite = new SimpleSkillWithCallback("channelling", this);
			respite.InitWeaponAttack(DamageType.DARK, CharacterEnums.CharacterStats.STR, "Respite", "", 0f, FModEvents.TormentorRespiteIntro, "", 99, "Channel0", StartChannel, SkillTypeClassification.BUFF_SELF);
			// Because the animation is a bool, Channel0 stays on for the whole channel until
			// EndChannel turns it off.
			respite.AnimationIsBool = true;
			respite.CooldownRounds = 3;
			respite.ChannelTurnLength = 4;
			respite.CanTargetSelf = true;
			respite.CanWeCrit = false;
	        mSkills.Add(respite);

			respite = new SimpleSkillWithCallback("respite", this);
			respite.InitWeaponAttack(DamageType.DARK, CharacterEnums.CharacterStats.STR, "Respite From Pain", "", 0f, FModEvents.TormentorRespiteEnd, "", 99, "Attack3", EndChannel, SkillTypeClassification.BUFF_SELF);
			respite.CanWeCrit = false;
			respite.PreventMovement = true;
			respite.VoiceTrack = VoicePack.OnDealDamage1;
	        mSkills.Add(respite);

	        ClassName = "Tormentor";
	        ClassDescription = "<elementdark></elementdark>Demon";
			PreferredCol = CombatPositionCol.FRONT;
			BlockDodgeSoundEffect = FModEvents.DodgeSound;
			DeathCry = FModEvents.TormentorDeath;
	    }

		public override FModEvents BasicWeaponSfx
		{
			get
			{
				return  FModEvents.Count;
			}
		}

		public void StartChannel(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
		{
			IsCharging = true;
		}

		public void EndChannel(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
		{
			HealSelf(450);
			IsCharging = false;


			SetAnimBool("Channel0", false);
		}

	    public float OnSpillingBlood(BaseClass target, bool didWeCrit, float damageDealt)
	    {
	        // Spawns effect prefab 1 at the target and returns damageDealt unchanged, so this hook
	        // only adds a visual.
	        GameObject newSlash = (GameObject)Object.Instantiate(StageObject.EffectPrefabs[1]);
	        newSlash.transform.position = target.StageObject.transform.position;

	        return damageDealt;
	    }

	    public void OnTerribleSickness(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	    {
			// This is true only when the target's cell lies strictly to the right. An equal x uses
			// the left-facing set.
			bool right = (caster.StageObject.Cell.transform.position.x < target.StageObject.Cell.transform.position.x);
			List<Cell> hitCells = new List<Cell>();

			List<HexDirection> dirs = new List<HexDirection>();
			if (right)
			{
				dirs.Add(HexDirection.DOWN_RIGHT);
				dirs.Add(HexDirection.RIGHT);
				dirs.Add(HexDirection.UP_RIGHT);
			}
			else
			{
				dirs.Add(HexDirection.DOWN_LEFT);
				dirs.Add(HexDirection.LEFT);
				dirs.Add(HexDirection.UP_LEFT);
			}
			for (int i = 0; i < dirs.Count; i++)
			{
				Cell cell = caster.StageObject.Cell.GetCelInDirection(dirs[i]);
				// Cells that fail IsAttackableCell are skipped, so fewer than three cells may be
				// hit.
				if (CellGrid.IsAttackableCell(cell, true))
				{
					hitCells.Add(cell);
				}
			}
	        // The damage comes later from the coroutine, so this callback returns before any hex
	        // is hit.
	        SystemsManager.Instance.StartChildCoroutine(DoSicknessDmg(s, hitCells));
	    }

	    IEnumerator DoSicknessDmg(SimpleSkillWithCallback skill, List<Cell> targets)
	    {
	        for (int i = 0; i < targets.Count; i++)
	        {
				// Only a non-null result gets the poison debuff, with this Tormentor as its
				// source.
				BaseClass bc = skill.ApplyDmgToTarget(1, targets[i]);
				if (bc != null)
				{
						bc.AddDebuff(new DebuffPoison(bc, this, 3));
				}

	            // The 0.13 s wait follows every cell, so three cells take about 0.39 s in total.
	            yield return new WaitForSeconds(0.13f);
	        }
	    }

	    public void OnBloodMagic(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	    {
	        GameObject newSpear = (GameObject)Object.Instantiate(StageObject.EffectPrefabs[0]);
	        newSpear.transform.position = target.StageObject.transform.position;
	        // The test is strict, so a target at the same x makes the spear fly left.
	        SystemsManager.Instance.StartChildCoroutine(AnimateSpear(s, newSpear.transform, (target.StageObject.Cell.transform.position.x > caster.StageObject.Cell.transform.position.x)));
	    }

	    IEnumerator AnimateSpear(SimpleSkillWithCallback skill, Transform spear, bool throwToRight)
	    {
	        HexDirection dir = (throwToRight ? HexDirection.RIGHT : HexDirection.LEFT);
	        List<Cell> effectedHexes = new List<Cell>();
	        // Collects up to three hexes in a straight line from the caster. The second and third
	        // are added only while each step still finds a cell.
	        Cell cc = StageObject.Cell.GetCelInDirection(dir);
	        effectedHexes.Add(cc);
	        cc = cc.GetCelInDirection(dir);
	        if (cc != null)
	        {
	            effectedHexes.Add(cc);

	            cc = cc.GetCelInDirection(dir);
	            if (cc != null)
	            {
	                effectedHexes.Add(cc);
	            }
	        }

	        float mod = 1f;
	        // A left throw mirrors the child and negates the x offset below. A right throw sets
	        // the child's local x and z to zero instead.
	        if (!throwToRight)
	        {
	            mod = -1f;
	            spear.GetChild(0).localScale = new Vector3(-1, 1, 1);
	        }
	        else
	        {
	            spear.GetChild(0).localPosition = new Vector3(0, spear.GetChild(0).localPosition.y, 0);
	        }
	        // The spear moves at 2000 units per second toward a point about 286 units away (from
	        // 274 and 83), so the flight takes roughly 0.14 s.
	        Vector3 destination = spear.position + new Vector3(274f * mod, -83f);
	        float elapsedTime = 0.0f;
	        int indexofHex = 0;
	        while (spear.transform.position != destination)
	        {
	            // the spear has crossed the next hex
	            if (indexofHex < effectedHexes.Count && elapsedTime > (0.015f))
	            {
	                // At most one hex is hit per frame, and only once more than 0.015 s have
	                // passed. At 60 fps, frame one just starts the timer and frames two to four
	                // hit the three hexes.
	                elapsedTime = 0;
	                FModSounds.Instance.PlayOneShot(FModEvents.SwordImpale);

	                skill.ApplyDmgToTarget(1, effectedHexes[indexofHex++]);
	            }
	            elapsedTime += Time.deltaTime;
	            spear.transform.position = Vector3.MoveTowards(spear.transform.position, destination, Time.deltaTime * 2000f);
	            yield return null;
	        }
	        // Any hexes not reached in flight are damaged here at once, without the impact sound.
	        // This happens when one slow frame covers the whole distance.
	        for (; indexofHex < effectedHexes.Count; )
	        {
	            skill.ApplyDmgToTarget(1, effectedHexes[indexofHex++]);
	        }
	        spear.GetComponentInChildren<Animator>().SetTrigger("Exit");
	    }

		public override void Init()
		{
			base.Init();

			CharacterInfo.FirstName = "Tormentor";
			mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
		}

	    public override BaseSkill GetSkillToUseByType(SkillTypeClassification skillType)
	    {
	        if (skillType == SkillTypeClassification.SPELL_DEBUFF)
	        {
	            // if not channelling, start channelling, otherwise, respite from pain
	            if (!IsCharging)
	            {
	                return mSkills.First(d => d.IdName == "channelling");
	            }
	            else
	            {
	                return mSkills.First(d => d.IdName == "respite");
	            }
	        }
	        else if (skillType == SkillTypeClassification.MELEE_DMG)
	        {
	            // Rolls run from 0 to 99, so below 40 is a 40 percent chance. If Blood Magic is
	            // ready and a player is close, the overall split is 40 spillingBlood, 30
	            // terribleSickness and 30 bloodMagic.
	            if (UnityEngine.Random.Range(0, 100) < 40)
	            {
	                return mSkills.First(d => d.IdName == "spillingBlood");
	            }
	            else
	            {
	                if (mSkills.First(d => d.IdName == "bloodMagic").RoundsTillUsable > 0 || UnityEngine.Random.Range(0, 100) < 50)
	                {
						int dist = 0;
						Cell target = StageObject.Cell.GetClosestPlayerCell(out dist);
	                    // Sickness only hits the neighbouring cells on one side, so the closest
	                    // player must be within moving distance plus one.
	                    if (dist <= MovementPoints + 1)
	                    {
	                        return mSkills.First(d => d.IdName == "terribleSickness");
	                    }
	                }
	                return mSkills.First(d => d.IdName == "bloodMagic");
	            }
	        }

	        return base.GetSkillToUseByType(skillType);
	    }

		public override int GetPreferredDistance(BaseSkill skill)
		{
			// Blood Magic asks for distance 1, the neighbouring hex where the spear's first hit
			// lands.
			if (skill.IdName == "bloodMagic")
			{
				return 1;
			}
			return base.GetPreferredDistance(skill);
		}

		public override AiCombatDesire GetAiQuerks(AiCombatDesire ai, BaseSkill skill)
		{
			if (skill.IdName == "bloodMagic")
			{
				// The spear only travels along the caster's row, so a target off that line would
				// not be hit.
				ai.RequireHorizTarget = true;
			}
			return base.GetAiQuerks(ai, skill);
		}

		public override List<AiCombatDesire> DoCombatAi()
		{
			List<AiCombatDesire> ai = new List<AiCombatDesire>();
	        // The list stays empty while channelling. Otherwise the three attacks are offered,
	        // with Blood Magic first and flagged to need a horizontal target, as GetAiQuerks also
	        // sets.
	        if (IsCharging)
	        {
	        }
	        else
	        {
				AiCombatDesire desire = new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("bloodMagic"));
				desire.RequireHorizTarget = true;
				ai.Add(desire);
				ai.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("terribleSickness")));
				ai.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("spillingBlood")));
	        }

			return ai;

	    }
}
