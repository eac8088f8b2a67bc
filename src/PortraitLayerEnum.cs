/// <summary>
/// Portrait layers in drawing order, bottom first.
/// </summary>
public enum PortraitLayerEnum
{
	Base,
	Aging,
	Eyes,
	Scars,
	Tattoos,
	Eyebrows,
	Hair,
	Apparel,
	Headwear,
	FacialHair
}
