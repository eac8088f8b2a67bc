/*
 * Left/right selector that cycles through a list of strings and shows the current one. SetTextList
 * resets to index 0 and stores callbacks that each press calls with the new index.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

	public class TextSelector : MonoBehaviour
	{
		public delegate void OnPressCallback (int newIndex);

		[SerializeField]
		private TextMeshProUGUI Text = null;

		[SerializeField]
		private TextMeshProUGUI Label = null;

		public List<string> TextList = new List<string>();

		private OnPressCallback LeftCb = null;

		private OnPressCallback RightCb = null;

		public bool Wrap = true;

		private int Index = 0;

		public void Awake()
		{
		}

		public int GetIndex()
		{
			return Index;
		}

		public void SetLabel(string label)
		{
			Label.SetText(label);
		}

		public void SetTextList(List<string> list, OnPressCallback leftCb, OnPressCallback rightCb)
		{
			TextList = list;
			SetIndex(0);
			LeftCb = leftCb;
			RightCb = rightCb;
		}

		public void SetIndex(int index)
		{
			// With Wrap, one step below 0 goes to the last entry and one past the end goes to 0.
			// Without it the index clamps, so 5 in a 3-entry list gives 2. The list needs at least
			// one entry, because TextList[Index] is always read.
			if (Wrap)
			{
				Index = index;
				if (Index < 0)
				{
					Index = TextList.Count - 1;
				}
				else if (Index >= TextList.Count)
				{
					Index = 0;
				}
			}
			else
			{
				Index = Mathf.Min(TextList.Count - 1, Mathf.Max(0, index));
			}
			Text.SetText(TextList[Index]);
		}

		public void OnLeftPress()
		{
			SetIndex(Index - 1);
			if (LeftCb != null)
			{
				LeftCb(Index);
			}
		}

		public void OnRightPress()
		{
			SetIndex(Index + 1);
			if (RightCb != null)
			{
				RightCb(Index);
			}
		}
	}
