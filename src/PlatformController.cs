/*
 * Spawns platform copies at start and chains them rightward as children of this object, one
 * Distance apart along a randomly tilted direction.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformController : MonoBehaviour {

	public GameObject PlatformPrefab;
	public float MinHight;

	public int CountOfPlatroforms = 20;
	public float Distance = 5f;
	public float HighVariation = 0.3f;
	private List<GameObject> _platforms = new List<GameObject>();

	void Start(){
		for (int i = 0; i < CountOfPlatroforms; i++) {
			_platforms.Add( Instantiate ( PlatformPrefab ));
		}
		Place();
	}

	void Place(){
		Vector2 currentPos = Vector2.zero;

		foreach (GameObject platfrom in _platforms) {
			//move to position
			platfrom.transform.parent = transform;
			platfrom.transform.localPosition = new Vector3(currentPos.x, currentPos.y, 0f);
		
			//calc next position
			Vector2 dir = new Vector2(1f, (Random.value - 0.5f)*HighVariation).normalized;
			// Normalizing keeps each step exactly Distance long, so with zero tilt and Distance 5
			// the x moves by 5.
			currentPos += dir * Distance;
			// Heights below MinHight are raised to it, and there is no upper limit.
			currentPos.y = Mathf.Clamp(currentPos.y, MinHight, float.MaxValue);

		}
	}
}
