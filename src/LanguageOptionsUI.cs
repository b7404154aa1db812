/*
 * Keeps one language entry marked as selected and mirrors that choice into the localization
 * manager's current language. Entries are matched by casting their enum value to int.
 */
using System;
using UnityEngine;

public class LanguageOptionsUI : MonoBehaviour {

	[SerializeField]
	private LanguageItemUI[] _languages;

	private LanguageItemUI _currentLanguage;
	
	private void Start() {
		UpdateView();
	}
	
	private void UpdateView() {
		_currentLanguage = Array.Find(_languages,l => (int)l.language == LocalizationManager.Instance.CurrentLanguage);
		if (_currentLanguage) {
			_currentLanguage.isSelectedObject.SetActive(true);
		}
	}

	public void SelectLanguage(LanguageItemUI item) {
		// Clicking the language that is already selected does nothing, so the manager is not
		// reassigned.
		if (_currentLanguage && _currentLanguage.language == item.language) {
			return;
		}
		if (_currentLanguage) {
			_currentLanguage.isSelectedObject.SetActive(false);
		}
		_currentLanguage = item;
		_currentLanguage.isSelectedObject.SetActive(true);
		LocalizationManager.Instance.CurrentLanguage = (int)_currentLanguage.language;
	}
	
}
