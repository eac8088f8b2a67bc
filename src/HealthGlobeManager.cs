using UnityEngine;

public class HealthGlobeManager : MonoBehaviour
{
       RectTransform mHealth;
       RectTransform mSpirit;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
