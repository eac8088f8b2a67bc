/*
 * Gives a legacy UI Text choice label the same hover highlight as the TextMeshPro choice and
 * restores the authored colour on exit. Clicking selects no option and only writes an error log
 * entry naming this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DialogueTextChoice : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private Text mText;
    private Color mDefaultColor = new Color(1, 1, 1);
    private Color mHighlightColor = new Color(0.309804f, 0.588235f, 0.752941f);

    public void Awake()
    {
        mText = this.GetComponent<Text>();
        // Reads the authored colour here, replacing the white initializer, so hover exit returns
        // the label to it.
        mDefaultColor = mText.color;
    }

    public void Shutdown()
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.LogError("We just tried to select the choice " + this.name + " but after removing Dialoguer we haven't fixed this part! We don't know what to do! Look at button selection in QuestAndDialogueLoader probably");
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
}
