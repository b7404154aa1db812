using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits beside a Text; setting TextID shows the localized text for that key in it.
/// </summary>
public class LocalizedText : MonoBehaviour
{
	private string _textID;
	private Text _text;

	public string TextID {
		get { return _textID; }
		set {
			_textID = value;
			if (_text == null) {
				_text = GetComponent<Text> ();
			}
			_text.text = LocalizationManager.Instance.LocalizedText (value);
		}
	}
}
