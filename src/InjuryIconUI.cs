/*
 * Icon for one category of injury location. UpdateInjuries stores the character and the category
 * and shows the icon only when a matching injury exists. Hovering fills the InjuryTooltip with a
 * category title and the text of the matching injuries.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InjuryIconUI : ShowHideOnMouseOver, IPointerEnterHandler, IPointerExitHandler
{
    private BaseClass Character;
    private InjuryLocationCategory Category;

    #region pointer events
    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        // Update Text
        string name = string.Empty;
        string desc = string.Empty;
        // A category outside these four leaves the title empty.
        switch (Category)
        {
            case InjuryLocationCategory.head:
                name = "Head Injury"; break;
            case InjuryLocationCategory.torso:
                name = "Torso Injury"; break;
            case InjuryLocationCategory.arm:
                name = "Arm Injury"; break;
            case InjuryLocationCategory.leg:
                name = "Leg Injury"; break;
        }

        int count = 0;
        foreach (var injury in Character.GetInjuries(true))
        {
            if (injury.InjuryCategory == Category)
            {
                // A newline goes only between entries, so the first injury has no leading blank
                // line; each entry is a colored label line followed by its description.
                if(count++ > 0)
                {
                    desc += "\n";
                }
                desc += "<color=#E0DBCA>" + injury.InjuryLabel + "</color>\n" + injury.Description;
            }
        }

        InjuryTooltip script = mLoadedObject.GetComponent<InjuryTooltip>();
        script.SetText(name, desc);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
    }
    #endregion

    public void UpdateInjuries(BaseClass bc, InjuryLocationCategory category)
    {
        Character = bc;
        Category = category;

        // Returns on the first match; if nothing matches, the icon is hidden.
        foreach (var injury in bc.GetInjuries(true))
        {
            if (injury.InjuryCategory == Category)
            {
                gameObject.SetActive(true);
                return;
            }
        }

        gameObject.SetActive(false);
    }
}
