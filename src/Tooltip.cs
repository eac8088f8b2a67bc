using UnityEngine;

/// <summary>
/// The item tooltip panel of the inventory screens (the object tagged "Tooltip").
/// </summary>
public class Tooltip : MonoBehaviour
{
	public void deactivateTooltip()
	{
		gameObject.SetActive(false);
	}
}
