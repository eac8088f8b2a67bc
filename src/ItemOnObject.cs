/*
 * Keeps one inventory or store slot's visuals in step with the Item it holds. Start decides from
 * the presence of a PurchaseItem component whether the slot is a store entry or a regular one and
 * finds its text fields. Update then refreshes the count text when itenCount changes, re-applies
 * the icon every frame and hands the current item to whichever of PurchaseItem, ProvisionsItem or
 * ConsumeItem is attached.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemOnObject : MonoBehaviour {

    public Item item;

    TextMeshProUGUI text;
    TextMeshProUGUI costText;
    Image image;

    bool IsStoreItem = false;
    ItemAttribute cost;

    
	// Use this for initialization
	void Start () {

        if (GetComponent<PurchaseItem>() != null)
        {
            IsStoreItem = true;
            // Store slots find their text children by name, while regular slots rely on child 1
            // being the count text; both rely on child 0 holding the Image.
            text = transform.Find("NumAvailableText").GetComponent<TextMeshProUGUI>();
            costText = transform.Find("CostText").GetComponent<TextMeshProUGUI>();
        }
        else
        {
            //For displaying amount
            text = transform.GetChild(1).GetComponent<TextMeshProUGUI>();
            text.enabled = true;
        }
        image = transform.GetChild(0).GetComponent<Image>();

        transform.GetChild(0).GetComponent<Image>().sprite = item.itemIcon;

        SetText();
      
	}

    /// <summary>
    /// Starts at -1 so the first Update sees a difference from any real count and refreshes the
    /// text once.
    /// </summary>
    int oldItemCount = -1;

    void SetText()
    {
        if (IsStoreItem)
        {
            text.SetText(string.Empty);
        }
        else if(item.maxStack > 1)
        {
            // Only stackable items (maxStack above 1) show a number, e.g. 10 potions show "10";
            // store slots and single items show nothing.
            text.SetText(string.Empty + item.itenCount) ;
        }
        else
        {
            text.SetText(string.Empty);
        }
    }

    void Update()
    {
        if(item.itenCount != oldItemCount)
        {
            oldItemCount = item.itenCount;
            SetText();
        }

        //Only update cost in store items
        if(IsStoreItem && cost == null)
        {
            // The search repeats every frame until an attribute named AttributeName.COST is found,
            // after which the cached one is kept.
            cost = item.itemAttributes.Find(a => (a.attributeName == AttributeName.COST));
        }

        image.sprite = item.itemIcon;

        // Only the first matching component in this order receives the item.
        if (gameObject.GetComponent<PurchaseItem>() != null)
        {
            GetComponent<PurchaseItem>().item = item;
        }
        else if (gameObject.GetComponent<ProvisionsItem>() != null)
        {
            GetComponent<ProvisionsItem>().item = item;
        }
        else if (GetComponent<ConsumeItem>() != null)
        {
            GetComponent<ConsumeItem>().item = item;
        }
    }

    //Use when inserting Item into inventory slot
    public bool IsItemEnabled
    {
        get
        {
            // True only when alpha is exactly 1; SetItemEnabled uses 0.2 for the disabled look.
            return GetComponent<CanvasGroup>().alpha == 1;
        }
    }

    //Use when inserting Item into inventory slot
    public void SetItemEnabled(bool enabled)
    {
        if (enabled)
        {
            GetComponent<CanvasGroup>().alpha = 1f;
        }
        else
        {
            GetComponent<CanvasGroup>().alpha = 0.2f;
        }
    }
}
