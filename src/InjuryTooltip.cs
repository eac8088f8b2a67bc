using TMPro;
using UnityEngine;

/// <summary>
/// The tooltip shown over an injury icon: a title and the injuries' text.
/// </summary>
public class InjuryTooltip : MonoBehaviour
{
	[SerializeField] TextMeshProUGUI Title;
	[SerializeField] TextMeshProUGUI Body;

	public void SetText(string title, string body)
	{
		Title.SetText(title);
		Body.SetText(body);
	}
}
