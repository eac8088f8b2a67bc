/*
 * Records which hovered object spawned this popup; ShowHideOnMouseOver sets it.
 */
using UnityEngine;

public class ShowHideOnMouseOverObjBase : MonoBehaviour 
{
	public GameObject MouseOverObject;
}
