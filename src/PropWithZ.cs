/*
 * Sets a prop's z coordinate from its height so that z follows y, and switches its box colliders
 * off during combat and back on when combat ends. Enabling the component subscribes to the combat
 * events and schedules one positioning pass after a short delay. Disabling it removes both
 * subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]

public class PropWithZ : MonoBehaviour
{
    /// <summary>
    /// Shared base offset that is added to every prop's z before scaling.
    /// </summary>
    public static float OFFSET_VALUE = 150;

    public float additionalZ = 0;
    public bool UseWorldCoordinates = false;
    public bool CallOnUpdate = false;

    private void OnEnable()
    {
        StartCoroutine(UpdatePosDelay());

        EventManager.Instance.OnCombatStart += new EventManager.CombatStart(CollisionDisabled);
        EventManager.Instance.OnCombatEnd += new EventManager.CombatEnd(CollisionEnabled);
    }

    private void CollisionEnabled(EndOfCombatReason reason)
    {
        BoxCollider2D[] boxes = this.GetComponents<BoxCollider2D>();
        // Acts only on BoxCollider2D components on this object itself, not on its children; the
        // end reason is ignored.
        foreach (var box in boxes) 
        {
            box.enabled = true;
        }
    }

    private void CollisionDisabled()
    {
        BoxCollider2D[] boxes = this.GetComponents<BoxCollider2D>();
        foreach (var box in boxes)
        {
            box.enabled = false;
        }
    }

    private void OnDisable()
    {
        // A newly created delegate still unsubscribes the earlier handler, because delegate
        // equality compares target and method.
        EventManager.Instance.OnCombatStart -= new EventManager.CombatStart(CollisionDisabled);
        EventManager.Instance.OnCombatEnd -= new EventManager.CombatEnd(CollisionEnabled);
    }

    IEnumerator UpdatePosDelay()
    {
        // Waits 0.1 seconds, so the first positioning pass runs after enabling rather than right
        // away.
        yield return new WaitForSeconds(0.1f);
        UpdatePos();
    }

    void UpdatePos()
    {
        Transform bottom = transform.Find("bottom");
        if (UseWorldCoordinates)
        {
            // Only logs a warning; the position is computed the same way whatever this flag holds.
            Debug.LogWarning("I disabled PropWithZ UseWorldCoord so make sure " + gameObject.name + " looks ok");
        }
        // A child named bottom shifts the offset by its local y; without one, the offset is just
        // OFFSET_VALUE.
        float offset = OFFSET_VALUE + ((bottom == null) ? 0 : bottom.localPosition.y);
        // Example: local y 100, no bottom child and additionalZ 0 give (50 + 150) * 0.5 = 100, and
        // additionalZ 1 adds 50 to make 150.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, (transform.localPosition.y * 0.5f + offset)*0.5f + additionalZ * 50);
        // The world z assigned here overrides the local z above and includes the bottom offset.
        transform.position = new Vector3(transform.position.x, transform.position.y, (transform.localPosition.y * 0.5f + offset)*0.5f + additionalZ * 50);
    }        

    private void Update()
    {
        // Repositions every frame while in the editor, when CallOnUpdate is set, or while the
        // quest loader waits on a character animation.
        if (CallOnUpdate || !Application.isPlaying || TIO.Quests.QuestAndDialogueLoader.Instance.WaitOnCharacterAnimToFinish)
        {
            UpdatePos();
        }
    }
}
