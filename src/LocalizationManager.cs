using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Lazily created singleton holding the texts of the current language. They are read from
/// Resources/Localization/&lt;SystemLanguage name&gt;.txt beside the game, one "key=text" a line.
/// </summary>
public class LocalizationManager
{
	private static LocalizationManager _instance;

	private int _currentLanguage;
	private Dictionary<string, string> _texts = new Dictionary<string, string>();

	public static LocalizationManager Instance {
		get {
			if (_instance == null) {
				_instance = new LocalizationManager ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The saved choice, or at first the system language, or English if there is no data for it.
	/// </summary>
	private LocalizationManager ()
	{
		_currentLanguage = PlayerPrefs.GetInt ("Language", (int)Application.systemLanguage);
		if (!File.Exists (LanguageFile (_currentLanguage))) {
			_currentLanguage = (int)SystemLanguage.English;
		}
		LoadTexts ();
	}

	/// <summary>
	/// A SystemLanguage value; setting it saves the choice and reloads the texts (English ones for
	/// a language without data).
	/// </summary>
	public int CurrentLanguage {
		get { return _currentLanguage; }
		set {
			_currentLanguage = value;
			PlayerPrefs.SetInt ("Language", value);
			PlayerPrefs.Save ();
			LoadTexts ();
		}
	}

	public string LocalizedText (string key)
	{
		string text;
		return key != null && _texts.TryGetValue (key, out text) ? text : key;
	}

	private static string LanguageFile (int language)
	{
		return Path.Combine (AppContext.BaseDirectory, "Resources", "Localization", ((SystemLanguage)language).ToString () + ".txt");
	}

	private void LoadTexts ()
	{
		_texts.Clear ();
		string path = LanguageFile (_currentLanguage);
		if (!File.Exists (path)) {
			path = LanguageFile ((int)SystemLanguage.English);
			if (!File.Exists (path)) {
				return;
			}
		}
		foreach (string line in File.ReadAllLines (path)) {
			int separator = line.IndexOf ('=');
			if (separator > 0) {
				_texts [line.Substring (0, separator).Trim ()] = line.Substring (separator + 1);
			}
		}
	}
}
