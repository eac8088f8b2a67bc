/*
 * Shows one temporary attribute modifier as a hoverable icon with a tooltip. SetBuffOrDebuff must
 * run first, because UpdateText and OnPointerEnter both read the modifier it stores. The tooltip
 * shows that modifier's name and description.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class BuffDebuffMouseOverUI : ShowHideOnMouseOver
{
    TempAttributeModBase mTempAttribute;

    public bool ShowingAllBuffs;

    [SerializeField] public Image Icon;

    [SerializeField] public RectTransform Rt; 
    [SerializeField] public TextMeshProUGUI Text;

    public BuffBase BufforDebuffObj
    {
        // Yields null when the stored modifier is not a BuffBase.
        get { return mTempAttribute as BuffBase; }
    }

    public void SetBuffOrDebuff(TempAttributeModBase mod)
    {
        mTempAttribute = mod;

        if (mTempAttribute is BuffBase)
        {
            BuffBase buff = mTempAttribute as BuffBase;

            //// Instantiate and parent the prefab
            if (buff.ResourcePrefab != string.Empty)
            {
                // A buff whose ResourcePrefab is X loads Prefabs/UI/Combat/Buffs/X/X.prefab as a
                // child of Rt, and the static Icon is hidden so only the prefab shows.
                var prefab = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/Buffs/" + buff.ResourcePrefab + "/" + buff.ResourcePrefab + ".prefab"), Rt);
                Icon.enabled = false;
            }
        }
    }

    /// <summary>
    /// A value of zero or below leaves whatever text was shown before.
    /// </summary>
    public void UpdateText()
    {
        // Set Text
        if (mTempAttribute.Value > 0)
        {
            Text.SetText(mTempAttribute.Value.ToString());
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        // Update Text
        AbilityToolTipUi script = mLoadedObject.GetComponent<AbilityToolTipUi>();
        script.SetText(mTempAttribute.Name, mTempAttribute.Description);
    }
}
