/// <summary>
/// Sets ShowDoor and maps keyRequired to a lock type: -1 gives unlocked, 0 a unique lock, other
/// values keep the default.
/// </summary>
public class DoorLock
{
    public ItemKeyLockType LockType;
    public bool ShowDoor;

    public DoorLock(int keyRequired, bool showDoor)
    {
        ShowDoor = showDoor;

        switch(keyRequired)
        {
            case (-1): { LockType = ItemKeyLockType.UNLOCKED; break; }
            case (0): { LockType = ItemKeyLockType.UNIQUE_LOCK; break; }
        }
    }
}
