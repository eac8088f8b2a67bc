/*
 * Tooltip that sizes itself to its text and follows the cursor each frame; it destroys itself when
 * given null or empty text or when the element it describes is gone or inactive.
 */
using UnityEngine;
using TMPro;

public class HoverText : MonoBehaviour
{
    RectTransform RT;
    public TextMeshProUGUI mText;
    public GameObject ScreenElement;

    public void Awake()
    {
        RT = GetComponent<RectTransform>();
    }

    public void SetText(string txt, GameObject go)
    {
        if (txt == string.Empty || mText == null || txt == null)
        {
            Destroy(this.gameObject);
            return;
        }

        ScreenElement = go;
        mText.SetText(txt);
        mText.ForceMeshUpdate();

        //Find num lines of text
        int lines = mText.text.Split('\n').Length;
        // Pads 5 plus 15 per line, so two lines with a preferred height of 40 give 75.
        float height = mText.preferredHeight + 5 + (15 * lines);

        float xSize = RT.sizeDelta.x;
        if (mText.preferredWidth < 100)
        {
            xSize = 110f;
        }

        RT.sizeDelta = new Vector2(xSize, height);

        
    }

    void Update()
    {
        if (ScreenElement == null || !ScreenElement.activeInHierarchy)
        {
            Destroy(this.gameObject);
            return;
        }


        Vector2 point = TioInputManager.Instance.CursorPosition;
        float offsetY = 15f;
       
        // When the cursor's y is within 80 of the screen height, the offset flips from 15 above
        // the cursor to 110 below it.
        if (point.y > Utility.ScreenHeight - 80)
        {
            offsetY = -110;
        }

        RT.anchoredPosition = new Vector2(Mathf.Round(point.x), Mathf.Round(-Utility.ScreenHeight + point.y + offsetY));
    }
}
