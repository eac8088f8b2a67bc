/*
 * Data holder for an incense grid button: serialized text fields, the incense, its camping screen,
 * an index and a radial meter, with no methods of its own.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class CampingIncenseButton : GridListItem, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
	[SerializeField]
	private TextMeshProUGUI Text = null;

	[SerializeField]
	private TextMeshProUGUI IncenseName = null;

	[SerializeField]
	private TextMeshProUGUI TimeCost = null;

	public CampingIncense Incense;

	public CampingScreen Screen;

	public int Index = 0;

	[SerializeField]
	public TioRadialMeter RadialMeter = null;
}
