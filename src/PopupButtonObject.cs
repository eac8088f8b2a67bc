/*
 * Drives one clickable popup choice. It plays hover and click sounds, highlights its label while
 * the pointer is over it, and reports hover and click through callbacks set by the owner. On hover
 * it also records its Index as the popup's current choice.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class PopupButtonObject : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
  private TextMeshProUGUI mText;
  private Color mDefaultColor = new Color(1f, 1f, 1f);
  private Color mHighlightColor = Utility.HexToColor(8429936);
  private PopupManager.PopupButtonCallback mCallback;
  private PopupManager.PopupButtonCallback mHoverCallback;
  public FModEvents MouseOverSound = FModEvents.MouseOverButton;
  public FModEvents MouseClickSound = FModEvents.ClickButton;
  public GenPop Popup;
  public int Index;

  /// <summary>
  /// Resets both sound fields, overriding any inspector values. The label's starting colour is
  /// saved so OnPointerExit can restore it.
  /// </summary>
  public void Awake()
  {
    this.MouseOverSound = FModEvents.MouseOverButton;
    this.MouseClickSound = FModEvents.ClickButton;
    this.mText = this.GetComponentInChildren<TextMeshProUGUI>();
    this.mDefaultColor = this.mText.color;
  }

  public void SetText(string txt) => this.mText.SetText(txt);

  public void SetCallback(PopupManager.PopupButtonCallback cb) => this.mCallback = cb;

  public void SetHoverCallback(PopupManager.PopupButtonCallback cb) => this.mHoverCallback = cb;

  /// <summary>
  /// Drops the click callback before destroying the object.
  /// </summary>
  public void Shutdown()
  {
    this.mCallback = null;
    Object.Destroy(this.gameObject);
  }

  /// <summary>
  /// FModEvents.Count means no sound. The click sound plays only when a callback is set, so a
  /// button without a callback is silent and does nothing.
  /// </summary>
  public void OnPointerClick(PointerEventData eventData)
  {
    if (this.MouseClickSound != FModEvents.Count && this.mCallback != null)
      FModSounds.Instance.PlayOneShot(this.MouseClickSound);
    if (this.mCallback == null)
      return;
    this.mCallback();
  }

  public void OnPointerDown(PointerEventData eventData)
  {
  }

  public void OnPointerUp(PointerEventData eventData)
  {
  }

  /// <summary>
  /// Highlights the label, and when attached to a popup sets its CurChoice to this button's Index
  /// before the hover callback runs.
  /// </summary>
  public void OnPointerEnter(PointerEventData eventData)
  {
    if (this.MouseOverSound != FModEvents.Count)
      FModSounds.Instance.PlayOneShot(this.MouseOverSound);
    this.mText.color = this.mHighlightColor;
    if (this.Popup != null)
      this.Popup.CurChoice = this.Index;
    if (this.mHoverCallback == null)
      return;
    this.mHoverCallback();
  }

  public void OnPointerExit(PointerEventData eventData) => this.mText.color = this.mDefaultColor;
}
