/// <summary>
/// The tutorial tooltips, in the order the combat tutorial reaches them.
/// </summary>
public enum TutorialToolTipType
{
    MOVE_TO_SPOT_TUTORIAL,
    USE_WAIT_TUTORIAL,
    CINDER_TUTORIAL,
    USE_ITEM_TUTORIAL,
    KNOCKBACK_TUTORIAL,
    FLANKING_TUTORIAL,
    FLANKING_TUTORIAL2,
    KNOCKBACK_TUTORIAL_PT2,
    USE_POTION_ON_SELF_TUTORIAL,
    CINDER_TUTORIAL_PT2,
    LOW_HEALTH
}
