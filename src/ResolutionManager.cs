using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screen sizes the options screen offers, and switching to one of them.
/// </summary>
public class ResolutionManager : MonoBehaviour
{
    private static ResolutionManager _instance;

    /// <summary>
    /// Lazily finds the manager in the scene. If none exists, it instantiates the Global prefab,
    /// unless the game is shutting down; during shutdown this can return null.
    /// </summary>
    public static ResolutionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ResolutionManager)) as ResolutionManager;
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    GameObject obj = (GameObject)Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = obj.GetComponent<ResolutionManager>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// The display's sizes, each width and height once, in the display's order. The options
    /// screen passes an index into this list back to SetResolution.
    /// </summary>
    public List<Vector2> GetSupportedResolutions()
    {
        List<Vector2> sizes = new List<Vector2>();
        foreach (Resolution res in Screen.resolutions)
        {
            Vector2 size = new Vector2(res.width, res.height);
            if (!sizes.Contains(size))
            {
                sizes.Add(size);
            }
        }
        return sizes;
    }

    /// <summary>
    /// An index outside the list keeps the current size and only applies the full-screen choice.
    /// </summary>
    public void SetResolution(int index, bool fullScreen)
    {
        List<Vector2> sizes = GetSupportedResolutions();
        if (index >= 0 && index < sizes.Count)
        {
            Screen.SetResolution((int)sizes[index].x, (int)sizes[index].y, fullScreen);
        }
        else
        {
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, fullScreen);
        }
    }
}
