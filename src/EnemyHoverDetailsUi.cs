/*
 * Fills an enemy hover panel with localized stat lines and resistance icons for the character
 * passed to SetData. Awake sets the fixed headings of the three resistance groups once. OnEnable
 * rebuilds everything from the stored character, so SetData must run before the panel object is
 * activated, or UpdateData dereferences a null Character. Each stat line wraps its value in a
 * rich-text color tag and carries a description string as its tooltip, and the icon containers are
 * emptied and refilled on every enable.
 */
using TMPro;
using UnityEngine;

public class EnemyHoverDetailsUi : MonoBehaviour
{
    public TextWithTooltip HealthText;
    public TextWithTooltip AttackText;
    public TextWithTooltip DefenseText;
    public TextWithTooltip EvasionText;
    public TextWithTooltip MovementText;
    public TextWithTooltip SpeedText;

    public TextWithTooltip ResistancesText;
    public TextWithTooltip VulnerabilitiesText;
    public TextWithTooltip ImmunitiesText;

    public Transform Resists;
    public Transform Vulnerabilities;
    public Transform Immunities;

    public RectTransform Window;

    /// <summary>
    /// Set by SetData and read only in UpdateData, which runs on each enable.
    /// </summary>
    private BaseClass Character;
    
    public void Awake()
    {
        ResistancesText.SetText(I2.Loc.ScriptLocalization.tio_tooltipResistances, I2.Loc.ScriptLocalization.tio_tooltipResistancesDesc);
        VulnerabilitiesText.SetText(I2.Loc.ScriptLocalization.tio_tooltipVulnerabilities, I2.Loc.ScriptLocalization.tio_tooltipVulnerabilitiesDesc);
        ImmunitiesText.SetText(I2.Loc.ScriptLocalization.tio_tooltipImmunities, I2.Loc.ScriptLocalization.tio_tooltipImmunitiesDesc);
    }

    public void OnEnable()
    {
        UpdateData();
    }

    public void SetData(BaseClass character)
    {
        Character = character;
    }

    private void UpdateData()
    {
        // Hex color placed in a TextMeshPro color tag, so only the number after each label is
        // tinted.
        string color = "#68574C";

        //health
        HealthText.SetText(I2.Loc.ScriptLocalization.tio_AttributeHealth +
            " <color=" + color + ">" + Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) + "/" + Character.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) + "</color>", I2.Loc.ScriptLocalization.tio_AttributeHealthDesc);

        //attacks
        AttackText.SetText(I2.Loc.ScriptLocalization.tio_AttributeAtkPwr + " <color=" + color + ">" + Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ATK) + "</color>", I2.Loc.ScriptLocalization.tio_AttributeAtkPwrDesc);
        // Defense and evasion put a percent sign inside the tinted span, so a DEF of 12 shows as
        // "12%" in the value color.
        DefenseText.SetText(I2.Loc.ScriptLocalization.tio_AttributeDefense + " <color=" + color + ">" + Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF) + "%</color>", I2.Loc.ScriptLocalization.tio_AttributeDefenseDesc);
        EvasionText.SetText(I2.Loc.ScriptLocalization.tio_AttributeEvasion + " <color=" + color + ">" + Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.EVA) + "%</color>", I2.Loc.ScriptLocalization.tio_AttributeEvasionDesc);
        // Movement comes from the MovementPoints field rather than from a sub-stat lookup.
        MovementText.SetText(I2.Loc.ScriptLocalization.tio_AttributeMovement + " <color=" + color + ">" + Character.MovementPoints + "</color>", I2.Loc.ScriptLocalization.tio_AttributeMovementDesc);
        SpeedText.SetText(I2.Loc.ScriptLocalization.tio_AttributeSpeed + " <color=" + color + ">" + Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPD) + "</color>", I2.Loc.ScriptLocalization.tio_AttributeSpeedDesc);

        // Destroy is deferred to the end of the frame, so old icons are still children while new
        // ones are added and vanish afterwards.
        foreach (Transform child in Resists.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in Vulnerabilities.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in Immunities.transform)
        {
            Destroy(child.gameObject);
        }

        // Each entry yields one icon parented with worldPositionStays false so it takes the
        // container's layout; its tooltip is looked up in Resist.Name by the enum's integer value.
        foreach(var resist in Character.mResists)
        {
            var icon = Utility.GetDebuffIconImage(resist);
            icon.transform.SetParent(Resists, false);
            icon.SetTooltip(Resist.Name[(int)resist]);
        }
        foreach (var resist in Character.mVulnerabilities)
        {
            var icon = Utility.GetDebuffIconImage(resist);
            icon.transform.SetParent(Vulnerabilities, false);
            icon.SetTooltip(Resist.Name[(int)resist]);
        }
        foreach (var resist in Character.mImmunities)
        {
            var icon = Utility.GetDebuffIconImage(resist);
            icon.transform.SetParent(Immunities, false);
            icon.SetTooltip(Resist.Name[(int)resist]);
        }
    }
}
