/*
 * Runs the guild hall's building screens and a shared list for picking civilians. GuildUiManager
 * finds its four child screens by name, hides them, and then shows one building screen at a time,
 * keeping it as the current screen. Opening the civilian list hides that screen, and closing the
 * list brings it back. Every screen subclasses BaseGuildHallUiScreen, which finds the manager by
 * the "GuildHallUi" tag and listens for hire events only while it is enabled. A hire therefore
 * closes the civilian list if it is open, restoring the previous screen and destroying the rows
 * the list had built.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseGuildHallUiScreen : MonoBehaviour
{
    protected GuildUiManager mGuildUiManager;

    /// <summary>
    /// Needs a GameObject tagged "GuildHallUi" that carries a GuildUiManager. Subclasses that
    /// override Awake call base.Awake first, so mGuildUiManager is set before they use it.
    /// </summary>
    public virtual void Awake()
    {
        mGuildUiManager = GameObject.FindGameObjectWithTag("GuildHallUi").GetComponent<GuildUiManager>();
    }

    /// <summary>
    /// The manager calls this hook with true or false when it picks a screen. It is empty here, and
    /// subclasses override it to react.
    /// </summary>
    public virtual void OnChangeVisibility(bool visible)
    {

    }

    /// <summary>
    /// The handler is added on enable and removed on disable, so only active screens hear about
    /// hires, and a destroyed screen leaves no handler behind.
    /// </summary>
    public virtual void OnEnable()
    {
        EventManager.Instance.OnNewEmployeeHired += NewEmployeeHired;
    }

    public virtual void OnDisable()
    {
        EventManager.Instance.OnNewEmployeeHired -= NewEmployeeHired;
    }

    /// <summary>
    /// Does nothing by default. The worker comes by ref because the event passes it that way.
    /// </summary>
    public virtual void NewEmployeeHired(ref Worker worker, JobEnum job)
    {

    }
}

public class CivilianScreen : BaseGuildHallUiScreen
{
    private Text mNameText;

    private JobEnum mCurrentJob;
    private GuildBuildingsEnum mCurrentBuilding;

    private System.Collections.Generic.List<CivilianUiDetails> mCivilianDetails = new System.Collections.Generic.List<CivilianUiDetails>();

    public JobEnum CurrentJob
    {
        get { return mCurrentJob; }
    }

    /// <summary>
    /// GuildUiManager sets this before filling the list. It is -1 when the caller gave no index.
    /// </summary>
    public int HiringEmployeeIndex { get; set; }

    public override void Awake()
    {
        base.Awake();

        mNameText = this.transform.Find("Name").GetComponent<Text>();
        mNameText.text = "Civilians";
    }

    /// <summary>
    /// Lists only workers whose CurrentJob is NONE and whose JobBuilding equals the given building,
    /// and adds one row for each.
    /// </summary>
    public void UpdateCivilianList(JobEnum job, GuildBuildingsEnum building)
    {
        System.Collections.Generic.List<Worker> workers = new System.Collections.Generic.List<Worker>();

        // Kept so that CloseCivilianScreen can pass the same job back to the manager.
        mCurrentJob = job;

        for (int i = 0; i < workers.Count; i++)
        {
            if (workers[i].CurrentJob == JobEnum.NONE  && workers[i].JobBuilding == building)
            {
                // Rows stack downward 55 units apart, starting at y = -100. The first row sits at
                // -100, the second at -155 and the third at -210, because the count grows with
                // each row added.
                GameObject civilian = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/GuildHall/CivilianUi.prefab"), new Vector3(42, -100  - mCivilianDetails.Count * 55, 0), Quaternion.identity);
                // Passing false keeps the position just given as the local position under this
                // screen, instead of converting it from world space.
                civilian.transform.SetParent(this.transform, false);

                CivilianUiDetails details = civilian.GetComponent<CivilianUiDetails>();
                // Copied into a local so it can be passed by ref.
                Worker worker = workers[i];
                details.SetCivilian(ref worker);

                mCivilianDetails.Add(details);
            }
        }
    }

    /// <summary>
    /// The steps run in order. The current screen is told it is visible, then
    /// ShowCivilianList(false) reactivates it and hides this list. Last, the rows are destroyed and
    /// the list is cleared, so the next fill starts stacking from the top again.
    /// </summary>
    public void CloseCivilianScreen()
    {
        mGuildUiManager.ShowCurrentScreen();
        mGuildUiManager.ShowCivilianList(false, mCurrentJob, mCurrentBuilding);

        for (int i = 0; i < mCivilianDetails.Count; i++)
        {
            GameObject.Destroy(mCivilianDetails[i].gameObject);
        }

        mCivilianDetails.Clear();
    }

    /// <summary>
    /// Any hire while this list is enabled closes it.
    /// </summary>
    public override void NewEmployeeHired(ref Worker worker, JobEnum job)
    {
        CloseCivilianScreen();
    }
}

public class GuildUiManager : MonoBehaviour
{
    private HospitalScreen mHospitalScreen;
    private MarketScreen mMarketScreen;
    private CivilianScreen mCivilianScreen;
    private StableScreen mStableScreen;

    /// <summary>
    /// Holds the building screen last chosen by ShowUiScreen. It stays null until then, and while
    /// it is null the civilian-list calls and ShowCurrentScreen leave the other screens alone.
    /// </summary>
    private BaseGuildHallUiScreen mCurrentScreen;

    
    /// <summary>
    /// The child names must match exactly. Otherwise Find returns null and the GetComponent call
    /// throws. Each screen starts hidden.
    /// </summary>
    public void Awake()
    {
        mHospitalScreen = this.transform.Find("HospitalScreen").GetComponent<HospitalScreen>();
        mHospitalScreen.gameObject.SetActive(false);

        mMarketScreen = this.transform.Find("MarketScreen").GetComponent<MarketScreen>();
        mMarketScreen.gameObject.SetActive(false);

        mStableScreen = this.transform.Find("StableScreen").GetComponent<StableScreen>();
        mStableScreen.gameObject.SetActive(false);

        mCivilianScreen = this.transform.Find("CiviliansScreen").GetComponent<CivilianScreen>();
        mCivilianScreen.gameObject.SetActive(false);
    }

    public void ShowCurrentScreen()
    {
        if (mCurrentScreen != null)
        {
            mCurrentScreen.OnChangeVisibility(true);
        }
    }

    /// <summary>
    /// Shorthand that passes -1 as the hiring index.
    /// </summary>
    public void ShowCivilianList(bool visible, JobEnum job, GuildBuildingsEnum building)
    {
        ShowCivilianList(visible, job, building, -1);
    }

    public void ShowCivilianList(bool visible, JobEnum job, GuildBuildingsEnum building, int index)
    {
        // The current screen's active state is always the opposite of the civilian list's. Showing
        // the list hides the current screen, and hiding the list shows it again.
        if (mCurrentScreen != null) { mCurrentScreen.gameObject.SetActive(!visible); }

        mCivilianScreen.gameObject.SetActive(visible);

        if(visible)
        {
            // The index is stored before UpdateCivilianList runs, so it is in place while the rows
            // are built.
            mCivilianScreen.HiringEmployeeIndex = index;
            mCivilianScreen.UpdateCivilianList(job, building);
        }
    }

    /// <summary>
    /// The previous screen is deactivated first, even when visible is false. The chosen screen only
    /// receives OnChangeVisibility, and its GameObject is not activated here.
    /// </summary>
    public void ShowUiScreen(GuildBuildingsType buildingType, bool visible)
    {
        if (mCurrentScreen != null)
        {
            mCurrentScreen.gameObject.SetActive(false);
        }

        switch (buildingType)
        {
            case GuildBuildingsType.GUILD_INFIRMARY:
            mHospitalScreen.OnChangeVisibility(visible);
            mCurrentScreen = mHospitalScreen;
            break;

            case GuildBuildingsType.GUILD_MARKET:
            mMarketScreen.OnChangeVisibility(visible);
            mCurrentScreen = mMarketScreen;
            break;

            case GuildBuildingsType.GUILD_STABLES:
            mStableScreen.OnChangeVisibility(visible);
            mCurrentScreen = mStableScreen;
            break;

            // For an unlisted type, mCurrentScreen still points at the screen that was just
            // deactivated.
            default:
            Debug.LogWarning("Tried to show a UI screen for a structure not set up in GuildUiManager | " + buildingType.ToString());
            break;
        }
    }
}
