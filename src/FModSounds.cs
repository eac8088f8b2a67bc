using UnityEngine;

/// <summary>
/// The game's audio front over the FModEvents list. The sound engine itself is not part of this
/// build, so nothing is heard: this keeps what the engine would be told (the music that is on,
/// the music before it, the music volume and the pitch).
/// </summary>
public class FModSounds : MonoBehaviour
{
    private static FModSounds _instance;

    // FModEvents.Count means no music.
    private FModEvents mCurrentMusicEvent = FModEvents.Count;
    private FModEvents mPrevMusicEvent = FModEvents.Count;
    // 0 (silent) to 100 (full).
    private float mMusicVolume = 100;
    private float mPitch = 1;

    public FModEvents CurrentMusicEvent { get { return mCurrentMusicEvent; } }
    public FModEvents PrevMusicEvent { get { return mPrevMusicEvent; } }
    public float MusicVolume { get { return mMusicVolume; } }
    public float Pitch { get { return mPitch; } }

    /// <summary>
    /// Lazily finds the component in the scene. If none exists, it instantiates the Global prefab,
    /// unless the game is shutting down; during shutdown this can return null.
    /// </summary>
    public static FModSounds Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(FModSounds)) as FModSounds;
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = obj.GetComponent<FModSounds>();
                }
            }
            return _instance;
        }
    }

    public void PlayOneShot(FModEvents sound)
    {
        PlayOneShot(sound, null);
    }

    /// <summary>
    /// A one-shot is fire and forget, placed at position when one is given. With no sound device
    /// in this build there is nothing to start, and nothing is kept for a sound that plays once.
    /// </summary>
    public void PlayOneShot(FModEvents sound, Vector3? position)
    {
    }

    /// <summary>
    /// Starting a new track remembers the one it replaces in PrevMusicEvent, so it can be resumed.
    /// </summary>
    public void PlayMusic(FModEvents music)
    {
        if (music == mCurrentMusicEvent)
        {
            return;
        }
        if (mCurrentMusicEvent != FModEvents.Count)
        {
            mPrevMusicEvent = mCurrentMusicEvent;
        }
        mCurrentMusicEvent = music;
    }

    /// <summary>
    /// The stopped track is kept in PrevMusicEvent.
    /// </summary>
    public void StopMusic()
    {
        if (mCurrentMusicEvent != FModEvents.Count)
        {
            mPrevMusicEvent = mCurrentMusicEvent;
        }
        mCurrentMusicEvent = FModEvents.Count;
    }

    public void SetMusicVolume(float volume)
    {
        mMusicVolume = Mathf.Clamp(volume, 0, 100);
    }

    /// <summary>
    /// Follows the time scale, so 1 is normal speed.
    /// </summary>
    public void SetPitch(float pitch)
    {
        mPitch = pitch;
    }

    /// <summary>
    /// A fresh copy of the named voice pack, so characters may change their own. An unknown name
    /// gives a pack with every slot unset.
    /// </summary>
    public CharacterVoicePack GetVoicePack(VoicePackName name)
    {
        CharacterVoicePack pack = new CharacterVoicePack();
        pack.Id = name;
        pack.Name = name.ToString();

        switch (name)
        {
            case VoicePackName.FEMALE0:
                pack.OnTakeDamage = FModEvents.FemaleTakeDamage0;
                pack.OnDealDamage0 = FModEvents.FemaleAttack0;
                pack.OnDealDamage1 = FModEvents.FemaleAttack1;
                break;
        }
        return pack;
    }
}
