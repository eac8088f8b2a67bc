/*
 * Roots a character so it cannot move or sprint.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class DebuffRestrain : DebuffBase
{
    public DebuffRestrain(BaseClass character, BaseClass secondaryCharacter, int roundsTolast)
        : base(character, secondaryCharacter, roundsTolast, ResistType.RESTRAIN)
    {
        mResourceIcon = "rooted";
        mName = "Root";
        mDescription = "Unable to Move or Sprint.";
        this.IconClassName = "debuffrestrained";
    }

    public override bool ProcessNextTurn( BaseClass character ) {
        bool res = base.ProcessNextTurn( character );
        if (this.Character.PreventMovingInCombat) {
            // The status text is delayed through a coroutine that the SystemsManager runs.
            SystemsManager.Instance.StartChildCoroutine(ShowStatusText());
        }
        return res;
    }

    IEnumerator ShowStatusText() {
        // Waits 0.2 seconds, then for any combat camera animation to finish, so the text is not
        // shown mid-move.
        yield return new WaitForSeconds(0.2f);
        while (CameraAnimManager.Instance.IsCombatCameraAnimating) {
            yield return null;
        }
        AddStatusText();
    }
}
