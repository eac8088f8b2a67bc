/*
 * Skill bar for the character info screen: it sets TOTAL_SKILLS to 7 before the base Awake call
 * and passes character selection straight to SkillbarBase.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;



public class CharacterInfoSkillbarUI : SkillbarBase
{

	public override void Awake()
	{		
		TOTAL_SKILLS = 7;
		base.Awake();
	}
	public override void SetCurrentlySelectedCharacter( BaseClass character )
	{
		base.SetCurrentlySelectedCharacter( character );
		
	}

}
