/*
 * Keeps at most one generic popup at a time. Each spawn shuts down the current popup, instantiates
 * the popup prefab under the scene object named "Canvas", and records it as current. Instance only
 * finds an existing PopupManager and can return null.
 */
using UnityEngine;

public class PopupManager : MonoBehaviour
{
  public static int DEFAULT_POP_SIZE = 600;
  private static PopupManager _instance;
  private GenPop mCurrentPop;

  public static PopupManager Instance
  {
    get
    {
      if (PopupManager._instance == null)
        PopupManager._instance = Object.FindObjectOfType(typeof (PopupManager)) as PopupManager;
      return PopupManager._instance;
    }
  }

  public bool DoesPopupExist => this.mCurrentPop != null;

  public GenPop SpawnGenPop(string header, string body) => this.SpawnGenPop(header, body, PopupManager.DEFAULT_POP_SIZE);

  /// <summary>
  /// The old popup is shut down before the new one is made, so DoesPopupExist reflects only the
  /// newest popup. Parenting with worldPositionStays false keeps the prefab's local layout inside
  /// the canvas.
  /// </summary>
  public GenPop SpawnGenPop(string header, string body, int width)
  {
    this.ShutdownCurrentPop();
    GameObject popupObject = Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/Popup/Popup.prefab"), (Vector3) new Vector2(0.0f, 0.0f), Quaternion.identity);
    GenPop popup = popupObject.GetComponent<GenPop>();
    popup.SetText(header, body);
    popupObject.transform.SetParent(GameObject.Find("Canvas").transform, false);
    popup.SetWidth(width);
    this.mCurrentPop = popup;
    return popup;
  }

  /// <summary>
  /// Calls Shutdown on the popup and forgets it. Calling with no popup does nothing.
  /// </summary>
  public void ShutdownCurrentPop()
  {
    if (!(this.mCurrentPop != null))
      return;
    this.mCurrentPop.Shutdown();
    this.mCurrentPop = null;
  }

  public delegate void PopupButtonCallback();
}
