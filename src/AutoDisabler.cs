/*
 * Destroys, rather than deactivates, its game object disableTime seconds after Start, one second
 * by default.
 */
using System.Collections;
using UnityEngine;

public class AutoDisabler : MonoBehaviour {

	public float disableTime = 1f;

	void Start () {
		StartCoroutine( Disabler() );
	}

	private IEnumerator Disabler () {
		yield return new WaitForSeconds( disableTime );
		Destroy( gameObject );
	}
}
