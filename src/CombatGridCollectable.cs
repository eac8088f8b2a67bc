/*
 * Places a one-shot pickup on a combat hex. When a character enters that hex, the pickup marks
 * itself consumed, plays its collect sound and hands the cell, the entering character and itself
 * to OnEnterCellCallback. It can also vanish without being collected, either when the character in
 * SelfDestructOnPlayerDeath dies or after a countdown of turn starts. Every path ends in Consume,
 * which sets the flag that blocks later pickups and fires the Animator's "Exit" trigger. Event
 * handlers are hooked in OnEnable and unhooked in OnDisable, and the end of combat destroys the
 * GameObject.
 */
using UnityEngine;

public class CombatGridCollectable : TioStageObject
{
    public FModEvents OnCollectSound = FModEvents.Count;
    public CombatGridCollectable.OnEnterObstacleCellCallback OnEnterCellCallback;
    private MyHexagon Hex;
    private bool Consumed;
    public BaseClass SelfDestructOnPlayerDeath;
    /// <summary>
    /// -1 turns the countdown off. Otherwise the value is tested before it is decremented, so 2
    /// survives two counted turn starts (2 to 1, 1 to 0) and is consumed on the third, which leaves
    /// the field at -1 so counting stops.
    /// </summary>
    public int SelfDestructInNumRounds = -1;

    public MyHexagon GetHex()
    {
        return this.Hex;
    }

    public void SetHex(MyHexagon h)
    {
        this.Hex = h;
    }

    public void OnEnable()
    {
        EventManager.Instance.OnCombatEnd += new EventManager.CombatEnd(this.OnCombatEnd);
        EventManager.Instance.OnCharacterDiedEvent += new EventManager.CharacterDiedEvent(this.Instance_OnCharacterDiedEvent);
        EventManager.Instance.OnStartCombatTurnEvent += new EventManager.StartCombatTurn(this.Instance_OnStartCombatTurnEvent);
        EventManager.Instance.OnEnterCombatCellEvent += new EventManager.EnterCombatCell(this.Instance_OnEnterCombatCellEvent);
    }

    private void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass obj)
    {
        // The pickup only happens when a callback is assigned, and Consume runs first so Consumed
        // is already true while the callback runs.
        if (!this.Consumed && (this.Hex == cell) && (this.OnEnterCellCallback != null))
        {
            this.Consume(true);
            this.OnEnterCellCallback(cell, obj, this);
        }
    }

    private void Instance_OnCharacterDiedEvent(BaseClass character)
    {
        if ((this.SelfDestructOnPlayerDeath != null) && (character == this.SelfDestructOnPlayerDeath))
        {
            this.Consume(false);
        }
    }

    private void Instance_OnStartCombatTurnEvent(BaseClass user)
    {
        // With an owner set, only that character's turn starts count down; without one, every turn
        // start counts.
        if (this.SelfDestructInNumRounds != -1)
        {
            if (this.SelfDestructOnPlayerDeath != null)
            {
                if (this.SelfDestructOnPlayerDeath == user)
                {
                    if (this.SelfDestructInNumRounds-- == 0)
                    {
                        this.Consume(false);
                    }
                }
            }
            else if (this.SelfDestructInNumRounds-- == 0)
            {
                this.Consume(false);
            }
        }
    }

    public void OnDisable()
    {
        EventManager.Instance.OnCombatEnd -= new EventManager.CombatEnd(this.OnCombatEnd);
        EventManager.Instance.OnCharacterDiedEvent -= new EventManager.CharacterDiedEvent(this.Instance_OnCharacterDiedEvent);
        EventManager.Instance.OnStartCombatTurnEvent -= new EventManager.StartCombatTurn(this.Instance_OnStartCombatTurnEvent);
        EventManager.Instance.OnEnterCombatCellEvent -= new EventManager.EnterCombatCell(this.Instance_OnEnterCombatCellEvent);
        if (base.enabled && (CombatEngineTIO.Instance != null))
        {
            this.OnCombatEnd(EndOfCombatReason.VICTORY);
        }
    }

    private void Consume(bool wasCollected)
    {
        this.Consumed = true;
        if (wasCollected)
        {
            FModSounds.Instance.PlayOneShot(this.OnCollectSound);
        }
        Animator component = base.GetComponent<Animator>();
        if (component == null)
        {
            component = base.GetComponentInChildren<Animator>();
        }
        if (component != null)
        {
            component.SetTrigger("Exit");
        }
    }

    public void OnCombatEnd(EndOfCombatReason reason)
    {
        Object.Destroy(base.gameObject);
    }

    public delegate void OnEnterObstacleCellCallback(Cell cell, BaseClass obj, CombatGridCollectable cgo);
}
