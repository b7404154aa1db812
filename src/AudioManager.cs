/*
 * Sets the mixer's Music and SFX parameters from saved settings at Start and from slider events in
 * both options screens. It also moves between the paused and unpaused snapshots when the game menu
 * reports a pause.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour {

	public AudioMixer mixer;
	public AudioMixerSnapshot paused;
	public AudioMixerSnapshot unpaused;

	void Start () {
		mixer.SetFloat( "Music", GameSettingsManager.Instance.MusicVolume);
		mixer.SetFloat( "SFX", GameSettingsManager.Instance.SFXVolume);
	}

	void OnEnable () {
		SoundOptionsUI.OnMusicVolumeChanged += OnMusicVolumeChanged;
		SoundOptionsUI.OnSFXVolumeChanged += OnSFXVolumeChanged;
		OptionsUI.OnMusicVolumeChanged += OnMusicVolumeChanged;
		OptionsUI.OnSFXVolumeChanged += OnSFXVolumeChanged;
		GameMenuBehaviour.OnPaused += PauseUnpauseAllPLayebleAudio;
	}

	void OnDisable () {
		SoundOptionsUI.OnMusicVolumeChanged -= OnMusicVolumeChanged;
		SoundOptionsUI.OnSFXVolumeChanged -= OnSFXVolumeChanged;
		OptionsUI.OnMusicVolumeChanged -= OnMusicVolumeChanged;
		OptionsUI.OnSFXVolumeChanged -= OnSFXVolumeChanged;
		GameMenuBehaviour.OnPaused -= PauseUnpauseAllPLayebleAudio;
		// The handlers are already removed, so a pause that is still on is undone here directly;
		// nothing else here would return to the unpaused snapshot.
		if ( GameMenuBehaviour.Instance && GameMenuBehaviour.Instance.Paused ) {
			PauseUnpauseAllPLayebleAudio(false);
		}
	}

	private void OnMusicVolumeChanged ( float value ) {
		mixer.SetFloat( "Music", value);

		// A value of exactly -30 is overwritten with -80 dB, the mixer's lowest level, so that
		// setting mutes the group.
		if(value == -30) {
			mixer.SetFloat( "Music", -80 );
		}
	}

	private void OnSFXVolumeChanged ( float value ) {
		mixer.SetFloat( "SFX", value);

		if(value == -30) {
			mixer.SetFloat( "SFX", -80 );
		}
	}

	private void PauseUnpauseAllPLayebleAudio (bool pause) {
		if ( pause ) {
			paused.TransitionTo(0.1f);
		} else {
			unpaused.TransitionTo(0.1f);
		}
	}

}
