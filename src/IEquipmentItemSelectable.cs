/// <summary>
/// Callback contract for item selection, with an equip flag, and for mouse enter or exit.
/// </summary>
public interface IEquipmentItemSelectable
{
	void ItemSelected(Item item, bool equipItem);

	void MouseOver(Item item);
	void MouseExit(Item item);
}
