/*
 * Turns a TextMeshPro label into a clickable dialogue choice. Hovering swaps its colour to a
 * highlight and back, and clicking sends QuestAndDialogueLoader.SetOption the choice index read
 * from the GameObject's name.
 */
using TIO.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CinematicDialogueTextChoice : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private TextMeshProUGUI mText;
    private Color mDefaultColor = new Color(1, 1, 1);
    private Color mHighlightColor = new Color(0.309804f, 0.588235f, 0.752941f);

    public void Awake()
    {
        mText = this.GetComponent<TextMeshProUGUI>();
        // Captures the label's authored colour, so pointer exit restores that colour rather than
        // the white initializer.
        mDefaultColor = mText.color;
    }

    public void Shutdown()
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // get out name, it'll be prefixed with textchoice so just remove that and convert it for the int
        if (this.name.Contains("TextChoice"))
        {
            QuestAndDialogueLoader.Instance.SetOption(int.Parse(this.name.Replace("TextChoice", string.Empty)));
        }
        else
        {
            QuestAndDialogueLoader.Instance.SetOption(0);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("Down");
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        Debug.Log("Up");
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        mText.color = mHighlightColor;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        mText.color = mDefaultColor;
    }

    public void SetText(string text)
    {
        mText.SetText(text);
    }
}
