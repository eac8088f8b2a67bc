/*
 * Switches a character info screen between its stats, resists and bio panels: each button handler
 * turns on its own panel and turns off the other two, so one panel shows after any click.
 */
using UnityEngine;

using UnityEngine.UI;

public class CharacterInfoScreenManager : MonoBehaviour
{
	
	public GameObject CharacterDetails;
	public GameObject CharacterResists;
	public GameObject CharacterBio;
	public void OnStatsButtonClicked()
	{
		CharacterDetails.SetActive( true );
		
		CharacterResists.SetActive( false );
		CharacterBio.SetActive( false );
	}
	public void OnResistsButtonClicked()
	{
		CharacterDetails.SetActive( false );
		CharacterResists.SetActive( true );
		CharacterBio.SetActive( false );
	}
	
	public void OnBioButtonClicked()
	{
		CharacterDetails.SetActive( false );
		CharacterResists.SetActive( false );
		CharacterBio.SetActive( true );
	}
}
