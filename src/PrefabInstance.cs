/*
 * Component that stores a prefab reference and also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PrefabInstance : MonoBehaviour
{

    public GameObject prefab;
    GameObject obj;
    bool savingPrefab;

    void Awake()
    {

    }

    void OnPrefabInstanceUpdate(GameObject instance)
    {
    }
}
