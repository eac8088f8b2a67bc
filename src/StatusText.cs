/*
 * Animates floating combat text. On its first FixedUpdate it records its start height and spawns
 * slash and smear effects for damage or crit text. It then eases upward with a decaying speed and
 * destroys itself after mLife unless an animation handles deletion. When given a healthbar, it
 * also keeps that healthbar over the character's head each frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatusText : MonoBehaviour
{
  /// <summary>
  /// Asset paths for the combat text prefab and its companion slash and smear effects, loaded
  /// through Loader.
  /// </summary>
  public static string STATUS_TEXT_PREFAB = "Prefabs/UI/Combat/StatusText.prefab";
  public static string COMBAT_DMG_TEXT_PREFAB = "Prefabs/UI/Combat/DamageText.prefab";
  public static string CRIT_TXT_PREFAB = "Prefabs/UI/Combat/CritStatusText.prefab";
  public static string CRIT_SLASH_PREFAB = "Prefabs/UI/Combat/CritSlash.prefab";
  public static string DAMAGE_SLASH_PREFAB = "Prefabs/UI/Combat/DamageSlash.prefab";
  public static string SMEAR_BG_PREFAB = "Prefabs/UI/Combat/SmearBG.prefab";
  public float mSpeed = 0.7f;
  public float mLife = 1.5f;
  public float mRiseAmount = 20f;
  public bool mHandleDeletionInAnim;
  public float mStartYOffset = -20f;
  public StatusEffectType mType = StatusEffectType.NORMAL;
  public bool mSmearFadeOutAndRise;
  /// <summary>
  /// −9999 marks that the start height has not been captured yet. FixedUpdate uses it to run setup
  /// once.
  /// </summary>
  private float mStartingPos = -9999f;
  private float mTimer;
  private GameObject mSmear;
  private PlayerHealthbarOverlay mHealthbar;

  public void SetHealthbar(PlayerHealthbarOverlay healthbar) => this.mHealthbar = healthbar;

  public Transform GetTextfieldTransform() => this.transform.Find("Text");

  /// <summary>
  /// Prefers a legacy Text on the "Text" child and falls back to its TextMeshProUGUI. SetText uses
  /// the same order.
  /// </summary>
  public float GetTextWidth()
  {
    float x = 0.0f;
    Text component = this.transform.Find("Text").GetComponent<Text>();
    if (component != null)
      x = component.preferredWidth;
    else
      x = this.transform.Find("Text").GetComponent<TextMeshProUGUI>().preferredWidth;
    return x;
  }

  public void SetText(string s)
  {
    Text component = this.transform.Find("Text").GetComponent<Text>();
    if (component != null)
      component.text = s;
    else
      this.transform.Find("Text").GetComponent<TextMeshProUGUI>().SetText(s);
  }

  /// <summary>
  /// Only when a healthbar was set does this place it at the screen position of the character's
  /// head.
  /// </summary>
  public void Update()
  {
    if (!(this.mHealthbar != null))
      return;
    this.mHealthbar.transform.position = Utility.GetScreenPositionFromWorldPosition(this.mHealthbar.GetCharacter().StageObject.GetHeadOfCharacterWorldPos());
  }

  private void FixedUpdate()
  {
    // One-time setup. Damage text spawns a damage slash behind it, switches the smear to the rise
    // variant, and spawns the smear. Crit text spawns a crit slash, and SpawnSlashBG then skips
    // the smear for crits. Each slash is lowered by its own prefab's mStartYOffset.
    if ((double) this.mStartingPos == -9999.0)
    {
      this.mStartingPos = this.transform.localPosition.y;
      switch (this.mType)
      {
        case StatusEffectType.DMG_TXT:
          GameObject damageSlash = Object.Instantiate<GameObject>(Loader.Instance.LoadAsset(StatusText.DAMAGE_SLASH_PREFAB), Vector3.zero, Quaternion.identity);
          damageSlash.name = damageSlash.name + "_noPause";
          damageSlash.transform.SetParent(this.transform.parent, false);
          damageSlash.transform.SetAsFirstSibling();
          damageSlash.transform.localPosition = damageSlash.transform.localPosition + new Vector3(0.0f, damageSlash.GetComponent<StatusText>().mStartYOffset, 0.0f);
          this.mSmearFadeOutAndRise = true;
          this.SpawnSlashBG();
          break;
        case StatusEffectType.CRIT:
          GameObject critSlash = Object.Instantiate<GameObject>(Loader.Instance.LoadAsset(StatusText.CRIT_SLASH_PREFAB), Vector3.zero, Quaternion.identity);
          critSlash.name = critSlash.name + "_noPause";
          critSlash.transform.SetParent(this.transform.parent, false);
          critSlash.transform.SetAsFirstSibling();
          critSlash.transform.localPosition = critSlash.transform.localPosition + new Vector3(0.0f, critSlash.GetComponent<StatusText>().mStartYOffset, 0.0f);
          this.SpawnSlashBG();
          break;
      }
    }
    // Lerps y toward start + mRiseAmount, rounded to whole units, with x and z reset to 0. mSpeed
    // drops by deltaTime each step. The default 0.7 reaches zero after 0.7 seconds, so the rise
    // slows and then stops.
    this.transform.localPosition = new Vector3(0.0f, Mathf.Round(Mathf.Lerp(this.transform.localPosition.y, this.mStartingPos + this.mRiseAmount, this.mSpeed * Time.deltaTime)));
    this.mSpeed -= Time.deltaTime;
    if ((double) this.mSpeed < 0.0)
      this.mSpeed = 0.0f;
    // When mHandleDeletionInAnim is set, the lifetime timer never runs and destruction is left to
    // the animation.
    if (this.mHandleDeletionInAnim)
      return;
    this.mTimer += Time.deltaTime;
    if ((double) this.mTimer < (double) this.mLife)
      return;
    Object.Destroy(this.gameObject);
  }

  /// <summary>
  /// Starts the smear fade before destroying this text, so the smear can finish fading on its own.
  /// </summary>
  private void EndOfAnimCallbackDestroy()
  {
    this.PlaySlashBGFadeOut();
    Object.Destroy(this.gameObject);
  }

  private void EarlyTriggerNextStatusText() => this.mHealthbar.ForceAdvanceToNextStatusText();

  /// <summary>
  /// Sends "fadeOutAndRise" for damage text and "fadeOut" otherwise. mSmear is then cleared so the
  /// trigger fires at most once.
  /// </summary>
  private void PlaySlashBGFadeOut()
  {
    if (!(this.mSmear != null))
      return;
    string trigger = this.mSmearFadeOutAndRise ? "fadeOutAndRise" : "fadeOut";
    this.mSmear.GetComponent<Animator>().SetTrigger(trigger);
    this.mSmear = null;
  }

  /// <summary>
  /// Spawns one smear per text, never for crits. The root is placed first and offset by its first
  /// child's mStartYOffset. mSmear is then switched to that child, whose Animator receives the fade
  /// trigger later.
  /// </summary>
  public void SpawnSlashBG()
  {
    if (!(this.mSmear == null) || this.mType == StatusEffectType.CRIT)
      return;
    this.mSmear = Object.Instantiate<GameObject>(Loader.Instance.LoadAsset(StatusText.SMEAR_BG_PREFAB), Vector3.zero, Quaternion.identity);
    this.mSmear.name = this.mSmear.name + "_noPause";
    this.mSmear.transform.SetParent(this.transform.parent, false);
    this.mSmear.transform.SetAsFirstSibling();
    this.mSmear.transform.localPosition = this.mSmear.transform.localPosition + new Vector3(0.0f, this.mSmear.transform.GetChild(0).GetComponent<StatusText>().mStartYOffset, 0.0f);
    this.mSmear = this.mSmear.transform.GetChild(0).gameObject;
  }
}
