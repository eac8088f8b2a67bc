using UnityEngine;

/// <summary>
/// Effect and UI prefabs that many scripts spawn, assigned on the Global prefab, with the helpers
/// that place them.
/// </summary>
public class GlobalPrefabs : MonoBehaviour
{
    private static GlobalPrefabs _instance;

    public GameObject SmallBloodPrefab;
    public GameObject MediumBloodPrefab;
    public GameObject LargeBloodPrefab;

    // A full-screen panel that catches the pointer so the screens under a popup get no clicks.
    public GameObject UiBlockerPrefab;
    // Drawn around a character's sprite: the outline, and the fill used for friendly-fire warnings.
    public GameObject OutlinePrefab;
    public GameObject FillPrefab;

    // The outline shown around a dungeon marker on the world map.
    public GameObject ObjectOutline;
    public GameObject BlockEffect;

    // The two palettes of the magic hit effect.
    public Sprite MagicEffectSprite;
    public Sprite MagicEffectSpriteAlt;

    /// <summary>
    /// Lazily finds the component in the scene. If none exists, it instantiates the Global prefab,
    /// unless the game is shutting down; during shutdown this can return null.
    /// </summary>
    public static GlobalPrefabs Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GlobalPrefabs)) as GlobalPrefabs;
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = obj.GetComponent<GlobalPrefabs>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// A blood splatter of the given amount at a world position, turned and mirrored at random.
    /// BLOOD_EFFECT.COUNT picks the amount at random too. A sortingLayerID of -1 keeps the
    /// prefab's own sorting layer.
    /// </summary>
    public GameObject CreateRandomBlood(BLOOD_EFFECT amount, Vector3 position, int sortingLayerID)
    {
        if (amount == BLOOD_EFFECT.COUNT)
        {
            amount = (BLOOD_EFFECT)Random.Range(0, (int)BLOOD_EFFECT.COUNT);
        }

        GameObject prefab = LargeBloodPrefab;
        switch (amount)
        {
            case BLOOD_EFFECT.SMALL_AMOUNT:
                prefab = SmallBloodPrefab;
                break;
            case BLOOD_EFFECT.MEDIUM_AMOUNT:
                prefab = MediumBloodPrefab;
                break;
        }

        GameObject blood = Instantiate(prefab, position, Quaternion.Euler(0, 0, Random.Range(0f, 360f)));
        if (Random.Range(0, 2) == 0)
        {
            blood.transform.localScale = new Vector3(-1, 1, 1);
        }

        if (sortingLayerID != -1)
        {
            foreach (Renderer renderer in blood.GetComponentsInChildren<Renderer>())
            {
                renderer.sortingLayerID = sortingLayerID;
            }
        }
        return blood;
    }

    /// <summary>
    /// A new blocker on top of the Canvas. The caller puts itself under the returned transform
    /// and destroys the blocker when it closes.
    /// </summary>
    public Transform CreateUiBlocker()
    {
        GameObject blocker = Instantiate(UiBlockerPrefab, GameObject.Find("Canvas").transform, false);
        blocker.transform.SetAsLastSibling();
        return blocker.transform;
    }

    public GameObject CreateOutlineOnObject(Transform target)
    {
        return CreateOnObject(OutlinePrefab, target);
    }

    public GameObject CreateFillOnObject(Transform target)
    {
        return CreateOnObject(FillPrefab, target);
    }

    private GameObject CreateOnObject(GameObject prefab, Transform target)
    {
        GameObject obj = Instantiate(prefab, target, false);
        obj.transform.localPosition = Vector3.zero;
        return obj;
    }
}
