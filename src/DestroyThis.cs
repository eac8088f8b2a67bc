/*
 * Destroys its GameObject once DestroyTime seconds of frame time have built up; a DestroyTime of 0
 * or less destroys it on the first Update.
 */
using UnityEngine;

public class DestroyThis : MonoBehaviour
{
	private float mTimer;

	public float DestroyTime = 1f;
	public void Start()
	{
		
	}

	void Update()
	{
		mTimer += Time.deltaTime;

		if (mTimer >= DestroyTime)
		{
			Destroy(gameObject);
		}
	}
}
