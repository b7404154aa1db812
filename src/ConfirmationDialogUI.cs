/*
 * Holds one dialog's yes and no buttons and its message text, and clears the click listeners of
 * whichever buttons are assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationDialogUI : MonoBehaviour
{
	public Button yesButton;
	public Button noButton;
	public Text message;

	public void RemoveListeners()
	{
		if(yesButton)
		{
			yesButton.onClick.RemoveAllListeners();
		}
		if(noButton)
		{
			noButton.onClick.RemoveAllListeners();
		}
		
	}


}
