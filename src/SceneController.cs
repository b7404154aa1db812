using UnityEngine;

public class SceneController : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// GetKey holds true every frame the key is down, so the load may be requested more than
		// once.
		if(Input.GetKey(KeyCode.Escape)){
			Application.LoadLevel(0);
		}
	}
}
