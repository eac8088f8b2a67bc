/*
 * Keeps the exit button hidden until the dungeon-complete event arrives, then shows it. Clicking
 * it opens the expedition summary.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitDungeonUi : MonoBehaviour
{
	public Button ExitButton;

	private void Start()
	{
		ExitButton.gameObject.SetActive(false);
		// Subscribed in Start and removed in OnDisable.
		EventManager.Instance.OnDungeonComplete += DungeonComplete;
	}

	public void OnDisable()
	{
		EventManager.Instance.OnDungeonComplete -= DungeonComplete;
	}

	private void DungeonComplete()
	{
		ExitButton.gameObject.SetActive(true);
	}

	public void OnExitClicked()
	{
		SpawnExpeditionSummary();
		ExitButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Can be called from elsewhere. It hides the button on the object named ExitDungeonUi if one
	/// exists, prepares the party for the dungeon end, and spawns the summary prefab under the
	/// Canvas-tagged object.
	/// </summary>
	public static void SpawnExpeditionSummary()
	{
		GameObject exitUi = GameObject.Find("ExitDungeonUi");
		if (exitUi != null)
		{
			exitUi.GetComponent<ExitDungeonUi>().ExitButton.gameObject.SetActive(false);
		}
		// Make sure ascensions are properly set
		PartyManager.Instance.PrepareForEndOfDungeon();
		var resultsScreen = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dungeon/ExpeditionSummary/ExpeditionSummary.prefab"), GameObject.FindGameObjectWithTag("Canvas").transform);
	}
}
