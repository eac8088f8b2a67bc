/*
 * Dialogue line entry with an optional portrait and a typewriter reveal. The SetData overloads
 * pick a party character, an NPC portrait by key, or no portrait. SetText then sizes the row and
 * starts _typeText when animating. IsAnimating stays true from Awake until the reveal ends or text
 * is set without animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using I2.Loc;

	public class EventTextListItem : ScriptedEventTextBase, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField]
		private TioPortraits Portrait = null;

		[SerializeField]
		private LinkText LinkText = null;

		private bool mSkipAnimatingText;

		public override void Awake()
		{
			base.Awake();
			IsAnimating = true;
		}

		public void MarkAsOld()
		{
		}

		public void OnPointerEnter (PointerEventData eventData)
		{
			LinkText.OnPointerEnter(eventData);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			LinkText.OnPointerExit(eventData);
		}

	public void SetData(BaseClass character, string text, bool animate)
		{
			Portrait.SetCharacter(character);
			Portrait.FadeInPortrait();
		SetText(character.CharacterInfo.FirstName + ": " + text, animate);
		}

	public void SetData(string portrait, string name, string text, bool animate)
	{
		Portrait.SetImage(DynamicDataManager.Instance.NpcPortraits[portrait]);
		Portrait.FadeInPortrait();
		SetText(name + ": " + text, animate);
	}

		public void SetData(string text, bool animate)
		{
			Portrait.gameObject.SetActive(false);
			// With no portrait, the text's left edge moves to 20 to take the freed space.
			Utility.RectSetLeft(Text.rectTransform, 20);
			SetText(text, animate);
		}

		public void SetText (string text, bool animate)
		{
			Text.SetText(text);
			Text.UpdateVertexData();
			Text.rectTransform.sizeDelta = new Vector2(Text.rectTransform.sizeDelta.x, Text.preferredHeight);
			// Row height is at least 50 while the portrait is active: text 32 high gives 50, text
			// 80 high gives 80.
			RT.sizeDelta = new Vector2(RT.sizeDelta.x, Mathf.Max(Portrait.gameObject.activeInHierarchy ? 50 : 0, Text.preferredHeight));

			if (animate)
			{
				Text.maxVisibleCharacters = 0;
				StartCoroutine(_typeText(text));
			}
			else
			{
				IsAnimating = false;
			}
		}

		public void SkipAnimatingText()
		{
			mSkipAnimatingText = true;
		}

		IEnumerator _typeText (string text)
		{
			// wait for it to be set
			yield return null;

			// Read after a one-frame wait, so textInfo reflects the new text.
			int totalVisibleCharacters = Text.textInfo.characterCount;  // Get # of Visible Character in text object
			int counter = 0;
			while (!mSkipAnimatingText)
			{
				// Values run from 0 to total and the loop breaks at total, so the modulo never
				// wraps: with 3 characters it shows 0, 1, 2, 3 at 25 ms steps.
				int visibleCount = counter % (totalVisibleCharacters + 1);
				Text.maxVisibleCharacters = visibleCount; // How many characters should TextMeshPro display?

				// Stop once the last character has been revealed.
				if (visibleCount >= totalVisibleCharacters)
				{
					break;
				}
					counter = counter + 1;

				yield return new WaitForSeconds(0.025f);
			}

			Text.maxVisibleCharacters = totalVisibleCharacters;
			// Only a natural finish pauses 0.7 s; resetting the skip flag afterwards lets the next
			// line animate.
			if (!mSkipAnimatingText)
			{
				yield return new WaitForSeconds(0.7f);
			}
			IsAnimating = false;

			mSkipAnimatingText = false;
		}
	}
