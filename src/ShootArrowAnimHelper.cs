/*
 * Spawns an arrow projectile from the shooting unit and flies it to the AbilityArrowShot target
 * point. TriggerShootArrowAtTargetAnim runs only in combat: it finds the stage object two levels
 * up, looks up the ArrowAttack skill, aims the arrow and starts DoArrowAnim. DoArrowAnim moves the
 * arrow linearly, destroys it and calls TargetHitByArrow to resolve the damage.
 */
using System.Collections;
using UnityEngine;

internal class ShootArrowAnimHelper : MonoBehaviour
{
    GameObject mArrow;
    Vector3 mFireToPosition;
    AbilityArrowShot mArrowAbility;
    public void TriggerShootArrowAtTargetAnim()
    {
        if (StateManager.Instance.CurrentGameState == GameState.Combat)
        {
            BaseUnitStageObject go = transform.parent.parent.gameObject.GetComponent<BaseUnitStageObject>();

            mArrow = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/Objects/ArrowProjectile.prefab"));
            mArrow.transform.position = go.GetCenterOfCharacter().position + new Vector3(0, 0, 0);
            mArrow.transform.localScale = new Vector3(-1, 1, 1);
            // Requires the character to own a skill whose IdName is ArrowAttack and which is an
            // AbilityArrowShot.
            mArrowAbility = go.CharacterClass.GetSkills().Find(s => s.IdName == "ArrowAttack") as AbilityArrowShot;
            mFireToPosition = mArrowAbility.FireAtPosition;

            Vector3 dir = mFireToPosition - mArrow.transform.position;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

            Quaternion originalRot = Quaternion.LookRotation(Vector3.forward);
            // Rotation is the atan2 angle plus 180 degrees about Z, paired with the mirrored x
            // scale: a target straight to the right gives angle 0 and a 180-degree turn, and one
            // straight above gives 90 and 270.
            originalRot *= Quaternion.Euler(0, 0, angle + 180f);

            mArrow.transform.localRotation = originalRot;



            StartCoroutine(DoArrowAnim());
        }
    }

    IEnumerator DoArrowAnim()
    {

        TinyTween.Vector3Tween tween = new TinyTween.Vector3Tween();

        float dist = Vector3.Distance(mArrowAbility.FireAtPosition, mArrow.transform.position);

        // Duration is distance divided by 1500, which gives a constant speed of 1500 units per
        // second: 750 units takes 0.5 seconds.
        tween.Start(mArrow.transform.position, mArrowAbility.FireAtPosition, dist / 1500f, TinyTween.ScaleFuncs.Linear);
        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            mArrow.transform.position = tween.CurrentValue;
            yield return null;
        }
        // The arrow is removed before the hit is resolved.
        GameObject.DestroyImmediate(mArrow);
        mArrowAbility.TargetHitByArrow();


    }
}
