/// <summary>
/// Incense effects: health, focus and spirit recovery in large, medium and low tiers, plus three
/// others.
/// </summary>
public enum IncenseEffectEnum
{
	LargeHealthRecovery,			
	MediumHealthRecovery,			
	LowHealthRecovery,				
	LargeFocusRecovery,				
	MediumFocusRecovery,			
	LowFocusRecovery,				
	LargeSpiritRecovery,			
	MediumSpiritRecovery,			
	LowSpiritRecovery,				
	TimeCostReduction,				
	Stasis,					
	ExplorationSightIncrease,
}
