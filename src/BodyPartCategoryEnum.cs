/// <summary>
/// Six body parts; the trailing TOTAL equals 6, usable as a count.
/// </summary>
public enum BodyPartCategoryEnum
{
	Head,
	LeftArm,
	RightArm,
	MidSection,
	LeftLeg,
	RightLeg,
	TOTAL
}
