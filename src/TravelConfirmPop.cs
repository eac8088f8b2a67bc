using TMPro;
using UnityEngine;

/// <summary>
/// Asks whether to travel to a destination picked on the world map, with the travel estimate as
/// its text. Confirming sets the party off; either answer clears the path markers and closes it.
/// </summary>
public class TravelConfirmPop : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI Text;

    public TravelDestinationObj Destination { get; private set; }

    public void SetTravelDestination(string text, TravelDestinationObj destination)
    {
        Destination = destination;
        Text.SetText(text);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void OnConfirmPressed()
    {
        RealmSimManager.Instance.TravelToDestination(Destination);
        Close();
    }

    public void OnCancelPressed()
    {
        Close();
    }

    private void Close()
    {
        GameObject pathVisual = GameObject.FindGameObjectWithTag("TempTravelPathVisual");
        if (pathVisual != null)
        {
            foreach (Transform marker in pathVisual.transform)
            {
                Destroy(marker.gameObject);
            }
        }
        Destroy(gameObject);
    }
}
