/*
 * On each combat cell entry, finds the distance from this object to the nearest living party
 * member. The Top sprite drops to half alpha when that member is under 200 units away and is fully
 * opaque otherwise. The subscription follows OnEnable and OnDisable.
 */
using UnityEngine;

public class SceneObjectsFadeTop : MonoBehaviour
{
	private void Start()
	{
		this.Top = base.GetComponent<SpriteRenderer>();
	}

	public void OnEnable()
	{
		EventManager.Instance.OnEnterCombatCellEvent += this.Instance_OnEnterCombatCellEvent;
	}

	private void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass obj)
	{
		// With no living members the distance stays at this sentinel, so the sprite stays opaque.
		float closestDistance = 999999f;
		foreach (BaseClass baseClass in PartyManager.Instance.GetCurrentAliveParty())
		{
			float distance = Vector2.Distance(baseClass.StageObject.transform.position, base.transform.position);
			if (distance < closestDistance)
			{
				closestDistance = distance;
			}
		}
		this.Top.color = new Color(this.Top.color.r, this.Top.color.g, this.Top.color.b, (closestDistance >= 200f) ? 1f : 0.5f);
	}

	public void OnDisable()
	{
		EventManager.Instance.OnEnterCombatCellEvent -= this.Instance_OnEnterCombatCellEvent;
	}

	public SpriteRenderer Top;
}
