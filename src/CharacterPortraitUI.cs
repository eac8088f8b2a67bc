/*
 * Passes pointer hover on a character portrait to its PlayerStatsUI, calling OnOver on enter and
 * OnOff on exit, and plays the portrait's Damage animation trigger on request; clicks do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterPortraitUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField] private Animator AnimController;
    [SerializeField] private PlayerStatsUI TioPlayerStats;

    public void RunAttackAnim()
    {
        AnimController.SetTrigger("Damage");
    }

    #region Drag and Drop

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        TioPlayerStats.OnOver();
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        TioPlayerStats.OnOff();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }
    #endregion
}
