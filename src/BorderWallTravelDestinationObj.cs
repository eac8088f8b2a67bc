/*
 * Clears the static AtBorder flag, which every instance shares, when a collider tagged
 * PlayerMapIcon leaves this object's 2D trigger.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class BorderWallTravelDestinationObj : MonoBehaviour
{
    public static bool AtBorder = false;

    public void OnTriggerEnter2D(Collider2D col)
    {
		if (col.gameObject.tag == "PlayerMapIcon")
		{
        }
    }

    public void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.tag == "PlayerMapIcon")
        {
            AtBorder = false;
        }
    }
}
