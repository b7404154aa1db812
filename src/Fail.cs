/*
 * Restarts the current level when any collider enters this trigger.
 */
using UnityEngine;

public class Fail : MonoBehaviour {

	void OnTriggerEnter(Collider other){
		//restart level
		Application.LoadLevel(Application.loadedLevel);
	}
}
