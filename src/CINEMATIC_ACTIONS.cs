/// <summary>
/// Eight cinematic steps: movement, facing, damage, death, attack and awakening.
/// </summary>
public enum CINEMATIC_ACTIONS
{
	WALK,
	STOP,
	FACE_RIGHT,
	FACE_LEFT,
	DIE,
	TAKE_DAMAGE,
	ATTACK0,
	AWAKENING
}
