using UnityEngine;

public class Teleporter : MonoBehaviour
{
    public TileObject tile;
    public SpriteRenderer Icon;
    public SpriteRenderer LockIcon;
    public GameObject Door;
    public bool isDoorGoingUp = true;
    private MessageDisplayedInScene MessageUiObject;
    private bool TryingToOpenDoor;
    public TeleporterTransitionType TransitionType = TeleporterTransitionType.NONE;

    private void Start()
    {
        // Expects the parent to carry a DungeonTile; with a Door assigned, DoorLocks must hold at
        // least one entry, since index 0 is read.
        this.tile = base.transform.parent.gameObject.GetComponent<DungeonTile>().mTileObject;
        if (this.Door != null)
        {
            // An unlocked lock with ShowDoor false means no visible door: the door is hidden and
            // the plain Icon is shown instead of LockIcon.
            if ((this.tile.DoorLocks[0].LockType == ItemKeyLockType.UNLOCKED) && !this.tile.DoorLocks[0].ShowDoor)
            {
                this.Door.SetActive(false);
                this.SetDoorLockedState(false);
            }
            else
            {
                this.Door.SetActive(true);
                this.SetDoorLockedState(true);
            }
        }
        else
        {
            this.SetDoorLockedState(false);
        }
    }

    private void SetDoorLockedState(bool locked)
    {
        this.Icon.gameObject.SetActive(!locked);
        if (this.LockIcon != null)
        {
            this.LockIcon.gameObject.SetActive(locked);
        }
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
        if (((StateManager.Instance.CurrentGameState == EnumGameState.RUNNING) && (collider.tag == "Player")) && (PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>() == collider))
        {
            // An empty lock list also counts as open. Any other case, including an unlocked lock
            // with ShowDoor true, needs an E press in Update.
            if ((this.tile.DoorLocks.Count == 0) || ((this.tile.DoorLocks[0].LockType == ItemKeyLockType.UNLOCKED) && !this.tile.DoorLocks[0].ShowDoor))
            {
                this.DoTeleport();
            }
            else
            {
                this.TryingToOpenDoor = true;
                this.ShowMessageToUser();
            }
        }
    }

    public void Update()
    {
        BaseClass leader = PartyManager.Instance.GetLeader();
        if (leader != null)
        {
            float distance = Vector2.Distance((Vector2)leader.StageObject.GetStagePosition(), (Vector2)base.transform.position);
            // Alpha is 1 up to 300 units and falls linearly to the 0.25 floor at 412.5 units; at
            // 375 units it is (150 - 75) / 150 = 0.5.
            float alpha = Mathf.Max(0.25f, Mathf.Min(1f, ((150f - (distance - 300f)) / 150f)));
            if (this.Icon.gameObject.activeInHierarchy)
            {
                this.Icon.color = new Color(this.Icon.color.r, this.Icon.color.g, this.Icon.color.b, alpha);
            }
            else if (this.LockIcon != null)
            {
                this.LockIcon.color = new Color(this.Icon.color.r, this.Icon.color.g, this.Icon.color.b, alpha);
            }
            if ((StateManager.Instance.CurrentGameState == EnumGameState.RUNNING) && this.TryingToOpenDoor)
            {
                ShortGuid guid = PartyManager.Instance.FindKeyItemId(this.tile.DoorLocks[0].LockType);
                if (UnityEngine.Input.GetKeyDown(KeyCode.E))
                {
                    // A key is spent only when its id is found and the item is still in the
                    // inventory; otherwise the lock stays as it is.
                    if (guid != ShortGuid.Empty)
                    {
                        Item itemFromInventory = PartyManager.Instance.GetItemFromInventory(guid);
                        if (itemFromInventory != null)
                        {
                            GuildManager.Instance.RemoveItemFromGuildInventory(itemFromInventory);
                            this.tile.DoorLocks[0].LockType = ItemKeyLockType.UNLOCKED;
                            FModSounds.Instance.PlayOneShot(FModEvents.UnlockWithKey);
                            this.SetDoorLockedState(false);
                        }
                    }
                    if (this.MessageUiObject != null)
                    {
                        this.MessageUiObject.Shutdown();
                        this.MessageUiObject = null;
                    }
                    // Re-reads the lock, so both a just-used key and an already unlocked shown
                    // door lead to the teleport.
                    if (this.tile.DoorLocks[0].LockType == ItemKeyLockType.UNLOCKED)
                    {
                        this.TryingToOpenDoor = false;
                        this.DoTeleport();
                    }
                    else
                    {
                        this.MessageUiObject = ConversationManager.Instance.ShowMessage("I need a key");
                    }
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D obj)
    {
        if (((StateManager.Instance.CurrentGameState == EnumGameState.RUNNING) && (obj.tag == "Player")) && (PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>() == obj))
        {
            if (this.MessageUiObject != null)
            {
                this.MessageUiObject.Shutdown();
                this.MessageUiObject = null;
            }
            this.TryingToOpenDoor = false;
        }
    }

    private void ShowMessageToUser()
    {
        // Basic and unique locks show the same prompt; any other lock type shows nothing and
        // leaves MessageUiObject as it was.
        switch (this.tile.DoorLocks[0].LockType)
        {
            case ItemKeyLockType.BASIC_LOCK:
                this.MessageUiObject = ConversationManager.Instance.ShowMessage("E: Use key if available");
                break;

            case ItemKeyLockType.UNIQUE_LOCK:
                this.MessageUiObject = ConversationManager.Instance.ShowMessage("E: Use key if available");
                break;

            case ItemKeyLockType.UNLOCKED:
                this.MessageUiObject = ConversationManager.Instance.ShowMessage("E: Open Door");
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// The door leads off the stage, back to the dungeon's tile map.
    /// </summary>
    private void DoTeleport()
    {
        // Called from trigger entry for an open door and from Update after a successful E press.
        TioDungeons.Instance.ShowTileView();
    }
}
