/*
 * On the first key press, relaunches the demo through Loader; doIt stops any repeat.
 */
using UnityEngine;

public class RestartFlow : MonoBehaviour {
	private bool doIt = true;

	private void Awake() {
	}

	public void Update() {
		if (Input.anyKeyDown && doIt) {
			doIt = false;
			Loader.Instance.RelaunchDemoReadyToGo ();
		}
	}
}
