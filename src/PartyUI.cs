/*
 * Gives lazy global access to a PartyUI. It first looks for one in the scene, and otherwise
 * creates the shared Global prefab.
 */
using UnityEngine;

public class PartyUI : MonoBehaviour
{
  private static PartyUI _instance;

  public static PartyUI Instance
  {
    get
    {
      if (PartyUI._instance == null)
      {
        PartyUI._instance = Object.FindObjectOfType(typeof (PartyUI)) as PartyUI;
        // Outside shutdown, a missing PartyUI is created by instantiating Global.prefab and taking
        // its PartyUI component. During ShuttingDown no object is spawned, and the getter returns
        // null.
        if (PartyUI._instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
        {
          GameObject global = Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
          PartyUI._instance = global.GetComponent<PartyUI>();
        }
      }
      return PartyUI._instance;
    }
  }

  private void OnGUI()
  {
  }
}
