using UnityEngine;

public class CameraController : MonoBehaviour {

	public Transform Target;

	// Use this for initialization
	void Start () {
		// Without a target there is nothing to follow, so Update is switched off instead of
		// reading a missing transform every frame.
		if (!Target) {
			enabled = false;
		}
		GetComponent<Camera>().transparencySortMode = TransparencySortMode.Orthographic;
	}
	
	// Update is called once per frame
	void Update () {
		//change camera position
		var pos = transform.position;
		var dest = Target.position;

		// Height eases toward the target at a rate scaled by frame time, so small hops barely move
		// the view.
		pos.y = Mathf.Lerp(pos.y, dest.y, Time.deltaTime * 1.5f);
		// Horizontal position is copied straight across, keeping the target always centred in x.
		pos.x = dest.x;

		transform.position = pos;
	}
}
