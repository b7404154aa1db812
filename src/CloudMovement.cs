/*
 * Drifts a cloud group along x each late update and wraps it to the far screen edge once it leaves
 * view. Start measures active child renderer bounds, picks the test camera, then starts a
 * once-per-second edge check and registers for late updates.
 */
using System.Collections;
using UnityEngine;

public class CloudMovement : Updater
{

	public float dirX = -1.0f;
	public float speed = 1.0f;
	public float offsetX = 20.0f;

	private Bounds _cloudsBound;
	private Camera _checkCamera; 

	private void Start()
	{
		_checkCamera = FindObjectOfType<QuickCameraTest>() != null
									? FindObjectOfType<QuickCameraTest>().camera
									: Camera.main;
		var renderers = GetComponentsInChildren<Renderer>();

		// Seeds bounds from the first renderer, so at least one child Renderer must exist.
		_cloudsBound = new Bounds(renderers[0].bounds.center, Vector3.zero);

		for (var i = 0; i < renderers.Length; i++)
		{
			if (renderers[i].gameObject.activeSelf)
			{
				_cloudsBound.Encapsulate(renderers[i].bounds);
			}
		}

		StartCoroutine(CheckCoroutine());
		UpdateManager.Instance.RegisterUpdater(this, lateUpdate:true);
	}

	public override void LateUpdateMe()
	{
		transform.Translate(Vector3.right * dirX * speed * Time.deltaTime);
	}

	private IEnumerator CheckCoroutine()
	{
		while (true)
		{
			Check();
			yield return new WaitForSeconds(1.0f);
		}
	}

	private void Check()
	{
		var offsetZ = Mathf.Abs(_checkCamera.transform.position.z - transform.position.z);
		var pointLeft  = _checkCamera.ScreenToWorldPoint(new Vector3(0, 0, offsetZ));
		var pointRight = _checkCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, offsetZ));
		var newPosition = transform.position;
		// E.g. right edge 10, half-width 3: past x 13 the group jumps to left edge minus 3.
		if (transform.position.x > pointRight.x + _cloudsBound.extents.x)
		{
			newPosition.x = pointLeft.x - _cloudsBound.extents.x;
		}

		if (transform.position.x < pointLeft.x - _cloudsBound.extents.x)
		{
			newPosition.x = pointRight.x + _cloudsBound.extents.x;
		}

		transform.position = newPosition;
	}
}
