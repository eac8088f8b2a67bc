/*
 * Shows a tooltip for a buff or debuff that follows the cursor. Start reads the BuffBase from the
 * BuffDebuffMouseOverUI on MouseOverObject and sizes the panel to the description. Update then
 * repositions it every frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResistHoverUi : ShowHideOnMouseOverObjBase
{
  public TextMeshProUGUI NameText;
  public TextMeshProUGUI ClassText;
  protected RectTransform mRectTransform;
  protected BuffBase BuffDebuffBase;

  protected virtual void Start()
  {
    this.BuffDebuffBase = this.MouseOverObject.GetComponent<BuffDebuffMouseOverUI>().BufforDebuffObj;
    this.mRectTransform = this.GetComponent<RectTransform>();
    this.SetText();
    this.SetPosition();
  }

  protected void SetText()
  {
    // Only debuffs colour the name, using their resist type. Plain buffs keep the default colour.
    if (this.BuffDebuffBase is DebuffBase)
      this.NameText.color = Resist.GetResistColor((this.BuffDebuffBase as DebuffBase).Type);
    this.NameText.SetText(this.BuffDebuffBase.Name);
    this.ClassText.SetText(this.BuffDebuffBase.Description);
    // Height is the description's preferred height, plus its distance from the panel top (anchored
    // y negated), plus 10. A preferred height of 80 at y −40 gives 130.
    this.mRectTransform.sizeDelta = new Vector2(this.mRectTransform.sizeDelta.x, this.ClassText.preferredHeight + this.ClassText.rectTransform.anchoredPosition.y * -1f + 10f);
  }

  private void Update() => this.SetPosition();

  /// <summary>
  /// x is the cursor plus 35, at least 65. It is capped at screen width − 20 − panel width − 65,
  /// which on a 1920-wide screen with a 300 panel is 1535. y is the cursor plus 15. It is raised to
  /// panel height + 20 when cursor y minus the height falls below 20.
  /// </summary>
  private void SetPosition()
  {
    Vector2 cursorPosition = TioInputManager.Instance.CursorPosition;
    float posX = Mathf.Min((float) (Screen.width - 20) - this.mRectTransform.sizeDelta.x - 65f, Mathf.Max(65f, cursorPosition.x + 35f));
    float posY = cursorPosition.y + 15f;
    if ((double) posY - 15.0 - (double) this.mRectTransform.sizeDelta.y < 20.0)
      posY = this.mRectTransform.sizeDelta.y + 20f;
    this.mRectTransform.position = new Vector2(posX, posY);
  }
}
