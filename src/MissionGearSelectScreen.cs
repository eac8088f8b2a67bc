using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The provisions page before a mission: the party's portraits sit in slots (children with a
/// CharacterSlotProvisionsPage) and can be dragged between them; the slot order is the party
/// order. IsUp tells whether the page is open, so items given meanwhile go to the party.
/// </summary>
public class MissionGearSelectScreen : MonoBehaviour
{
    public static bool IsUp { get; private set; }

    void OnEnable()
    {
        IsUp = true;
    }

    void OnDisable()
    {
        IsUp = false;
    }

    /// <summary>
    /// Sets the party order to the order of the slots, top to bottom.
    /// </summary>
    public void ReOrderParty()
    {
        List<BaseClass> ordered = new List<BaseClass>();
        foreach (CharacterSlotProvisionsPage slot in GetComponentsInChildren<CharacterSlotProvisionsPage>())
        {
            Transform icon = slot.transform.Find("PlayerIcon");
            if (icon != null)
            {
                ordered.Add(icon.GetComponent<CharacterUiDraggable>().Character);
            }
        }
        PartyManager.Instance.SetOrder(ordered);
    }
}
