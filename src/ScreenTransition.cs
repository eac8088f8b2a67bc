/*
 * Black full-screen fade that waits until quest and dialogue data are fully loaded, then fades
 * alpha from 1 to 0 over two seconds with sine ease-in and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TIO.Quests;
using TinyTween;

	public class ScreenTransition : MonoBehaviour
	{
		void Awake()
		{
			StartCoroutine(_doTransition());
		}

		private IEnumerator _doTransition ()
		{
			// wait for all data to load
			while (QuestAndDialogueLoader.IS_FULLY_LOADED == false)
			{
				yield return null;
			}

			Image img = GetComponent<Image>();
			// Stops blocking clicks as soon as the fade begins.
			img.raycastTarget = false;
			FloatTween alphaTween = new FloatTween();
			alphaTween.Start(1, 0, 2.0f, ScaleFuncs.SineEaseIn);

			while (alphaTween.State == TweenState.Running)
			{
				alphaTween.Update(Time.deltaTime);
				img.color = new Color(0, 0, 0, alphaTween.CurrentValue);
				yield return null;
			}

			GameObject.Destroy(gameObject);
		}
	}
