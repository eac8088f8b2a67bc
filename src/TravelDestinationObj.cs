/*
 * Shared behaviour for clickable world map destinations that carry a floating overhead label. When
 * the renderer becomes visible, the label is created or refreshed once quest and dynamic data have
 * loaded, and its CanvasGroup fades in; it fades out when the renderer becomes invisible. Fade
 * coroutines take turns through IsAnimating and IsWaitingToAnimate: a new fade makes the running
 * one stop early, then continues from the current alpha. Hovering shows the label's frame and, for
 * dungeon markers, an outline, but only for destinations the WorldMap allows and that lie more
 * than 40 units from the guild. Disabling the object destroys the label, and the next refresh
 * creates a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using Pathfinding;
using TIO.Quests;

public class TravelDestinationObj : TravelPathNode
{
    /// <summary>
    /// DestinationAllowedTravelTo matches this value against the WorldMap's
    /// DestinationsAllowedTravel list.
    /// </summary>
    public virtual string Name
    {
        get;
        set;
    }

    protected GameObject mOutline;
    protected OverheadText mOverheadText;

    /// <summary>
    /// Stops repeated OnBecameVisible calls from restarting the refresh and the fade-in until an
    /// OnBecameInvisible call comes in between.
    /// </summary>
    bool IsVisible = false;

    public void OnBecameVisible()
    {
        if (IsVisible == false)
        {
            IsVisible = true;
            UpdateTextAndStuff();
            // The fade starts alongside the delayed label creation. If the label does not exist
            // yet when the fade checks for it, that fade does nothing.
            StartCoroutine(FadeInOrOutOverheadText(true));
        }
    }

    protected virtual void UpdateTextAndStuff()
    {
        StartCoroutine(UpdateWhenLoaded());
    }

    public void RefreshOverheadTextAndGraphics()
    {
        UpdateTextAndStuff();
    }

    /// <summary>
    /// Polls once per frame until both loaders report done, then waits a further half second before
    /// building or updating the label.
    /// </summary>
    private IEnumerator UpdateWhenLoaded()
    {
        while (QuestAndDialogueLoader.IS_FULLY_LOADED == false || DynamicDataManager.Instance.FinishedLoading == false)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        // The label is created once and reused afterwards. Its prefab is chosen by the runtime
        // type, and it starts with its frame hidden.
        if (mOverheadText == null)
        {
            if (this is DungeonTravelDestinationObj)
            {
                mOverheadText = Instantiate(Loader.Instance.LoadAsset("Prefabs/WorldMap/Misc/MissionOverheadText.prefab"), GameObject.FindGameObjectWithTag("UiTop").transform).GetComponent<MissionOverheadText>();
            }
            else
            {
                mOverheadText = Instantiate(Loader.Instance.LoadAsset("Prefabs/WorldMap/Misc/OverheadText.prefab"), GameObject.FindGameObjectWithTag("UiTop").transform).GetComponent<OverheadText>();
            }
            mOverheadText.ShowFrame(false);
        }
        // Runs on every refresh, including refreshes of an existing label, so text and position
        // follow the current state.
        mOverheadText.SetText(this, transform.position);
    }

    public void OnBecameInvisible()
    {
        IsVisible = false;
        // Unity cannot start a coroutine on an inactive GameObject, so the fade-out is skipped in
        // that case.
        if(gameObject.activeInHierarchy)
            StartCoroutine(FadeInOrOutOverheadText(false));
    }

    bool IsAnimating = false;
    bool IsWaitingToAnimate = false;

    /// <summary>
    /// Example: a fade-out at alpha 0.6 is interrupted by a fade-in. The waiting fade-in sets
    /// IsWaitingToAnimate, the fade-out loop exits without deactivating the label, and the fade-in
    /// tweens from 0.6 to 1 over the full 1.5 seconds.
    /// </summary>
    IEnumerator FadeInOrOutOverheadText(bool fadeIn)
    {
        // Wait a frame if the world map isn't loaded yet
        if (DynamicDataManager.Instance.FinishedLoading == false)
        {            
            // This waits a single frame only; it does not wait until loading has finished.
            yield return null;
        }
        while (IsAnimating == true)
        {
            IsWaitingToAnimate = true;
            yield return null;
        }
        if (mOverheadText != null)
        {
            IsWaitingToAnimate = false;
            // Set active
            if (fadeIn)
            {
                mOverheadText.gameObject.SetActive(true);
            }
            // Do the alpha for the Canvas Group
            IsAnimating = true;
            TinyTween.FloatTween tween = new TinyTween.FloatTween();
            CanvasGroup group = mOverheadText.GetComponent<CanvasGroup>();
            // The tween runs from whatever alpha is current, so an interrupted fade resumes from
            // where it stopped rather than from 0 or 1.
            tween.Start(group.alpha, fadeIn ? 1 : 0, 1.5f, TinyTween.ScaleFuncs.Linear);
            while (tween.State == TinyTween.TweenState.Running && IsWaitingToAnimate == false)
            {
                tween.Update(Time.deltaTime);
                group.alpha = tween.CurrentValue;
                yield return null;
            }
            // Set inactive
            if (fadeIn == false && IsWaitingToAnimate == false)
            {
                mOverheadText.gameObject.SetActive(false);
            }
            IsAnimating = false;
        }
    }

    private void OnDisable()
    {
        // Clears the flag so that a fade stopped by the disable does not leave later fades waiting
        // in their loop.
        IsAnimating = false;
        DestroyOverheadText();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (DestinationAllowedTravelTo() && CanClickToTravelTo && !mMap.IsTraveling)
        {
            // Hover effects are shown only when the marker is more than 40 world units from the
            // guild's map position.
            if (Vector2.Distance(GuildManager.Instance.GuildWorldMapLocation, transform.position) > 40f)
            {
                ShowOutline();
                if (mOverheadText != null)
                {
                    mOverheadText.ShowFrame(true);
                }
            }
        }
    }

    protected void ShowOutline()
    {
        // Only dungeon markers get an outline. Each call creates a new instance and stores it in
        // mOutline.
        if(this is DungeonTravelDestinationObj)
        {
            mOutline = Instantiate(GlobalPrefabs.Instance.ObjectOutline, Vector3.zero, Quaternion.identity);
            // The outline is created at Vector3.zero and parented with worldPositionStays false,
            // so its local position is zero and it sits centred on this node.
            mOutline.transform.SetParent(transform, false);
        }
    }

    protected bool DestinationAllowedTravelTo()
    {
        if (GameObject.FindGameObjectWithTag("WorldMap") != null)
        {
            var worldMap = GameObject.FindGameObjectWithTag("WorldMap").GetComponent<WorldMap>();
            // An empty allowed list lets every destination through; otherwise this Name must be in
            // the list. With no WorldMap in the scene, nothing is allowed.
            return (worldMap.DestinationsAllowedTravel.Count == 0 || worldMap.DestinationsAllowedTravel.Contains(Name)) ? true : false;
        }
        return false;
    }



    public override void OnPointerExit(PointerEventData eventData)
    {
        if (DestinationAllowedTravelTo() && CanClickToTravelTo && !mMap.IsTraveling)
        {
            // Uses the same guard as OnPointerEnter, so an outline created on enter is destroyed
            // only if the guard still holds on exit.
            Destroy(mOutline);
            if (mOverheadText != null)
            {
                mOverheadText.ShowFrame(false);
            }
        }
    }

    private void DestroyOverheadText()
    {
        if (mOverheadText != null)
        {
            Destroy(mOverheadText.gameObject);
            mOverheadText = null;
        }
    }



    /// <summary>
    /// Empty virtual hook so subclasses can react to 2D trigger entry.
    /// </summary>
    public virtual void OnTriggerEnter2D(Collider2D col)
    {
    }
}
