/*
 * Links the music and SFX sliders to static volume events while enabled, and saves both values to
 * GameSettingsManager when disabled. Start loads the saved values into the sliders. The listeners
 * are attached in OnEnable, which runs before Start, so those assignments can already raise the
 * events when they change a slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundOptionsUI : MonoBehaviour
{
    public Slider musicSlider;
    public Slider sfxSlider;

    public static event Callback<float> OnMusicVolumeChanged;

    public static event Callback<float> OnSFXVolumeChanged;

    private void OnEnable()
    {
        musicSlider.onValueChanged.AddListener(ChangeMusicVolume);
        sfxSlider.onValueChanged.AddListener(ChangeSFXVolume);
    }

    private void OnDisable()
    {
        musicSlider.onValueChanged.RemoveListener(ChangeMusicVolume);
        sfxSlider.onValueChanged.RemoveListener(ChangeSFXVolume);
        // A slider at exactly -30 is saved as -80. Any other value is saved unchanged.
        GameSettingsManager.Instance.SetMusicVolume(musicSlider.value == -30 ? -80 : musicSlider.value);
        GameSettingsManager.Instance.SetSFXVolume(sfxSlider.value == -30 ? -80 : sfxSlider.value);
    } 
	
	void Start ()
    {
        musicSlider.value = GameSettingsManager.Instance.MusicVolume;
        sfxSlider.value = GameSettingsManager.Instance.SFXVolume;
	}

    private void ChangeMusicVolume(float value)
    {
        if (OnMusicVolumeChanged != null)
            OnMusicVolumeChanged(value);
    }

    private void ChangeSFXVolume(float value)
    {
        if (OnSFXVolumeChanged != null)
            OnSFXVolumeChanged(value);
    }
}
