/*
 * Drives one character card. Its unlock state comes from CharacterSelectController. When the
 * unlocked variant is active, the card shows "select" or "selected" text and colour, triggers a
 * jump for the current character, and shows a glow while the character is new. The button's
 * interactable flag is flipped rather than set, so OnEnable and OnDisable reset it to false to
 * keep the flips in step. Clearing the glow also removes the character's new flag and fades the
 * glow out over one second.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CharacterUI : LockUnlockUIElement
{
	public CharacterSelectController.CharacterType characterType;
	public ChapterID checkChapterID;

	public GameObject glowImage;

	public LocalizedText selectedText;
	public Image selectStateImage;
	public Color isSelectedColor = Color.white;
	public Color selectColor = Color.white;

	public Animator catAnimator;

	Button _selectButton;

	string _isSelectedID = "selected";
	string _selectID = "select";

	/// <summary>
	/// The flag is read from the controller on every access, so it always reflects the current
	/// unlock state.
	/// </summary>
	public override bool IsElementUnlocked {
		get {
			return CharacterSelectController.Instance.IsCharacterUnlocked (characterType);
		}
	}

	public override void OnEnable ()
	{
		base.OnEnable ();
		// The button is taken from whichever variant is active. If neither is active,
		// _selectButton keeps its earlier value.
		if (unlockedCharacter.activeSelf) {
			_selectButton = unlockedCharacter.GetComponent<Button> ();
			// The toggle in UpdateButtonInteraction starts from false, as after OnDisable.
			_selectButton.interactable = false;
		}
		else if(lockedCharacter.activeSelf)
		{
			_selectButton = lockedCharacter.GetComponent<Button>();	
		}

		UpdateView ();
	}

	private void OnDisable ()
	{
		if (_selectButton != null && _selectButton.interactable) {
			_selectButton.interactable = false;
		}
	}

	private void UpdateView ()
	{
		// Locked cards skip the text, colour and glow updates.
		if (!unlockedCharacter.activeSelf) {
			return;
		}		

		UpdateSelectedState ();
		UpdateGlow ();
	}

	private void UpdateGlow ()
	{
		glowImage.SetActive (CharacterSelectController.Instance.IsCharacterNew (characterType));
	}

	public void UpdateSelectedState ()
	{
		selectedText.TextID = CharacterSelectController.Instance.CurrentCharacter == characterType ? _isSelectedID : _selectID;
		selectStateImage.color = CharacterSelectController.Instance.CurrentCharacter == characterType ? isSelectedColor : selectColor;

		if (CharacterSelectController.Instance.CurrentCharacter == characterType) {
			catAnimator.SetTrigger ("Jump");
		}
	}

	public void UpdateButtonsAndDisableGlow ()
	{
		// Locked cards are left alone. For unlocked cards the button flip happens on every call,
		// but the new flag is cleared only while the glow is showing.
		if (lockedCharacter.activeSelf) {
			return;
		}
		UpdateButtonInteraction ();

		if (!glowImage.activeSelf) {
			return;
		}

		CharacterSelectController.Instance.DeleteCharacterIsNewState (characterType);
		
		// DOTween fades the glow's alpha to 0 over one second and only deactivates the glow once
		// the fade completes. The new flag has already been cleared by then.
		glowImage.GetComponent<Image> ().DOFade (0f, 1f).OnComplete (() =>{
			glowImage.SetActive (false);
		});
	}

	public void UpdateButtonInteraction ()
	{
		if (_selectButton != null) {
			// The flag is flipped, not set, so two calls in a row bring back the original state.
			_selectButton.interactable = !_selectButton.interactable;
		}
	}
}
