/*
 * Shows a character's health and focus as slider fractions and previews a focus cost as a bar. The
 * preview is hidden at Awake until it is requested.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthGlobeUI : MonoBehaviour
{
    public Slider health;
    public Slider focus;

    public RectTransform FocusPreview;

    public void Awake()
    {
        HideFocusCostPreview();
    }
    public void UpdateHealthGlobes(BaseClass character)
    {
        if (character != null)
        {
            GameObject UIGlobe = GameObject.FindGameObjectWithTag("HealthSpiritGlobe");
            // Each slider is current over maximum, so 30 of 120 HP sets it to 0.25; a null
            // character leaves both sliders unchanged.
            float healthPercent = (float)character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) / (float)character.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP);

            health.value = healthPercent;
            focus.value = (float)character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.FOCUS) / (float)character.GetMaxSubStat(CharacterEnums.CharacterSubStats.FOCUS);
        }
    }

    public void ShowFocusCostPreview(float focusCost, float focusMax)
    {
        float focusPercent = focusCost / focusMax;
        float focusSize = 135f;
        // Preview height is 135 times cost over max, so 20 of 80 gives 33.75.
        focusSize *= focusPercent;
        FocusPreview.gameObject.SetActive(true);
        FocusPreview.sizeDelta = new Vector2(FocusPreview.sizeDelta.x, focusSize);
    }


    public void HideFocusCostPreview()
    {
        FocusPreview.gameObject.SetActive(false);
    }
}
