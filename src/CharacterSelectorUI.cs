/*
 * Runs the character selection panel. Awake collects the child CharacterUI cards, and each enable
 * unlocks chapter cats and subscribes to the scroll view's update event until disable. A selection
 * goes through the shared CharacterSelectController and then refreshes the selected state of every
 * card. The Facebook button opens a URL through a coroutine that ignores repeat clicks and later
 * plays the show animation. DisableCharacterWindow unlocks the gray cat, refreshes its card and
 * plays the hide animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectorUI : MonoBehaviour
{
	[Header ("Facebook Unlock")]
	public string facebookURL;

	private CharacterUI[] _characters;
	private IEnumerator _openURL;


	private Animator _animator;

	private void Awake ()
	{
		// The cards are collected once, and by default inactive children are skipped, so every
		// loop and index here works on this fixed array.
		_characters = GetComponentsInChildren<CharacterUI> ();
		_animator = GetComponent<Animator> ();
	}

	private void OnEnable ()
	{
		// The handler is removed in OnDisable, so the static event keeps no reference to this
		// panel while it is disabled.
		ScrollRectCharacterSelect.OnUpdateView += OnUpdateView;

		CheckUnlockCat ();
	}

	private void OnDisable ()
	{
		ScrollRectCharacterSelect.OnUpdateView -= OnUpdateView;
		// A disable stops the OpenURL coroutine, so its guard is cleared here.
		_openURL = null;
	}

	private void UpdateView ()
	{
		for (int i = 0; i < _characters.Length; i++) {
			_characters [i].UpdateSelectedState ();
		}
	}

	private void OnUpdateView (int index)
	{
		// The index goes straight into _characters, so it has to match the order in which the
		// cards were collected. An index outside that range throws.
		_characters [index].UpdateButtonsAndDisableGlow ();
	}

	public void SelectCharacter (CharacterUI characterUI)
	{
		// Picking the character that is already current returns early, so the cards are not
		// refreshed and the Jump trigger does not fire again.
		if (CharacterSelectController.Instance.CurrentCharacter == characterUI.characterType) {
			return;	
		}
		CharacterSelectController.Instance.CurrentCharacter = characterUI.characterType;
		UpdateView ();
	}


	public void RedirectToFacebook ()
	{

		OpenSite (facebookURL);
	}

	private void OpenSite (string url)
	{
		// While a coroutine is pending, further clicks do nothing. The guard clears after one
		// second or when the panel is disabled.
		if (_openURL == null) {
			_openURL = OpenURL (url);
			StartCoroutine (_openURL);
		}
	}

	private IEnumerator OpenURL (string url)
	{
		Application.OpenURL (url);
		yield return new WaitForSeconds (1f);
		_openURL = null;
		_animator.Play ("ShowCharacter");
	}
	


	public void DisableCharacterWindow ()
	{
		CharacterSelectController.Instance.UnlockCharacter(CharacterSelectController.CharacterType.GRAY_CAT);
			
		// A card with the gray cat type must exist, because Array.Find returns null when nothing
		// matches.
		var character = System.Array.Find (_characters, (CharacterUI cat) => {
			return cat.characterType == CharacterSelectController.CharacterType.GRAY_CAT;
		});
		
		// OnEnable is called directly so the card picks up the new unlock, its button reference
		// and its view.
		character.OnEnable();
		
		character.UpdateButtonsAndDisableGlow();
		_animator.Play ("HideCharacter");
		
	}

	private void CheckUnlockCat ()
	{
		for (int i = 0; i < _characters.Length; i++) {
			// Cards set to ChapterID.NONE have no chapter condition and are skipped.
			if (_characters [i].checkChapterID == ChapterID.NONE) {
				continue;
			}
			int countStar = ChaptersController.Instance.GetTotalStars ((int)_characters [i].checkChapterID);
			// A chapter's cat unlocks once that chapter's star total reaches 13, and only once.
			if (countStar >= 13 && !CharacterSelectController.Instance.IsCharacterUnlocked (_characters [i].characterType))
				CharacterSelectController.Instance.UnlockCharacter (_characters [i].characterType);
		}
	}

}
