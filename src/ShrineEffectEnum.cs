/// <summary>
/// Effects a shrine option grants.
/// </summary>
public enum ShrineEffectEnum
{
    FocusChangeWeakest,
    HpChangeWeakest,
    FocusChangeAll,
    ReceiveGold
}
