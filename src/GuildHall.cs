/*
 * Guild hall UI pieces plus two saved record types. BuildingBase labels a building and, on click,
 * asks the tagged GuildUiManager to show that building's screen. CivilianUiDetails renders one
 * worker's status and skills, hires them into the job selected on the parent CivilianScreen, and
 * announces the hire through EventManager. GuildHistoryNote and GuildMentorObject write and read
 * their fields with ES2 in a fixed order, so SaveData and LoadData must keep the same sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

#region Guild Hall Classes
internal class BuildingBase : MonoBehaviour, IPointerEnterHandler,IPointerClickHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler 
{
    public GuildBuildingsType mBuildingType;
	private GuildBuildingBaseDetails mBuildingBaseDetails;
	private GuildUiManager mGuildUiManager;
	private Text mLevel;
	private Text mName;

	public void Awake()
	{
		// The manager is found by the "GuildHallUi" tag, so that object must exist when this
		// building wakes.
		mGuildUiManager = GameObject.FindGameObjectWithTag ("GuildHallUi").GetComponent<GuildUiManager> ();
        mName = this.transform.Find("Name").GetComponent<Text>();
        // The label is the building type's enum name with its first six characters dropped.
        mName.text = this.mBuildingBaseDetails.mType.ToString().Substring(6);

        mLevel = this.transform.Find("Level").GetComponent<Text>();
        mLevel.text = "Level : " + this.mBuildingBaseDetails.mCurLevel;
    }
        
    public void OnPointerEnter(PointerEventData eventData)
    {
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
    }
	
	public void OnPointerUp(PointerEventData eventData)
	{
	}

    public void OnPointerClick(PointerEventData eventData)
    {
        // The screen to open is chosen by the serialized mBuildingType.
        mGuildUiManager.ShowUiScreen (mBuildingType, true);
	}

    public void OnPointerExit(PointerEventData eventData)
    {
    }
}
#endregion

#region Civilian Screen
	public class CivilianUiDetails : MonoBehaviour {

    	private Worker mWorker;
		private Text mLabel;
		private Text mSkills;
		private Button mHireButton;

		public void Awake()
		{
			this.mLabel = this.gameObject.GetComponent<Text> ();
			this.mSkills = this.transform.Find ("Skills").gameObject.GetComponent<Text> ();
			this.mHireButton = this.transform.Find ("Button").gameObject.GetComponent<Button> ();
		}
    

	    /// <summary>
	    /// Keeps the worker and redraws the label, skills and hire button at once.
	    /// </summary>
	    public void SetCivilian(ref Worker worker){
	    	this.mWorker = worker;            
			UpdateStatus();
	    }

	    private void UpdateStatus(){
	    	// Only workers with no job get a hire button; employed workers show their job after
	    	// the age instead.
	    	if (this.mWorker.CurrentJob == JobEnum.NONE) {
	            this.mLabel.text = this.mWorker.FirstLastName + "   |   Age: " + this.mWorker.CurrentAge + " years old";
				this.mHireButton.gameObject.SetActive (true);
	        } else {
	            this.mLabel.text = this.mWorker.FirstLastName + "   |   Age: " + this.mWorker.CurrentAge + " years old" + "   |    " + this.mWorker.CurrentJob;
				this.mHireButton.gameObject.SetActive (false);
	        }

	        this.mSkills.text = "Skills: ";
	        // Walks skill enum values 0 to 9 and lists only those above zero. Each is followed by
	        // an ambition mark ("-" for None, "+" for High, "++" for Gifted) and then " | ". A
	        // skill with value 3 and High ambition adds "<name> = 3+ | ".
	        for (int i = 0; i < 10; ++i) {
	            var key = (WorkerSkillsEnum)i;
	            var val = this.mWorker.GetSkillValue (key);
	            var ambitionVal = this.mWorker.GetSkillAmbition (key);
	            if (val > 0) {
	                this.mSkills.text = this.mSkills.text + key.ToString() + " = " + val;
	                if (ambitionVal == SkillAmbition.None) {
	                    this.mSkills.text = this.mSkills.text + "-";
	                } else if (ambitionVal == SkillAmbition.High) {
	                    this.mSkills.text = this.mSkills.text + "+";
	                } else if (ambitionVal == SkillAmbition.Gifted) {
	                    this.mSkills.text = this.mSkills.text + "++";
	                }
	                this.mSkills.text = this.mSkills.text + " | ";
	            }
	        }
	    }

	    public void HireClicked(){
	    	// The job comes from the parent's CivilianScreen, so this row must sit directly under
	    	// that screen.
	    	var curJob = this.transform.parent.GetComponent<CivilianScreen> ().CurrentJob;
			this.mWorker.CurrentJob = curJob;
			// The event receives the same worker reference, which now holds the new job.
			EventManager.Instance.TriggerOnNewEmployeeHired (ref this.mWorker, curJob);
	    }
	}
#endregion
#region Guild History
	public class GuildHistoryNote
	{
    	public string Description;
    	public int Date;
	    public int RenownChange;

		public void SaveData(ES2Writer writer)
		{
			writer.Write (Description);
			writer.Write (Date);
			writer.Write (RenownChange);
		}

		public void LoadData(ES2Reader reader)
		{
			Description = reader.Read<string> ();
			Date = reader.Read<int> ();
			RenownChange = reader.Read<int> ();
		}
	}
#endregion
#region Guilds Mentor
public class GuildMentorObject
{
    public BaseClass Mentor;
    public BaseClass Student;
    public int StartDayOfMentorship;
    /// <summary>
    /// Stays -1 until a value is set or loaded.
    /// </summary>
    public int EndDayOfMentorship = -1;
			
		public void SaveData(ES2Writer writer)
		{
			// Characters are stored as UNIQUE_ID strings and resolved through RealmSimManager on
			// load, so they must be findable when LoadData runs.
			writer.Write (Mentor.UNIQUE_ID.ToString());
			writer.Write (Student.UNIQUE_ID.ToString());
			writer.Write (StartDayOfMentorship);
			writer.Write (EndDayOfMentorship);
		}

		public void LoadData(ES2Reader reader)
		{
			string mentorPersonGUID = reader.Read<string> ();
			string studentPersonGUID = reader.Read<string> ();
			Mentor = RealmSimManager.Instance.FindCharacter ((ShortGuid)mentorPersonGUID);
			Student = RealmSimManager.Instance.FindCharacter ((ShortGuid)studentPersonGUID);
			StartDayOfMentorship = reader.Read<int> ();
			EndDayOfMentorship = reader.Read<int> ();
		}
	}

#endregion
