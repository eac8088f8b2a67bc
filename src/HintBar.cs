/*
 * Row of input hints created from a prefab under this object and tracked so they can be removed
 * per input or cleared. UiHintObject.SetHint destroys its object when no icon exists for the
 * input, so entries can become null, and both removal loops skip them.
 */
using System.Collections.Generic;
using UnityEngine;

public class HintBar : MonoBehaviour
{
	[SerializeField]
	private GameObject HintPrefab = null;

	private List<UiHintObject> Hints = new List<UiHintObject>();

	public void AddHint(TioInputAction input, string text)
	{
		GameObject hint = Instantiate(HintPrefab, transform);
		hint.GetComponent<UiHintObject>().SetHint(input, text);
		UiHintObject uiHint = hint.GetComponent<UiHintObject>();
		Hints.Add(uiHint);
	}

	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}

	public void RemoveHint(TioInputAction input)
	{
		for (int i = 0; i < Hints.Count; i++)
		{
			if (Hints[i] != null && Hints[i].Input == input)
			{
				Destroy(Hints[i].gameObject);
				// Stepping i back keeps the next entry from being skipped after the removal shifts
				// the list.
				Hints.RemoveAt(i--);
			}
		}
	}

	public void ClearHints()
	{
		for (int i = 0; i < Hints.Count; i++)
		{
			if (Hints[i] != null)
			{
				Destroy(Hints[i].gameObject);
			}
		}
		Hints = new List<UiHintObject>();
	}
}
