/*
 * Animation-event helpers that hide or destroy this object or its parent, shake the camera, fire
 * an eyesOpen trigger on every Fire-tagged object, or play the configured SoundEffect.
 */
using System;
using UnityEngine;

internal class AnimCallbackHelper : MonoBehaviour
{
	public FModEvents SoundEffect = FModEvents.Count;

	public void SetInactive()
	{
		base.gameObject.SetActive(false);
	}

	public void DestroyThis()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public virtual void DestroyParent()
	{
		UnityEngine.Object.Destroy(base.transform.parent.gameObject);
	}

	public void ShakeScreen(float amount)
	{
		CameraAnimManager.Instance.AddCameraShake(CameraAnimManager.GetCamera().transform.position, amount, 0.225f);
	}

	public void PlayTrailerEyes()
	{
		GameObject[] array = GameObject.FindGameObjectsWithTag("Fire");
		for (int i = 0; i < array.Length; i++)
		{
			// Every Fire-tagged object is expected to carry an Animator.
			array[i].GetComponent<Animator>().SetTrigger("eyesOpen");
		}
	}

	public void PlaySound()
	{
		FModSounds.Instance.PlayOneShot(SoundEffect);
	}
}
