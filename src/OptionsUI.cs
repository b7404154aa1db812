/*
 * Connects the options sliders to game settings. Start loads the stored values from
 * GameSettingsManager into the sliders. Music and sound-effect slider changes are re-raised
 * through static events. The two steering sliders are kept as complements of each other. OnEnable
 * adds the listeners, and OnDisable removes them and writes every slider value back to
 * GameSettingsManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsUI : MonoBehaviour
{
	public Slider musicSlider;

	public Slider sfxSlider;

	public Slider accelerometerSlider;

	public Slider buttonsSlider;

	public static event Callback<float> OnMusicVolumeChanged;

	public static event Callback<float> OnSFXVolumeChanged;

	private void OnEnable()
	{
		musicSlider.onValueChanged.AddListener(ChangeMusicVolume);
		sfxSlider.onValueChanged.AddListener(ChangeSFXVolume);
		// The two steering sliders are optional; they are wired only when both are assigned and
		// still exist.
		if (accelerometerSlider && buttonsSlider)
		{
			accelerometerSlider.onValueChanged.AddListener(AccelerometerControl);
			buttonsSlider.onValueChanged.AddListener(ButtonsControl);
		}
	}

	private void OnDisable()
	{
		musicSlider.onValueChanged.RemoveListener(ChangeMusicVolume);
		sfxSlider.onValueChanged.RemoveListener(ChangeSFXVolume);
		if (accelerometerSlider && buttonsSlider)
		{
			accelerometerSlider.onValueChanged.RemoveListener(AccelerometerControl);
			buttonsSlider.onValueChanged.RemoveListener(ButtonsControl);
			// The cast truncates toward zero, so a slider value of 0.6 is stored as 0.
			GameSettingsManager.Instance.SetAccelerometerInput((int)accelerometerSlider.value);
			GameSettingsManager.Instance.SetButtonsInput((int)buttonsSlider.value);
		}
		// A slider sitting at exactly -40 is stored as -80; any other value is stored unchanged.
		GameSettingsManager.Instance.SetMusicVolume(musicSlider.value == -40f ? -80f : musicSlider.value);
		GameSettingsManager.Instance.SetSFXVolume(sfxSlider.value == -40f ? -80f : sfxSlider.value);
	}

	private void Start()
	{
		// OnEnable has already run, so if this assignment changes the slider, it fires
		// ChangeMusicVolume and raises the event with the loaded value.
		musicSlider.value = GameSettingsManager.Instance.MusicVolume;
		sfxSlider.value = GameSettingsManager.Instance.SFXVolume;
		if (accelerometerSlider && buttonsSlider)
		{
			accelerometerSlider.value = GameSettingsManager.Instance.IsAccelerometerInput ? 1f : 0f;
			buttonsSlider.value = accelerometerSlider.value == 1f ? 0f : 1f;
		}
	}

	private void AccelerometerControl(float value)
	{
		// Setting buttonsSlider fires ButtonsControl, which sets this slider back to 1-(1-value),
		// the value it already holds. Slider raises no event for an unchanged value, so the loop
		// ends: 1 makes buttons 0, which leaves accelerometer at 1.
		accelerometerSlider.value = value;
		buttonsSlider.value = 1f - value;
	}

	private void ButtonsControl(float value)
	{
		buttonsSlider.value = value;
		accelerometerSlider.value = 1f - value;
	}

	private void ChangeMusicVolume(float value)
	{
		if (OptionsUI.OnMusicVolumeChanged != null)
		{
			OptionsUI.OnMusicVolumeChanged(value);
		}
	}

	private void ChangeSFXVolume(float value)
	{
		if (OptionsUI.OnSFXVolumeChanged != null)
		{
			OptionsUI.OnSFXVolumeChanged(value);
		}
	}
}
