/*
 * Shows one event marker over a dungeon tile, together with a hover tooltip. ShowIcon checks the
 * tile in a fixed order (entrance, exit, keywords in the scripted event name, battle encounter,
 * discovered secret), turns on the first matching icon, fades it in and fills the tooltip item.
 * The fade coroutine sets ShowingIcon only once a fade finishes, and MarkAsVisited relies on that
 * flag before it overlays the visited marker.
 */
using System.Collections;
using UnityEngine;

public class DungeonTileEventIcon : MonoBehaviour
{
    [SerializeField]
    private GameObject BossIcon;
    [SerializeField]
    private GameObject CombatIcon;
    [SerializeField]
    private GameObject EntranceIcon;
    [SerializeField]
    private GameObject LootIcon;
    [SerializeField]
    private GameObject LootLockedIcon;
    [SerializeField]
    private GameObject MissionIcon;
    [SerializeField]
    private GameObject NpcIcon;
    [SerializeField]
    private GameObject ReadingIcon;
    [SerializeField]
    private GameObject SecretIcon;
    [SerializeField]
    private GameObject ShrineIcon;
    [SerializeField]
    private GameObject TrapIcon;
    [SerializeField]
    private GameObject VoidBreachIcon;
    [SerializeField]
    private GameObject FloorDownIcon;
    [SerializeField]
    private GameObject FloorUpIcon;
    [SerializeField]
    private GameObject FloorUpDownIcon;
    [SerializeField]
    private GameObject HazardIcon;
    [SerializeField]
    private GameObject Visited;
    [SerializeField]
    private GameObject MouseCollision;

    /// <summary>
    /// Set only at the end of a completed fade, so an icon that was already opaque never lets the
    /// visited marker appear.
    /// </summary>
    private bool ShowingIcon;
    /// <summary>
    /// One tooltip item per icon, created with a fresh id; SetEventTooltip overwrites its name and
    /// description.
    /// </summary>
    private Item mToolTipInfo = new Item(ShortGuid.NewGuid());

    // Use this for initialization
    void Awake()
    {
        // The hover area stays off until a tooltip is set, so a tile with no matching event shows
        // no tooltip.
        MouseCollision.SetActive(false);
    }

    private void SetEventTooltip(string title, string description)
    {
        mToolTipInfo.itemName = title;
        mToolTipInfo.itemDesc = description;
        MouseCollision.SetActive(true);
    }

    public void MarkAsVisited(bool isCurrentTile)
    {
        // Skipped for the tile the party is standing on and for any icon that has not finished
        // fading in.
        if(ShowingIcon && !isCurrentTile)
        {
            Visited.SetActive(true);
            StartCoroutine(_showIcon(Visited.GetComponent<SpriteRenderer>()));
        }
    }

    public void ShowIcon(TileObject TileObject)
    {
        // The object is activated before any coroutine starts, because Unity cannot start a
        // coroutine on an inactive object.
        gameObject.SetActive(true);

        if (TileObject.isEntrance)
        {
            EntranceIcon.SetActive(true);
            StartCoroutine(_showIcon(EntranceIcon.GetComponent<SpriteRenderer>()));
            
            SetEventTooltip("Entrance", string.Empty);
        }
        else if(TileObject.isExit)
        {
            MissionIcon.SetActive(true);
            StartCoroutine(_showIcon(MissionIcon.GetComponent<SpriteRenderer>()));
            
            SetEventTooltip("Goal", string.Empty);
        }
        else if (TileObject.scriptedEventName.ToLowerInvariant().Contains("hazard."))
        {
            HazardIcon.SetActive(true);
            StartCoroutine(_showIcon(HazardIcon.GetComponent<SpriteRenderer>()));

            SetEventTooltip("Hazard Detected", string.Empty);
        }
        else if (TileObject.scriptedEventName.ToLowerInvariant().Contains("trap."))
        {
            TrapIcon.SetActive(true);
            StartCoroutine(_showIcon(TrapIcon.GetComponent<SpriteRenderer>()));

            SetEventTooltip("Trap Detected", string.Empty);
        }
        else if (TileObject.scriptedEventName.ToLowerInvariant().Contains("bossbattle"))
        {
            BossIcon.SetActive(true);
            StartCoroutine(_showIcon(BossIcon.GetComponent<SpriteRenderer>()));
            SetEventTooltip("Boss Battle", string.Empty);
        }
        else if (TileObject.scriptedEventName.ToLowerInvariant().Contains("loot"))
        {
            LootIcon.SetActive(true);
            StartCoroutine(_showIcon(LootIcon.GetComponent<SpriteRenderer>()));

            SetEventTooltip("Loot", string.Empty);
        }
        else if (TileObject.scriptedEventName != string.Empty)
        {
            NpcIcon.SetActive(true);
            StartCoroutine(_showIcon(NpcIcon.GetComponent<SpriteRenderer>()));

            SetEventTooltip("Event", string.Empty);
        }
        else if (TileObject.battleEncounter != null)
        {
            CombatIcon.SetActive(true);
            StartCoroutine(_showIcon(CombatIcon.GetComponent<SpriteRenderer>()));
            SetEventTooltip("Enemies Detected", string.Empty);
        }
        else if (TileObject.secret != null && TileObject.secret.Discovered)
        {
            SecretIcon.SetActive(true);
            StartCoroutine(_showIcon(SecretIcon.GetComponent<SpriteRenderer>()));

            SetEventTooltip("Secret", string.Empty);
        }

    }

    protected IEnumerator _showIcon(SpriteRenderer icon)
    {
        // Only a fully transparent sprite is faded, so calling this again on a visible icon does
        // nothing.
        if (icon.color.a == 0)
        {
            TinyTween.FloatTween tween = new TinyTween.FloatTween();
            // Alpha rises linearly from 0 to 1 over 0.8 seconds, which is about 48 frames at 60
            // frames per second.
            tween.Start(0, 1, 0.8f, TinyTween.ScaleFuncs.Linear);

            while (tween.State == TinyTween.TweenState.Running)
            {
                tween.Update(Time.deltaTime);

                // The color is reset to white on every frame, so any tint set on the sprite is
                // replaced during the fade.
                icon.color = new Color(1, 1, 1, tween.CurrentValue);

                yield return null;
            }
            ShowingIcon = true;
        }
    }
}
