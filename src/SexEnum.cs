/// <summary>
/// The code spells the sexes both ways; Male and Female are the same values as MALE and FEMALE.
/// </summary>
public enum SexEnum
{
	MALE,
	FEMALE,
	Male = MALE,
	Female = FEMALE
}
