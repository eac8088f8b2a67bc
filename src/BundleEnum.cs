/// <summary>
/// Seventeen bundle names, numbered 0 (Main) to 16 (OldArt) in order.
/// </summary>
public enum BundleEnum
{
	Main,
	ControllerIcons,
	Global,
	Art,
	UiArt,
	Art2,
	Anims,
	CharacterClasses,
	Enemies,
	Dungeons,
	Art3,
	Art4,
	Art5,
	Audio,
	Prefabs,
	Shaders,
	OldArt
}
