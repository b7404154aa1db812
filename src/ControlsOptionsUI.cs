/*
 * Lets the player choose one of three control schemes using sliders as 0/1 switches. Start loads
 * the saved settings, the change listeners keep the three choices mutually exclusive, and
 * OnDisable writes the values back to GameSettingsManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ControlsOptionsUI : MonoBehaviour
{
	public static event Callback OnAccelerometrSelected;

	public Slider accelerometerSlider;
	public Slider buttonsSlider;
	public Slider newControlSystemButton;

	private void OnEnable ()
	{
		accelerometerSlider.onValueChanged.AddListener (AccelerometerControl);
		buttonsSlider.onValueChanged.AddListener (ButtonsControl);
		newControlSystemButton.onValueChanged.AddListener(OnSelectNewControlSystem);
	}

	private void OnDisable ()
	{
		accelerometerSlider.onValueChanged.RemoveListener (AccelerometerControl);
		buttonsSlider.onValueChanged.RemoveListener (ButtonsControl);
		newControlSystemButton.onValueChanged.RemoveListener(OnSelectNewControlSystem);

		// The values are saved only on disable, and the cast turns each slider value into 0 or 1.
		GameSettingsManager.Instance.SetAccelerometerInput ((int)accelerometerSlider.value);
		GameSettingsManager.Instance.SetButtonsInput ((int)buttonsSlider.value);
		GameSettingsManager.Instance.SetNewControlSystemInput ((int)newControlSystemButton.value);
	}

	/// <summary>
	/// Start runs after OnEnable, so any value these lines change fires its handler and the
	/// exclusivity rules apply.
	/// </summary>
	private void Start()
	{
		accelerometerSlider.value = GameSettingsManager.Instance.IsAccelerometerInput ? 1 : 0;
		buttonsSlider.value = GameSettingsManager.Instance.IsButtonsInput ? 1 : 0;
		newControlSystemButton.value = GameSettingsManager.Instance.IsNewControlSystemInput ? 1 : 0;
	}

	private void AccelerometerControl (float value)
	{
		accelerometerSlider.value = value;
		// A slider that is switched on becomes non-interactable, so the player cannot turn it off
		// directly. Choosing another scheme resets it to 0 and makes it interactable again.
		accelerometerSlider.interactable = value > 0 ? false : true;

		// For example, turning the accelerometer on sets the other two sliders to 0. Their
		// handlers then run with 0, which makes them interactable and triggers nothing further.
		if (value == 1)
		{
			buttonsSlider.value = 0f;
			newControlSystemButton.value = 0f;
		}
	}

	private void ButtonsControl (float value)
	{
		buttonsSlider.value = value;
		buttonsSlider.interactable = value > 0 ? false : true;

		if (value == 1)
		{
			accelerometerSlider.value = 0f;
			newControlSystemButton.value = 0f;
		}
	}

	private void OnSelectNewControlSystem(float value)
	{
		newControlSystemButton.value = value;
		newControlSystemButton.interactable = value > 0 ? false : true;

		if (value == 1)
		{
			accelerometerSlider.value = 0f;
			buttonsSlider.value = 0f;
		}
	}
}
