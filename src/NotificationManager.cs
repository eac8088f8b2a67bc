/*
 * Holds the game's notification feed in one scene-wide instance reached through Instance, which
 * finds the existing component or, outside shutdown, spawns the Global prefab that carries it.
 * AddNotification appends each entry in arrival order, with no cap or duplicate check, and echoes
 * it to the log.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the feed of world and guild notifications, oldest first.
/// </summary>
public class NotificationManager : MonoBehaviour
{
    private static NotificationManager _instance;

    private List<NotificationEvent> mNotifications = new List<NotificationEvent>();

    /// <summary>
    /// Returns the live list, so changes a caller makes show up in the feed.
    /// </summary>
    public List<NotificationEvent> Notifications
    {
        get { return mNotifications; }
    }

    public static NotificationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(NotificationManager)) as NotificationManager;
                // No prefab is spawned while shutting down, so Instance can then return null.
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = obj.GetComponent<NotificationManager>();
                }
            }
            return _instance;
        }
    }

    public void AddNotification(NotificationEvent notification)
    {
        mNotifications.Add(notification);
        Debug.Log("Day " + notification.Day + " " + notification.Type + ": " + notification.Text);
    }
}
