/*
 * Binds a scene shrine to the active quest's shrine data and opens ShrineUi when the party leader
 * touches it. On the first visit it takes a copy by the quest's Shrine id and stores it on the
 * quest, so later wakes and ShrineUi use that one object. With no id or no data found, the object
 * destroys itself.
 */
using System;
using UnityEngine;

public class ShrineVisualObject : MonoBehaviour
{
    protected virtual void Awake()
    {
        CachedQuest currentlyActiveQuest = QuestEngine.Instance.CurrentlyActiveQuest;
        if (currentlyActiveQuest.Quest.Shrine != string.Empty)
        {
            if (currentlyActiveQuest.ShrineData == null)
            {
                this.Data = DynamicDataManager.Instance.GetShrineCopy(currentlyActiveQuest.Quest.Shrine);
                currentlyActiveQuest.ShrineData = this.Data;
            }
            else
            {
                this.Data = currentlyActiveQuest.ShrineData;
            }
        }
        if (this.Data == null)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    public virtual void OnTriggerEnter2D(Collider2D obj)
    {
        // Only the leader's circle collider counts, and a completed shrine never opens the UI
        // again.
        if (!this.Data.ShrineCompleted && obj.tag == "Player")
        {
            CircleCollider2D componentInChildren = PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>();
            if (componentInChildren == obj)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/Dungeon/Shrine/ShrineUi.prefab"), Vector3.zero, Quaternion.identity);
                gameObject.GetComponent<RectTransform>().SetParent(UnityEngine.GameObject.Find("Canvas/DynamicUiLayer").transform, false);
            }
        }
    }

    public ShrineDataObject Data;
}
