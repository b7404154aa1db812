using UnityEngine;

public class SceneController : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// GetKeyDown is true only in the frame the key is pressed, so one press loads once.
		if(Input.GetKeyDown(KeyCode.Escape)){
			Application.LoadLevel(0);
		}
	}
}
