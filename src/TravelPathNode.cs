/*
 * Base for world map path nodes that answer pointer events. Start caches the WorldMap, hides any
 * MeshRenderer and, when CanTriggerEvents is set, adds a trigger BoxCollider2D if the node has
 * none. A click on a clickable node while the map is not travelling opens the travel popup with no
 * location and no destination. The hover handlers are empty virtual hooks. mMap is assigned in
 * Start, and the click guards here and in subclasses read it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


//Description:  This class is for nodes the player will travel through
public class TravelPathNode : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public bool CanClickToTravelTo;
    public bool CanTriggerEvents;
    public bool IsNodeOnWater;

    protected WorldMap mMap;

    // Use this for initialization
    void Start ()
    {
        mMap = GameObject.FindGameObjectWithTag("WorldMap").GetComponent<WorldMap>();

        MeshRenderer renderer = GetComponent<MeshRenderer>();
        if(renderer != null)
        {
            // The mesh is hidden at runtime, so the node itself is never drawn.
            renderer.enabled = false;
        }

        // Trigger test
        if (CanTriggerEvents)
        {
            BoxCollider2D trigger = GetComponent<BoxCollider2D>();
            // An existing BoxCollider2D is kept as it is, and its isTrigger setting is not
            // changed.
            if(trigger == null)
            {
                trigger = gameObject.AddComponent<BoxCollider2D>();
                trigger.isTrigger = true;
            }
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (CanClickToTravelTo && !mMap.IsTraveling)
        {

            GameObject worldMapUi = GameObject.FindGameObjectWithTag("WorldMapCanvas");
            if (worldMapUi != null)
            {
                worldMapUi.GetComponent<WorldMapCanvasUi>().ShowTravelPop(string.Empty, null);
            }
        }
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
    }
}
