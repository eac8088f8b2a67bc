/*
 * Overrides the animation callback to destroy the parent GameObject rather than its own, which
 * also removes this object as its child.
 */
using UnityEngine;

internal class ExplodeIceAnimCallbackHelper : AnimCallbackHelper
{
	public override void DestroyParent()
	{
		GameObject.Destroy(transform.parent.gameObject);
	}
}
