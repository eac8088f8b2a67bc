/*
 * Makes a world object lootable. Awake fills its contents with empty slots plus one entry per
 * bounty item. When the party leader's collider enters the trigger, it shows either a loot tooltip
 * or a locked icon, and Update then polls the E key. Pressing E spends a matching key if needed
 * and opens the loot window on the shared contents list. Closing the loot overlay rebuilds that
 * list from what was left, and leaving the trigger removes the prompt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class LootableObject : MonoBehaviour
{
    private void Awake()
    {
        if (this.InspectIcon != null)
        {
            this.InspectIcon.SetActive(true);
        }
        // Only an object that wakes while NUM_LOOTS is zero gets five empty slots, and later ones
        // get one each. The counter is static, so it spans every instance and is raised at the end
        // of this method.
        int numEmptySlots = (LootableObject.NUM_LOOTS != 0) ? 1 : 5;
        LootableObjectData lootableObjectData = new LootableObjectData();
        for (int i = 0; i < numEmptySlots; i++)
        {
            LootDetails item = new LootDetails();
            item.looted = false;
            lootableObjectData.Contents.Add(item);
        }
        // Every lootable object appends all bounty items the party can loot, one entry each, keyed
        // by the item's uniqueID and marked not looted.
        List<Item> lootableItemsFromBounties = PartyManager.Instance.GetLootableItemsFromBounties();
        using (List<Item>.Enumerator enumerator = lootableItemsFromBounties.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                Item bountyItem = enumerator.Current;
                LootDetails bountyLoot = new LootDetails();
                bountyLoot.looted = false;
                bountyLoot.uniqueItemId = bountyItem.uniqueID;
                lootableObjectData.Contents.Add(bountyLoot);
            }
        }
        this.SetItemsInObject(lootableObjectData);
        LootableObject.NUM_LOOTS++;
    }

    /// <summary>
    /// Keeps the data's list by reference, so the rebuild in OnInventoryClosed edits this same
    /// list. KeyIndexRequired -1 unlocks the object and 0 gives it a unique lock, while any other
    /// value leaves RequiredKeyId as set on the component.
    /// </summary>
    public void SetItemsInObject(LootableObjectData data)
    {
        this.mItems = data.Contents;
        int keyIndexRequired = data.KeyIndexRequired;
        if (keyIndexRequired != -1)
        {
            if (keyIndexRequired == 0)
            {
                this.RequiredKeyId = ItemKeyLockType.UNIQUE_LOCK;
            }
        }
        else
        {
            this.RequiredKeyId = ItemKeyLockType.UNLOCKED;
        }
        if (this.LockedIcon != null)
        {
            this.LockedIcon.SetActive(false);
        }
        if (this.InspectIcon != null)
        {
            this.InspectIcon.SetActive(true);
        }
    }

    /// <summary>
    /// Runs only while the leader is inside the trigger, and moves the tooltip each frame with the
    /// same screen offset it was spawned with.
    /// </summary>
    private void Update()
    {
        if (this.mLootingActive)
        {
            if (this.ToolTip != null)
            {
                this.ToolTip.SetToScreenPositionByTransform(base.transform, new Vector3(35f, 65f, 0f));
            }
            // Empty means the party holds no key for this lock type.
            ShortGuid keyId = PartyManager.Instance.FindKeyItemId(this.RequiredKeyId);
            if (Input.GetKeyDown(KeyCode.E))
            {
                if (keyId != ShortGuid.Empty)
                {
                    // A found key leaves the guild inventory and clears the lock for good, so
                    // later presses open directly.
                    Item itemFromInventory = PartyManager.Instance.GetItemFromInventory(keyId);
                    if (itemFromInventory != null)
                    {
                        GuildManager.Instance.RemoveItemFromGuildInventory(itemFromInventory);
                        this.RequiredKeyId = ItemKeyLockType.UNLOCKED;
                    }
                }
                // Clears any earlier tooltip or message first, so repeated presses do not stack
                // UI.
                this.DestroyUiElements();
                if (this.RequiredKeyId != ItemKeyLockType.UNLOCKED)
                {
                    // mLootingActive stays true, so pressing E again retries once a key is held.
                    this.MessageUiObject = ConversationManager.Instance.ShowMessage("I need a key");
                }
                else
                {
                    if (this.LootingAnimator != null)
                    {
                        this.LootingAnimator.SetTrigger("open");
                    }
                    GameObject party = GameObject.FindGameObjectWithTag("Party");
                    PlayerInventory partyInventory = party.GetComponent<PlayerInventory>();
                    partyInventory.OpenLootWindow(this.mItems);
                    // Keeps a single handler across repeated opens; the handler removes itself only
                    // when a LootOverlay inventory closes.
                    EventManager.Instance.OnInventoryClosed -= this.OnInventoryClosed;
                    EventManager.Instance.OnInventoryClosed += this.OnInventoryClosed;
                }
            }
        }
    }

    /// <summary>
    /// Only the loot overlay closing counts; any other inventory leaves the handler subscribed.
    /// </summary>
    private void OnInventoryClosed(Inventory inventory)
    {
        if (inventory.tag == "LootOverlay")
        {
            if (this.LootingAnimator != null)
            {
                this.LootingAnimator.SetTrigger("close");
            }
            // Contents become whatever remained in the window, each new entry holding only a
            // uniqueItemId, so taken items are gone next time.
            this.mItems.Clear();
            for (int i = 0; i < inventory.ItemsInInventory.Count; i++)
            {
                LootDetails item = new LootDetails();
                item.uniqueItemId = inventory.ItemsInInventory[i].uniqueID;
                this.mItems.Add(item);
            }
            EventManager.Instance.OnInventoryClosed -= this.OnInventoryClosed;
            // Shows the prompt again, because opening the window destroyed the tooltip.
            this.ShowMessageToUser();
        }
    }

    private void OnTriggerEnter2D(Collider2D obj)
    {
        if (StateManager.Instance.CurrentGameState == GameState.PlayerControl)
        {
            if (obj.tag == "Player")
            {
                // Only the leader's own circle collider counts, so other colliders tagged Player
                // are ignored.
                CircleCollider2D leaderCollider = PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>();
                if (leaderCollider == obj)
                {
                    this.ShowMessageToUser();
                }
            }
        }
    }

    /// <summary>
    /// Sets looting active even when locked, so Update can still try a key on E. Basic and unique
    /// locks show the locked icon and hide the inspect icon, while UNLOCKED spawns the "E: Loot"
    /// tooltip.
    /// </summary>
    private void ShowMessageToUser()
    {
        this.mLootingActive = true;
        this.DestroyUiElements();
        ItemKeyLockType requiredKeyId = this.RequiredKeyId;
        if (requiredKeyId != ItemKeyLockType.BASIC_LOCK)
        {
            if (requiredKeyId != ItemKeyLockType.UNIQUE_LOCK)
            {
                if (requiredKeyId == ItemKeyLockType.UNLOCKED)
                {
                    this.ToolTip = PopupManager.Instance.SpawnGenPop(string.Empty, "E: Loot");
                    this.ToolTip.Show();
                    this.ToolTip.SetToScreenPositionByTransform(base.transform, new Vector3(35f, 65f, 0f));
                    this.ToolTip.SetWidth(100);
                    if (this.LockedIcon != null)
                    {
                        this.LockedIcon.SetActive(false);
                    }
                    if (this.InspectIcon != null)
                    {
                        this.InspectIcon.SetActive(true);
                    }
                }
            }
            else
            {
                this.LockedIcon.SetActive(true);
                this.InspectIcon.SetActive(false);
            }
        }
        else
        {
            this.LockedIcon.SetActive(true);
            this.InspectIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Nulls both references after removal, so Update and later calls skip them.
    /// </summary>
    private void DestroyUiElements()
    {
        if (this.MessageUiObject != null)
        {
            this.MessageUiObject.Shutdown();
            this.MessageUiObject = null;
        }
        if (this.ToolTip != null)
        {
            UnityEngine.Object.Destroy(this.ToolTip.gameObject);
            this.ToolTip = null;
        }
    }

    /// <summary>
    /// Uses the same leader check as entry, and leaving stops E handling and hides the locked icon.
    /// </summary>
    private void OnTriggerExit2D(Collider2D obj)
    {
        if (StateManager.Instance.CurrentGameState == GameState.PlayerControl)
        {
            if (obj.tag == "Player")
            {
                CircleCollider2D leaderCollider = PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>();
                if (leaderCollider == obj)
                {
                    this.DestroyUiElements();
                    this.mLootingActive = false;
                    if (this.LockedIcon != null)
                    {
                        this.LockedIcon.SetActive(false);
                    }
                }
            }
        }
    }

    private bool mLootingActive;

    public ItemKeyLockType RequiredKeyId;

    private MessageDisplayedInScene MessageUiObject;

    public GameObject LockedIcon;

    public GameObject InspectIcon;

    /// <summary>
    /// Static count of lootable objects woken so far, shared by all instances and read by Awake for
    /// the slot count.
    /// </summary>
    public static int NUM_LOOTS;

    private List<LootDetails> mItems = new List<LootDetails>();

    private GenPop ToolTip;

    public Animator LootingAnimator;
}
