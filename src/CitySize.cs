/// <summary>
/// Three city sizes, ordered Small, Medium, Large, as values 0 to 2.
/// </summary>
public enum CitySize
{
	Small,
	Medium,
	Large
}
