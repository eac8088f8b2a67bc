/// <summary>
/// Systems/injuryData.json: the weights of each body category and of each location inside it (each
/// group sums to about 1), and the chances that decide when a hit injures.
/// </summary>
public class InjuryHitPercJson
{
	public float Head;
	public float Skull;
	public float Jaw;
	public float Nose;
	public float Neck;
	public float LeftEar;
	public float RightEar;
	public float LeftEye;
	public float RightEye;
	public float Concussion;

	public float LeftArm;
	public float RightArm;
	public float Shoulder;
	public float Elbow;
	public float Forearm;
	public float Hand;

	public float MidSection;
	public float CollarBone;
	public float Sternum;
	public float RibCageLeft;
	public float RibCageRight;
	public float Spine;
	public float Heart;
	public float Groin;

	public float LeftLeg;
	public float RightLeg;
	public float Thigh;
	public float Knee;
	public float Ankle;
	public float Hamstring;

	public float LacerationChance;
	public float ChanceToGetInjuryFromStrongHit;
	public float DamageIntakeToCauseInjuryPerc;
}
