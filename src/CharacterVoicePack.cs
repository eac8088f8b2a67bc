using System;

/*
    - Every character has a voice pack, whether nothing is in it, or used 
*/
public class CharacterVoicePack
{
    /// <summary>
    /// FModEvents.Count marks an unset sound slot.
    /// </summary>
    public VoicePackName Id;
    public String Name;

    /*=== VOICE PROPERTIES ===*/
    public FModEvents OnTakeDamage = FModEvents.Count;
    public FModEvents OnDealDamage0 = FModEvents.Count;
    public FModEvents OnDealDamage1 = FModEvents.Count;


    public CharacterVoicePack()
    {
    }

    /*===================================*/

    public CharacterVoicePack Copy()
    {
        // Copies the fields one by one; Name is a string, so sharing the reference is enough.
        return new CharacterVoicePack{
            Id = Id,
            Name = Name,

            OnTakeDamage = OnTakeDamage,
            OnDealDamage0 = OnDealDamage0,
            OnDealDamage1 = OnDealDamage1 
        };
    }
}
