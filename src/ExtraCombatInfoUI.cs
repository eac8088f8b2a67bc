/*
 * Shows short combat messages one at a time. Each non-empty text waits for the current message to
 * finish, then shows for 2 s and hides. The slot is freed 0.3 s after the hide.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ExtraCombatInfoUI : MonoBehaviour
{
    [SerializeField] private Animator Anim;
    [SerializeField] private TextMeshProUGUI Text;
    [SerializeField] private RectTransform Rect;

    private float HideDelay;
    private bool IsAnimating;
    public void SetText(string text)
    {
        if(text != string.Empty)
        {
            StartCoroutine(HideInSeconds(text));
        }
    }

    private IEnumerator HideInSeconds(string text)
    {
        while(IsAnimating)
        {
            yield return null;
        }

        Anim.SetTrigger("Show");
        Text.SetText(text);
        // The width is at least 225, otherwise the text width plus 70: a text width of 100 gives
        // 225, and 200 gives 270.
        Rect.sizeDelta = new Vector2(Mathf.Max(225f,Text.preferredWidth + 70f), Rect.sizeDelta.y);
        HideDelay = 2f;
        IsAnimating = true;
        while (HideDelay > 0)
        {
            HideDelay -= Time.deltaTime;
            yield return null;
        }

        Anim.SetTrigger("Hide");
        yield return new WaitForSeconds(.3f);
        IsAnimating = false;
    }
}
