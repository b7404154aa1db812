/*
 * Shows the confirmation dialog and the chapter-unlocked dialog under one animator, wires the
 * caller's callbacks to their buttons, and closes them with the "ConfirmationOut" animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ConfirmationDialogsManager : MonoBehaviour
{
	public Animator dialogsAnimator;
	public ConfirmationDialogUI confirmationDialogUI;
	public ConfirmationDialogUI unlockedChapterDialogUI;

	public void CloseDialog()
	{
		dialogsAnimator.Play("ConfirmationOut");
	}

	public void ShowConfirmationDialog(UnityAction yesCallback, UnityAction noCallback)
	{
		dialogsAnimator.gameObject.SetActive(true);
		confirmationDialogUI.gameObject.SetActive(true);

		// Listeners are cleared before new ones are added, so after each show the buttons run only
		// the callbacks passed in that call.
		confirmationDialogUI.RemoveListeners();
		confirmationDialogUI.yesButton.onClick.AddListener(yesCallback);
		confirmationDialogUI.noButton.onClick.AddListener(noCallback);
	}

	private void ShowUnlockedDialog()
	{
		// The yes button here only closes the dialog through the out animation.
		ShowUnlockedChapterDialog( () => { 
			CloseDialog();
		});
	}

	public void SetText(int chapter)
	{
		// For example, SetText(3) looks up "chapter3_name" and inserts it into the localized
		// "unlocked" format string.
		unlockedChapterDialogUI.message.text = string.Format (LocalizationManager.Instance.LocalizedText ("unlocked"), 
								  LocalizationManager.Instance.LocalizedText ("chapter" + chapter + "_name"));
	}
	public void ShowUnlockedChapterDialog(UnityAction yesCallback)
	{
		dialogsAnimator.gameObject.SetActive(true);
		unlockedChapterDialogUI.gameObject.SetActive(true);

		unlockedChapterDialogUI.RemoveListeners();
		unlockedChapterDialogUI.yesButton.onClick.AddListener(yesCallback);
	}

}
