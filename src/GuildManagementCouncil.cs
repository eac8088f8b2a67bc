/*
 * Runs the guild council screen for three seats (battlemaster, emissary, spymaster), each with two
 * task buttons. A task button records the task in CurrentTask and opens a picker under this
 * screen: a character info popup for battlemaster tasks, or a map picker for the other two.
 * Choices come back through OnCharacterSelected, subscribed to an event only while enabled, or
 * through the IMapElementSelector methods. Both switch on CurrentTask, hand the choice to that
 * council member, hide its task buttons and refresh the panels. previousElementSelectedCache pairs
 * two successive map picks for the rumor task.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

internal class GuildManagementCouncil : BaseGuildManagementScreen, IMapElementSelector
{
	public GuildCouncilUiComponent Battlemaster;

	public GuildCouncilUiComponent Emissary;

	public GuildCouncilUiComponent Spymaster;

	public GameObject NoBattlemaster;

	public GameObject NoEmissary;

	public GameObject NoSpymaster;

	public GameObject CharacterInfoPrefab;

	private CharacterInfoPop CharacterInfoPopup;

	public GameObject MapPickerPrefab;

	private MapPicker MapPickerElement;

	public TextMeshProUGUI ToolTip;

	private CouncilTaskRunning CurrentTask;

	/// <summary>
	/// This holds the last picked map element. Each task start and each enable clears it, so a pick
	/// from an earlier task is never paired with a new one.
	/// </summary>
	private MapPickerElement previousElementSelectedCache;

	public override void OnEnable()
	{
		base.OnEnable();
		ToolTip.SetText(string.Empty);
		previousElementSelectedCache = null;
		Battlemaster.UpdateInfo(GuildManager.Instance.GuildCouncil.Battlemaster);
		Emissary.UpdateInfo(GuildManager.Instance.GuildCouncil.Emissary);
		Spymaster.UpdateInfo(GuildManager.Instance.GuildCouncil.Spymaster);
		// The placeholder object is shown exactly when the seat is empty.
		NoBattlemaster.SetActive(GuildManager.Instance.GuildCouncil.Battlemaster == null);
		NoEmissary.SetActive(GuildManager.Instance.GuildCouncil.Emissary == null);
		NoSpymaster.SetActive(GuildManager.Instance.GuildCouncil.Spymaster == null);
		// Subscribing here and unsubscribing in OnDisable keeps confirmations from reaching an
		// inactive screen and avoids double handlers across enable cycles.
		EventManager.Instance.OnCharacterInfoConfirmation += OnCharacterSelected;
	}

	protected override void OnDisable()
	{
		EventManager.Instance.OnCharacterInfoConfirmation -= OnCharacterSelected;
		base.OnDisable();
	}

	private void OnCharacterSelected(BaseClass character, int meta)
	{
		// The meta integer means different things per task: a trait category when teaching, a
		// specific trait when disciplining. For any other task nothing is assigned, but the
		// battlemaster buttons are still hidden below.
		switch (CurrentTask)
		{
		case CouncilTaskRunning.BattlemasterTeach:
			if (GuildManager.Instance.GuildCouncil.Battlemaster != null)
			{
				GuildManager.Instance.GuildCouncil.Battlemaster.AddCharacterLearningTrait(character, (CharacterTraitCategory)meta);
			}
			break;
		case CouncilTaskRunning.BattlemasterDiscipline:
			if (GuildManager.Instance.GuildCouncil.Battlemaster != null)
			{
				GuildManager.Instance.GuildCouncil.Battlemaster.AddCharacterRemovingTrait(character, (CharacterTrait)meta);
			}
			break;
		}
		Battlemaster.TaskButton1.gameObject.SetActive(value: false);
		Battlemaster.TaskButton2.gameObject.SetActive(value: false);
		Battlemaster.UpdateInfo(GuildManager.Instance.GuildCouncil.Battlemaster);
	}

	public void OnBattlemasterTask1()
	{
		previousElementSelectedCache = null;
		if (GuildManager.Instance.GuildCouncil.Battlemaster != null)
		{
			CurrentTask = CouncilTaskRunning.BattlemasterTeach;
			// Reparenting with worldPositionStays false keeps the prefab's local layout under this
			// screen, and the zero anchored position centres it.
			GameObject obj = UnityEngine.Object.Instantiate(CharacterInfoPrefab);
			obj.transform.SetParent(base.transform, worldPositionStays: false);
			obj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			CharacterInfoPopup = obj.GetComponent<CharacterInfoPop>();
			// The two battlemaster tasks differ only in the recorded task and this style. Teach
			// uses SelectTraitCategory and discipline uses RemoveTrait, matching the casts in
			// OnCharacterSelected.
			CharacterInfoPopup.Styling = CharacterInfoPopStyle.SelectTraitCategory;
			CharacterInfoPopup.Init();
		}
	}

	public void OnBattlemasterTask2()
	{
		previousElementSelectedCache = null;
		if (GuildManager.Instance.GuildCouncil.Battlemaster != null)
		{
			CurrentTask = CouncilTaskRunning.BattlemasterDiscipline;
			GameObject obj = UnityEngine.Object.Instantiate(CharacterInfoPrefab);
			obj.transform.SetParent(base.transform, worldPositionStays: false);
			obj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			CharacterInfoPopup = obj.GetComponent<CharacterInfoPop>();
			CharacterInfoPopup.Styling = CharacterInfoPopStyle.RemoveTrait;
			CharacterInfoPopup.Init();
		}
	}

	public void OnEmissaryTask1()
	{
		previousElementSelectedCache = null;
		if (GuildManager.Instance.GuildCouncil.Emissary != null)
		{
			CurrentTask = CouncilTaskRunning.EmissaryToHouse;
			GameObject obj = UnityEngine.Object.Instantiate(MapPickerPrefab);
			obj.transform.SetParent(base.transform, worldPositionStays: false);
			obj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			MapPickerElement = obj.GetComponent<MapPicker>();
			// House info is turned on for the house-oriented tasks (emissary to house, spread
			// rumors) but not for the city or spy tasks.
			MapPickerElement.ShowHouseInfo = true;
			MapPickerElement.Description.SetText(ScriptLocalization.tio_EmissarySelectHouseDesc);
		}
	}

	public void OnEmissaryTask2()
	{
		previousElementSelectedCache = null;
		if (GuildManager.Instance.GuildCouncil.Emissary != null)
		{
			CurrentTask = CouncilTaskRunning.EmissaryToCity;
			GameObject obj = UnityEngine.Object.Instantiate(MapPickerPrefab);
			obj.transform.SetParent(base.transform, worldPositionStays: false);
			obj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			MapPickerElement = obj.GetComponent<MapPicker>();
			MapPickerElement.Description.SetText(ScriptLocalization.tio_EmissarySelectCityDesc);
		}
	}

	public void OnSpymasterTask1()
	{
		previousElementSelectedCache = null;
		if (GuildManager.Instance.GuildCouncil.Spymaster != null)
		{
			CurrentTask = CouncilTaskRunning.SpymasterSpreadRumors;
			GameObject obj = UnityEngine.Object.Instantiate(MapPickerPrefab);
			obj.transform.SetParent(base.transform, worldPositionStays: false);
			obj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			MapPickerElement = obj.GetComponent<MapPicker>();
			MapPickerElement.ShowHouseInfo = true;
			// Only spread rumors sets Pick2, since that task needs two map picks.
			MapPickerElement.Pick2 = true;
			MapPickerElement.Description.SetText(ScriptLocalization.tio_SpymasterSpreadRumorsDesc);
		}
	}

	public void OnSpymasterTask2()
	{
		previousElementSelectedCache = null;
		if (GuildManager.Instance.GuildCouncil.Spymaster != null)
		{
			CurrentTask = CouncilTaskRunning.SpymasterSpy;
			GameObject obj = UnityEngine.Object.Instantiate(MapPickerPrefab);
			obj.transform.SetParent(base.transform, worldPositionStays: false);
			obj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			MapPickerElement = obj.GetComponent<MapPicker>();
			MapPickerElement.Description.SetText(ScriptLocalization.tio_SpymasterUncoverSecrets);
		}
	}

	public void MapElementSelected(MapPickerElement element)
	{
		switch (CurrentTask)
		{
		case CouncilTaskRunning.EmissaryToCity:
			// ElementName is looked up as a city. The house-based cases below use that city's
			// Ruler.
			GuildManager.Instance.GuildCouncil.Emissary.AddCityWorkWith(RealmSimManager.Instance.GetCityDetails(element.ElementName));
			Emissary.TaskButton1.gameObject.SetActive(value: false);
			Emissary.TaskButton2.gameObject.SetActive(value: false);
			break;
		case CouncilTaskRunning.EmissaryToHouse:
			GuildManager.Instance.GuildCouncil.Emissary.AddHouseWorkWith(RealmSimManager.Instance.GetCityDetails(element.ElementName).Ruler);
			Emissary.TaskButton1.gameObject.SetActive(value: false);
			Emissary.TaskButton2.gameObject.SetActive(value: false);
			break;
		case CouncilTaskRunning.SpymasterSpreadRumors:
			// The first pick only gets cached below. On the second pick the current and cached
			// cities' rulers are paired. Picking A then B calls AddHousesToWorkAgainst(ruler of B,
			// ruler of A), and a further pick C would pair C with B.
			if (previousElementSelectedCache != null)
			{
				GuildManager.Instance.GuildCouncil.Spymaster.AddHousesToWorkAgainst(RealmSimManager.Instance.GetCityDetails(element.ElementName).Ruler, RealmSimManager.Instance.GetCityDetails(previousElementSelectedCache.ElementName).Ruler);
				Spymaster.TaskButton1.gameObject.SetActive(value: false);
				Spymaster.TaskButton2.gameObject.SetActive(value: false);
			}
			break;
		case CouncilTaskRunning.SpymasterSpy:
			GuildManager.Instance.GuildCouncil.Spymaster.AddHouseToUncoverPlots(RealmSimManager.Instance.GetCityDetails(element.ElementName).Ruler);
			Spymaster.TaskButton1.gameObject.SetActive(value: false);
			Spymaster.TaskButton2.gameObject.SetActive(value: false);
			break;
		}
		// All three panels are refreshed whatever the task, since any of them may have changed.
		Battlemaster.UpdateInfo(GuildManager.Instance.GuildCouncil.Battlemaster);
		Emissary.UpdateInfo(GuildManager.Instance.GuildCouncil.Emissary);
		Spymaster.UpdateInfo(GuildManager.Instance.GuildCouncil.Spymaster);
		// This is set after the switch so the rumor case above sees the earlier pick, not the
		// current one.
		previousElementSelectedCache = element;
	}

	public void MapElementHighlighted(MapPickerElement element, TextMeshProUGUI highlightText, TextMeshProUGUI toolTipText)
	{
		switch (CurrentTask)
		{
		case CouncilTaskRunning.EmissaryToCity:
		{
			// A negative day count clears the tooltip. Otherwise the count fills the localized
			// return-in-days text. Tasks other than the emissary ones leave the tooltip untouched.
			int daysToWorkWithCity = GuildManager.Instance.GuildCouncil.Emissary.GetDaysToWorkWithCity(RealmSimManager.Instance.GetCityDetails(element.ElementName));
			if (daysToWorkWithCity < 0)
			{
				toolTipText.SetText(string.Empty);
			}
			else
			{
				toolTipText.SetText(LocalizationManager.GetTranslation("tio_ReturnInXDays", daysToWorkWithCity.ToString(), true, 0, true, false));
			}
			break;
		}
		case CouncilTaskRunning.EmissaryToHouse:
		{
			int daysToWorkWithHouse = GuildManager.Instance.GuildCouncil.Emissary.GetDaysToWorkWithHouse(RealmSimManager.Instance.GetCityDetails(element.ElementName).Ruler);
			if (daysToWorkWithHouse < 0)
			{
				toolTipText.SetText(string.Empty);
			}
			else
			{
				toolTipText.SetText(LocalizationManager.GetTranslation("tio_ReturnInXDays", daysToWorkWithHouse.ToString(), true, 0, true, false));
			}
			break;
		}
		}
	}
}
