/*
 * Shows a quest's title and short objective in two text fields, and adds an optional-objective
 * line under the objective. SetQuest must run first because SetOptionalQuest builds on the stored
 * quest. Passing a null quest hides the whole object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class ObjectiveTitleUI : MonoBehaviour, IPointerClickHandler
{
  public TextMeshProUGUI QuestTitleText;
  public TextMeshProUGUI QuestObjectiveText;
  public GameObject BulletPointHilite;
  public GameObject TitleBullet;
  private Quest mCurrentQuest;
  private bool mSelected;

  public void OnPointerClick(PointerEventData eventData)
  {
  }

  public void SetIsSelected(bool sel)
  {
    this.mSelected = sel;
    if (!sel)
      return;
  }

  private void Start()
  {
  }

  public void SetQuest(Quest quest)
  {
    // The quest is stored before the null check, so a null quest also clears mCurrentQuest.
    this.mCurrentQuest = quest;
    if (quest == null)
    {
      this.gameObject.SetActive(false);
    }
    else
    {
      this.QuestTitleText.SetText(quest.Name);
      this.QuestObjectiveText.SetText(quest.ShortDescription);
    }
  }

  /// <summary>
  /// Needs an earlier SetQuest with a non-null quest, since the text starts from
  /// mCurrentQuest.ShortDescription. The optional objective goes on a second line. When finished,
  /// that line is wrapped in TextMeshPro &lt;s&gt; tags so it shows struck through.
  /// </summary>
  public void SetOptionalQuest(OptionalDungeonQuest optionalQuest, bool finished)
  {
    if (finished)
      this.QuestObjectiveText.SetText(this.mCurrentQuest.ShortDescription + "\n<s>Optional : " + optionalQuest.Description + "</s>");
    else
      this.QuestObjectiveText.SetText(this.mCurrentQuest.ShortDescription + "\nOptional : " + optionalQuest.Description);
  }
}
