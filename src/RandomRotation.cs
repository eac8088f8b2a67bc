using UnityEngine;

class RandomRotation : MonoBehaviour
{
    public void Awake() {
        // A random z angle, chosen once, between 0 and 360 degrees inclusive.
        transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
    }
}
