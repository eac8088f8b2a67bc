/*
 * A draggable character portrait. Beginning a drag records the start slot and position, lifts the
 * portrait to its grandparent and stores it in the static CurrentObjectBeingDragged. Drop handlers
 * such as the grid slots reparent the portrait and clear that field, which Unity calls before
 * OnEndDrag. A field that is still set at drag end therefore means no drop, and the portrait snaps
 * back. Right-click toggles party membership through the GuildMemberInfoTxt card for the same
 * character.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterUiDraggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    static public GameObject CurrentObjectBeingDragged = null;

    public BaseClass Character;

    Vector3 mStartPosition;
    Transform mStartSlot;

    public Transform LastSlot
    {
        get
        {
            return mStartSlot;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        mStartPosition = transform.position;
        mStartSlot = transform.parent;
        EventManager.Instance.TriggerDragStartCharacterPortraitUi(this);
        transform.SetParent(transform.parent.parent, false);
        CurrentObjectBeingDragged = gameObject;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = TioInputManager.Instance.CursorPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(CurrentObjectBeingDragged != null) // If this is not null then we didn't drag and drop the object anywhere so just reset it.
        {
            CurrentObjectBeingDragged = null;
            transform.position = mStartPosition;
            // Passing true keeps the world position just restored, so the portrait returns exactly
            // to where it started.
            transform.SetParent(mStartSlot, true);
        }
        EventManager.Instance.TriggerDragEndCharacterPortraitUi();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Right click
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            // Find recruit member
            GuildMemberInfoTxt[] cards = FindObjectsOfType<GuildMemberInfoTxt>();
            // Only the first card whose UNIQUE_ID matches is toggled; if no card matches, the
            // click does nothing.
            for(int i=0; i<cards.Length; ++i)
            {
                if (cards[i].Character.UNIQUE_ID == Character.UNIQUE_ID)
                {
                    cards[i].TogglePartyMemberActive();
                    break;
                }
            }

        }
    }
}
