/*
 * Forwards animation callbacks to the assigned skill, skipping them when none is set.
 */
using UnityEngine;

internal class AbilityArtPrefabBase : ScreenObject
{
	private BaseSkill mSkill;

	public BaseSkill Skill
	{
		get
		{
			return mSkill;
		}
		set
		{
			mSkill = value;
		}
	}

	public void Awake()
	{
		if (Application.isPlaying && base.transform.parent.GetComponent<PropWithZ>() != null)
		{
			// Passing false keeps the parent's local transform values, so its position becomes
			// relative to the current tile.
			base.transform.parent.SetParent(TioDungeons.Instance.CurrentTile.transform, false);
		}
	}

	public void DealDamage(AnimationEvent animationEvent)
	{
		if (Skill != null)
		{
			Skill.AdditionalDamageCallback();
		}
	}

	public void PlaySound()
	{
		if (Skill != null)
		{
			Skill.PlayExtraSound();
		}
	}
}
