/*
 * Keeps a fragment count and shows it as a buff icon on the stats UI. The icon is rebuilt on each
 * gain and removed once the count reaches zero.
 */
using UnityEngine;

public class SoulFragmentUser : BaseEnemy
{
	public int NumFragments;
	private BuffDebuffMouseOverUI soulFragment;

	public SoulFragmentUser() {}

	public void GainFragment(int num)
	{
		NumFragments += num;
		if (soulFragment != null)
		{
			CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(soulFragment.BufforDebuffObj);
		}
		BuffSoulFragment fragmentBuff = new BuffSoulFragment(this, null, 99999);
		fragmentBuff.Value = NumFragments;
		soulFragment = CombatEngineTIO.Instance.GetPlayerStatsUI(this).AddBuff(fragmentBuff);
	}

	public void UseFragment(int num)
	{
		NumFragments -= num;
		// Clamped at zero: 2 fragments minus 5 leaves 0, which removes the icon. GainFragment must
		// run first, because soulFragment is read here without a null check.
		NumFragments = Mathf.Max(0, NumFragments);
		soulFragment.BufforDebuffObj.Value = NumFragments;
		soulFragment.UpdateText();

		if (soulFragment.BufforDebuffObj.Value <= 0)
		{
			CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(soulFragment.BufforDebuffObj);
		}
	}
}
