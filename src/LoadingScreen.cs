/*
 * Fades in a loading image and fades out the menu music, then destroys the menu canvas, waits for
 * a real-time delay and loads the named scene asynchronously. AllowShowNextScene raises
 * OnLevelAfterLoading and then destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {

	public Canvas mainCanvas;
	public float waitTime;
	public string levelName;
	public Image rotatingImage;
	public Text loadingProgressText;
	private Image _loadingImage;
	
	private AudioSource _mainMusicSource;
	
	public static event Callback OnLevelAfterLoading;

	private void Awake() {
		_loadingImage = GetComponent<Image>();
		if (mainCanvas) {
			// The music source is looked up on the canvas camera here, before the coroutine
			// destroys the canvas.
			_mainMusicSource = mainCanvas.worldCamera.GetComponent<AudioSource>();
		}
	}

	public virtual void OnEnable() {
		_loadingImage.DOFade(1, 0.35f);
		if (_mainMusicSource) {
			_mainMusicSource.DOFade(0, 0.35f);
		}
		StartCoroutine(DisplayLoadingScreen(levelName));
	}

	private IEnumerator DisplayLoadingScreen(string levelName) {
		if (mainCanvas) {
			Destroy(mainCanvas.gameObject);
			Resources.UnloadUnusedAssets();
		}
		loadingProgressText.text = LocalizationManager.Instance.LocalizedText("loading");
		// The wait uses real time, so the delay still passes when the time scale is zero.
		yield return new WaitForSecondsRealtime(waitTime);
		AsyncOperation async = SceneManager.LoadSceneAsync(levelName);
		while (!async.isDone) {
			yield return null;
		}
		if (mainCanvas != null && mainCanvas.renderMode != RenderMode.ScreenSpaceOverlay) {
			mainCanvas.worldCamera = Camera.main;
		}
	}

	public void AllowShowNextScene() {
		if (OnLevelAfterLoading != null) {
			OnLevelAfterLoading();
		}
		Destroy(gameObject);
	}
	
}
