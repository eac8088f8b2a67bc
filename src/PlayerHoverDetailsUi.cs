/*
 * Fills a hover panel with a character's name, class, combat stats and resistance rows. Start
 * resolves the character and the RectTransform, then runs SetText and SetPosition. SetText calls
 * the name, main-stat, secondary-stat and icon steps in that order. Subclasses can override the
 * virtual steps to change content or sizing.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHoverDetailsUi : ShowHideOnMouseOverObjBase
{
  public TextMeshProUGUI NameText;
  public TextMeshProUGUI ClassText;
  public TextMeshProUGUI HealthText;
  public TextMeshProUGUI SpiritText;
  public TextMeshProUGUI AttackPowerText;
  public TextMeshProUGUI DefenseText;
  public TextMeshProUGUI SpeedText;
  public TextMeshProUGUI BaseAccuracy;
  public TextMeshProUGUI CritChance;
  public TextMeshProUGUI CritDamage;
  public TextMeshProUGUI Evasion;
  public TextMeshProUGUI Movement;
  public TextMeshProUGUI Resistances;
  public TextMeshProUGUI Vulnerabilities;
  public TextMeshProUGUI Immunities;
  public Image Divider;
  protected RectTransform mRectTransform;
  protected BaseClass Character;
  /// <summary>
  /// Vertical offset where the first icon row's label is placed.
  /// </summary>
  protected float DefaultHeight = 285f;

  /// <summary>
  /// Character can be set beforehand. Only when it is still null is it read from the PlayerStatsUI
  /// on MouseOverObject's parent. mRectTransform must be assigned before SetText, because SetIcons
  /// and SetRectHeight resize it.
  /// </summary>
  protected virtual void Start()
  {
    if (this.Character == null)
      this.Character = this.MouseOverObject.transform.parent.GetComponent<PlayerStatsUI>().mCharacter;
    this.mRectTransform = this.GetComponent<RectTransform>();
    this.SetText();
    this.SetPosition();
  }

  protected virtual void SetNameInfo()
  {
    this.NameText.SetText(this.Character.CharacterInfo.FirstLastName);
    // The class name is tinted with the colour of the character's main damage type.
    this.ClassText.color = Resist.GetResistColor(this.Character.MainDamageType);
    this.ClassText.SetText(this.Character.ClassName);
  }

  /// <summary>
  /// Each line is a localized label plus a value wrapped in secondary-colour tags. HP and spirit
  /// show current/max, for example "45/60". Defense gets a percent sign.
  /// </summary>
  protected void SetMainStats()
  {
    this.HealthText.SetText(ScriptLocalization.tio_AttributeHealth + " " + Globals.GlobalStyles.ColoredTextWithTags(string.Concat(this.Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP), "/", this.Character.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP)), Globals.GlobalStyles.SecondaryColor));
    this.SpiritText.SetText(ScriptLocalization.tio_AttributeSpirit + " " + Globals.GlobalStyles.ColoredTextWithTags(string.Concat(this.Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT), "/", this.Character.GetMaxSubStat(CharacterEnums.CharacterSubStats.SPIRIT)), Globals.GlobalStyles.SecondaryColor));
    this.AttackPowerText.SetText(ScriptLocalization.tio_AttributeAtkPwr + " " + Globals.GlobalStyles.ColoredTextWithTags(this.Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ATK).ToString(), Globals.GlobalStyles.SecondaryColor));
    this.DefenseText.SetText(ScriptLocalization.tio_AttributeDefense + " " + Globals.GlobalStyles.ColoredTextWithTags(this.Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF) + "%", Globals.GlobalStyles.SecondaryColor));
  }

  /// <summary>
  /// Accuracy, crit chance, crit damage and evasion are shown as percentages. Movement shows base
  /// points, then base plus sprint in brackets. With 4 movement and 2 sprint it reads "4(6)".
  /// </summary>
  protected void SetSecondaryStats()
  {
    this.SpeedText.SetText(ScriptLocalization.tio_AttributeSpeed + " " + Globals.GlobalStyles.ColoredTextWithTags(this.Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPD).ToString(), Globals.GlobalStyles.SecondaryColor));
    this.BaseAccuracy.SetText(ScriptLocalization.tio_AttributeAccuracy + " " + Globals.GlobalStyles.ColoredTextWithTags(this.Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ACCURACY) + "%", Globals.GlobalStyles.SecondaryColor));
    this.CritChance.SetText(ScriptLocalization.tio_AttributeCritChance + " " + Globals.GlobalStyles.ColoredTextWithTags(this.Character.ChanceToCrit() + "%", Globals.GlobalStyles.SecondaryColor));
    this.CritDamage.SetText(ScriptLocalization.tio_AttributeCritDmg + " " + Globals.GlobalStyles.ColoredTextWithTags(this.Character.GetBonusCritDamage() + "%", Globals.GlobalStyles.SecondaryColor));
    this.Evasion.SetText(ScriptLocalization.tio_AttributeEvasion + " " + Globals.GlobalStyles.ColoredTextWithTags(this.Character.GetBlockOrDodgeValue() + "%", Globals.GlobalStyles.SecondaryColor));
    this.Movement.SetText(ScriptLocalization.tio_AttributeMovement + " " + Globals.GlobalStyles.ColoredTextWithTags(string.Concat(this.Character.MovementPoints, "(", this.Character.MovementPoints + this.Character.SprintPoints, ")"), Globals.GlobalStyles.SecondaryColor));
  }

  /// <summary>
  /// Virtual so subclasses can change which sections are filled. The order here is the order they
  /// are written.
  /// </summary>
  protected virtual void SetText()
  {
    this.SetNameInfo();
    this.SetMainStats();
    this.SetSecondaryStats();
    this.SetIcons();
  }

  /// <summary>
  /// Lays out up to three icon rows: resistances, vulnerabilities, then immunities. The divider
  /// shows only if at least one list has entries.
  /// </summary>
  protected virtual void SetIcons()
  {
    List<ResistType> rtType1 = new List<ResistType>();
    List<ResistType> rtType2 = new List<ResistType>();
    List<ResistType> rtType3 = new List<ResistType>();
    if (rtType1.Count == 0 && rtType2.Count == 0 && rtType3.Count == 0)
      this.Divider.gameObject.SetActive(false);
    else
      this.Divider.gameObject.SetActive(true);
    float rowTop = this.DefaultHeight;
    int numIconRows = 0;
    // Each filled row puts its label 10 units in and rowTop down. Its icons sit 34 below the
    // label, centred on x = 35*i − (n−1)*17.5. With three icons that gives x of −35, 0 and 35. The
    // next row starts 50 lower.
    if (rtType1.Count > 0)
    {
      ++numIconRows;
      this.Resistances.GetComponent<RectTransform>().anchoredPosition = new Vector2(10f, -rowTop);
      for (int index = 0; index < rtType1.Count; ++index)
        this.AddIcon(rtType1[index], new Vector2((float) (35 * index - (rtType1.Count - 1) * 35 * 0.5), -rowTop - 34f));
      rowTop += 50f;
      this.mRectTransform.sizeDelta += new Vector2(0.0f, 66f);
    }
    else
      this.Resistances.SetText(string.Empty);
    if (rtType2.Count > 0)
    {
      ++numIconRows;
      this.Vulnerabilities.GetComponent<RectTransform>().anchoredPosition = new Vector2(10f, -rowTop);
      for (int index = 0; index < rtType2.Count; ++index)
        this.AddIcon(rtType2[index], new Vector2((float) (35 * index - (rtType2.Count - 1) * 35 * 0.5), -rowTop - 34f));
      this.mRectTransform.sizeDelta += new Vector2(0.0f, 56f);
      rowTop += 50f;
    }
    else
      this.Vulnerabilities.SetText(string.Empty);
    if (rtType3.Count > 0)
    {
      ++numIconRows;
      this.Immunities.GetComponent<RectTransform>().anchoredPosition = new Vector2(10f, -rowTop);
      for (int index = 0; index < rtType3.Count; ++index)
        this.AddIcon(rtType3[index], new Vector2((float) (35 * index - (rtType3.Count - 1) * 35 * 0.5), -rowTop - 34f));
      this.mRectTransform.sizeDelta += new Vector2(0.0f, 56f);
    }
    else
      this.Immunities.SetText(string.Empty);
    // The sizeDelta increments above are replaced here by a fixed height chosen by row count.
    this.SetRectHeight(numIconRows);
  }

  /// <summary>
  /// Sets the absolute panel height: 268 for no rows, then 338, 388 and 438 for one to three rows.
  /// Any other count leaves the height unchanged.
  /// </summary>
  protected virtual void SetRectHeight(int numIconRows)
  {
    switch (numIconRows)
    {
      case 0:
        this.mRectTransform.sizeDelta = new Vector2(this.mRectTransform.sizeDelta.x, 268f);
        break;
      case 1:
        this.mRectTransform.sizeDelta = new Vector2(this.mRectTransform.sizeDelta.x, 338f);
        break;
      case 2:
        this.mRectTransform.sizeDelta = new Vector2(this.mRectTransform.sizeDelta.x, 388f);
        break;
      case 3:
        this.mRectTransform.sizeDelta = new Vector2(this.mRectTransform.sizeDelta.x, 438f);
        break;
    }
  }

  private void AddIcon(ResistType resistType, Vector2 pos) => Debug.LogError("AddIcon failed");

  private void SetPosition() => this.mRectTransform.anchoredPosition = new Vector2(-150f, -40f);
}
