/*
 * Checks the party leader's distance every frame. The first time it falls below RangeCheck, the
 * component triggers a debug dialogue and shows a demo splash eight seconds later.
 */
using UnityEngine;

public class RangeOfLeaderCheck : MonoBehaviour
{
    public float RangeCheck = 500;
    bool IsEnabled = true;
    private void OnEnable()
    {
    }

    void Update()
    {
        if(IsEnabled) 
        {
            BaseClass leader = PartyManager.Instance.GetLeader();

            if(leader!=null && Vector3.Distance(leader.StageObject.transform.position, transform.position) < RangeCheck) 
            {
                EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.DEBUG_TRIGGER, leader);
                DynamicDialogueManager.Instance.PlayDialogue();
                Invoke("ShowDemoSplash", 8);
                // Clearing the flag means the trigger fires once for each component instance.
                IsEnabled = false;
            }
        }

    }

    
    private void ShowDemoSplash() 
    {
        GameObject splash = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Debug/DemoSplash.prefab"), Vector3.zero, Quaternion.identity);
        // Parents the splash under the object named Canvas, keeping its local layout, then centers
        // it at anchored position zero.
        splash.transform.SetParent(GameObject.Find("Canvas").transform, false);
        splash.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        this.enabled = false;
    }
}
