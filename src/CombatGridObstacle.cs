/*
 * Blocks a combat hex with a damageable obstacle. SetHex marks the cell taken and links it back to
 * the obstacle, and for untargettable obstacles it also hides the hex object. TakeDamage lowers
 * Health, and once Health reaches zero or less it plays the destruction sound, frees the cell and
 * fires the Animator's "Exit" trigger. OnEnable registers the obstacle in
 * CombatEngineTIO.Instance.CombatObstacles and hooks the combat events. The death trigger and the
 * countdown both destroy the obstacle through TakeDamage rather than through a separate path.
 */
using UnityEngine;

public class CombatGridObstacle : TioStageObject
{
    public float Health = 1f;
    public bool IsTargettable;
    public FModEvents DestructionSound = FModEvents.ObstacleDestruction;
    public CombatGridObstacle.OnEnterObstacleCellCallback OnEnterCellCallback;
    public float Width = 0f;
    private MyHexagon Hex;
    public BaseClass SelfDestructOnPlayerDeath;
    /// <summary>
    /// -1 disables the countdown. The value is compared before it is decremented, so 1 lets one
    /// counted turn start pass (1 to 0) and destroys the obstacle on the next one.
    /// </summary>
    public int SelfDestructInNumRounds = -1;

    public MyHexagon GetHex()
    {
        return this.Hex;
    }

    public void SetHex(MyHexagon h)
    {
        // The old hex's flags are reset only when h is null; a non-null h overwrites Hex without
        // touching the previous cell.
        if ((this.Hex != null) && (h == null))
        {
            this.Hex.IsTaken = false;
            this.Hex.Obstacle = null;
            this.Hex.ForceUntargettable = false;
        }
        this.Hex = h;
        if (this.Hex != null)
        {
            this.Hex.IsTaken = true;
            this.Hex.Obstacle = this;
            if ((this.Hex != null) && !this.IsTargettable)
            {
                this.Hex.ForceUntargettable = true;
                this.Hex.gameObject.SetActive(false);
            }
        }
    }

    public void OnEnable()
    {
        EventManager.Instance.OnCombatEnd += new EventManager.CombatEnd(this.OnCombatEnd);
        CombatEngineTIO.Instance.CombatObstacles.Add(this);
        EventManager.Instance.OnCharacterDiedEvent += new EventManager.CharacterDiedEvent(this.Instance_OnCharacterDiedEvent);
        EventManager.Instance.OnStartCombatTurnEvent += new EventManager.StartCombatTurn(this.Instance_OnStartCombatTurnEvent);
        EventManager.Instance.OnEnterCombatCellEvent += new EventManager.EnterCombatCell(this.Instance_OnEnterCombatCellEvent);
    }

    private void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass obj)
    {
        // There is no consumed flag here, so the callback fires on every entry into this hex.
        if ((this.Hex == cell) && (this.OnEnterCellCallback != null))
        {
            this.OnEnterCellCallback(cell, obj, this);
        }
    }

    private void Instance_OnCharacterDiedEvent(BaseClass character)
    {
        if ((this.SelfDestructOnPlayerDeath != null) && (character == this.SelfDestructOnPlayerDeath))
        {
            // 100000 damage takes Health to zero or below for any Health under 100000, so the
            // destruction path in TakeDamage runs.
            this.TakeDamage(100000f);
        }
    }

    private void Instance_OnStartCombatTurnEvent(BaseClass user)
    {
        if (this.SelfDestructInNumRounds != -1)
        {
            if (this.SelfDestructOnPlayerDeath != null)
            {
                if (this.SelfDestructOnPlayerDeath == user)
                {
                    if (this.SelfDestructInNumRounds-- == 0)
                    {
                        this.TakeDamage(100000f);
                    }
                }
            }
            else if (this.SelfDestructInNumRounds-- == 0)
            {
                this.TakeDamage(100000f);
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
            CombatEngineTIO.Instance.CombatObstacles.Remove(this);
            this.OnCombatEnd(EndOfCombatReason.VICTORY);
        }
    }

    public void TakeDamage(float num)
    {
        this.TakeDamage(num, true);
    }

    public void TakeDamage(float num, bool playSoundOnDestruction)
    {
        // Health is not clamped, so each later call at zero or below repeats the sound and the
        // Exit trigger; only the hex release is skipped once Hex is null.
        this.Health -= num;
        if (this.Health <= 0f)
        {
            FModSounds.Instance.PlayOneShot(this.DestructionSound);
            if (this.Hex != null)
            {
                this.Hex.IsTaken = false;
                this.Hex.ForceUntargettable = false;
                this.Hex.Obstacle = null;
                this.Hex = null;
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
    }

    public void OnCombatEnd(EndOfCombatReason reason)
    {
        // Drops the links between hex and obstacle but leaves IsTaken and ForceUntargettable as
        // set, and does not destroy the GameObject.
        if (this.Hex != null)
        {
            this.Hex.Obstacle = null;
            this.Hex = null;
        }
    }

    public delegate void OnEnterObstacleCellCallback(Cell cell, BaseClass obj, CombatGridObstacle cgo);
}
