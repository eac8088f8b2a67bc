/*
 * Enemy version of the stat box, with a portrait and a target-info panel that grows and shrinks.
 * Awake hides the group, and a coroutine fades it in once the character has a portrait. Showing
 * target info writes defense and hit chance and widens the panel to fit the text; hiding shrinks
 * it to 30. A single tween drives the width, and one coroutine steps it, sizing the panel, moving
 * the end cap and setting the group alpha from the width.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using TinyTween;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EnemyStatsUI : PlayerStatsUI, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private TextMeshProUGUI mChanceToHit;
    [SerializeField] private RectTransform mTargetInfoTransform;
    [SerializeField] private RectTransform mTargetInfoTransformEndCap;
    [SerializeField] private CanvasGroup Group;
    [SerializeField] private Image EnemyIcon;

    private static string DEFENSE_ICON = "<sprite name=\"defense\"></size>";
    private static string HIT_CHANCE_ICON = "<sprite name=\"chanceToHit\"></size>";

    TinyTween.FloatTween HitStatsTween = new TinyTween.FloatTween();

    protected override float IconSize
    {
        get
        {
            return 50;
        }
    }

    public override void Awake()
    {
        base.Awake();

        Group.alpha = 0;
        StartCoroutine(_WaitForLoad());
    }

    public override void ShowTargetInfo(BaseClass caster, BaseSkill skill, BaseClass target)
    {
        base.ShowTargetInfo(caster, skill, target);

        if (ConsoleInitializer.mShowHitChanceDetails && gameObject.activeInHierarchy)
        {
            // This runs only when the console flag is on and the object is active, because Unity
            // can't start the animation coroutine on an inactive object. Hit chance is truncated,
            // so 75.6 shows as 75%.
            mChanceToHit.SetText(DEFENSE_ICON + target.GetSubStat(CharacterEnums.CharacterSubStats.DEF).CalculatedValue.ToString() + "% " + HIT_CHANCE_ICON + ((int)skill.CalculateChanceToHit(caster, target)) + "%");

            AnimTweenInit(true);
        }
    }

    private IEnumerator _WaitForLoad()
    {
        while(mCharacter == null || mCharacter.PortraitImage == null)
        {
            yield return null;
        }

        EnemyIcon.overrideSprite = mCharacter.PortraitImage;

        while (Group.alpha < 1)
        {
            Group.alpha += 0.1f * Time.deltaTime;
            yield return null;
        }
    }

    #region Drag and Drop

    public override void OnOver()
    {
        mCharacter.StageObject.ShowOutline(true, Color.red);

        CombatEngineTIO.Instance.ShowTargettingUi(mCharacter);
        HoverStatsUi.gameObject.SetActive(true);
    }
    #endregion

    public override void SetHealthPercent(float percent)
    {
        float healthImageFill = Mathf.Min(PlayerStatsUI.BAR_WIDTH - (PlayerStatsUI.BAR_WIDTH * percent), PlayerStatsUI.BAR_WIDTH);

        CharacterStatObject stat = mCharacter.GetSubStat(CharacterEnums.CharacterSubStats.HP);
        // Blood fill height is IconSize minus the HP Percent share, capped at IconSize; with
        // Percent 0.3 and IconSize 50 it is 35.
        this.BloodFill.rectTransform.sizeDelta = new Vector2(IconSize, Mathf.Min(IconSize,IconSize - (stat.Percent * IconSize)));
    }


     
    IEnumerator AnimateTargetInfo(bool show)
    {
        // StartCoroutine runs this up to its first yield before AnimTweenInit calls Start. Without
        // this first wait, the loop would see a stopped tween and end at once.
        yield return null;
        while (HitStatsTween.State == TweenState.Running)
        {
            HitStatsTween.Update(Time.deltaTime);
            mTargetInfoTransform.sizeDelta = new Vector2(HitStatsTween.CurrentValue, mTargetInfoTransform.sizeDelta.y);
            mTargetInfoTransformEndCap.anchoredPosition = new Vector2(-mTargetInfoTransform.sizeDelta.x + 10, -1);
            // A width of 150 gives alpha 1, and a width of 50 or less gives 0 or below, so the
            // collapsed 30-wide panel is transparent.
            Group.alpha = ((mTargetInfoTransform.sizeDelta.x - 50) * 0.01f);
            yield return null;
        }
    }

    public override void HideTargetInfo()
    {
        base.HideTargetInfo();

        if (gameObject.activeInHierarchy)
        {
            AnimTweenInit(false);
        }
    }

    public void Update()
    {
        if (HitStatsTween.State == TweenState.Running)
        {
            mTargetInfoTransformEndCap.anchoredPosition = new Vector2(-mTargetInfoTransform.sizeDelta.x + 10, -1);
        }
    }

    void AnimTweenInit(bool show)
    {
        // A coroutine starts only when none is stepping the tween; restarting the tween mid-run
        // reuses the coroutine already running.
        if (HitStatsTween.State != TweenState.Running)
        {
            StartCoroutine(AnimateTargetInfo(show));
        }

        // Showing widens the panel to the text's preferred width plus 23 over 0.2 s. A hide that
        // interrupts a running tween shrinks linearly; otherwise it eases in.
        if (show)
        {
            HitStatsTween.Start(mTargetInfoTransform.sizeDelta.x, (mChanceToHit.preferredWidth + 23), 0.2f, TinyTween.ScaleFuncs.QuadraticEaseOut);
        }
        else
        {
            HitStatsTween.Start(mTargetInfoTransform.sizeDelta.x, 30, 0.2f, (HitStatsTween.State == TweenState.Running ? TinyTween.ScaleFuncs.Linear : TinyTween.ScaleFuncs.QuadraticEaseIn));
        }
    }
}
