using DG.Tweening;
using UnityEngine;

public class MainMusicController : MonoBehaviour {

	public AudioClip mushroomMusic;

	AudioSource _audioSource;
	AudioClip _mainMusic;
	int _mainMusicPlaybackTime;

	void Awake () {
		_audioSource = GetComponent<AudioSource>();
		// The clip assigned in the AudioSource is treated as the main music.
		_mainMusic = _audioSource.clip;
	}

	void OnEnable () {
		LevelEndTrigger.OnLevelEnd += OnLevelFinish;
		MushroomBehavior.OnMushroomEffect += OnMushroomFound;
	}

	void OnDisable () {
		LevelEndTrigger.OnLevelEnd -= OnLevelFinish;
		MushroomBehavior.OnMushroomEffect -= OnMushroomFound;
	}

	private void OnLevelFinish () {
		// Fades to silence over 1 second, starting 3 seconds after the level ends.
		_audioSource.DOFade( 0f, 1f ).SetDelay(3f);
	}

	private void OnMushroomFound ( bool value ) {
		if ( value ) {
			// The main music's position is saved only when switching from it to the mushroom music.
			if ( _audioSource.clip == _mainMusic )
				_mainMusicPlaybackTime = _audioSource.timeSamples;
			ChangeMusic( mushroomMusic );
		} else {
			ChangeMusic( _mainMusic );
		}
	}

	private void ChangeMusic ( AudioClip clip ) {
		_audioSource.Stop();
		// Assigning the clip rewinds it, so the position is set after it. Main music resumes
		// where it was left; any other clip starts from the beginning.
		_audioSource.clip = clip;
		_audioSource.timeSamples = _mainMusic == clip ? _mainMusicPlaybackTime : 0;
		_audioSource.Play();
	}
}
