/*
 * On each enable, grants character unlocks whose conditions are met, shows a particle object while
 * any character is flagged new, then passes control to the base enable logic.
 */
using UnityEngine;

public class CharacterSelectButtonUI : CharacterManager
{
	public GameObject partcileSystem;

	public override void OnEnable ()
	{
		// Brown cat unlocks once the star total reaches 75.
		if ( GameSettingsManager.Instance.TotalStars >= 75 && !CharacterSelectController.Instance.IsCharacterUnlocked(CharacterSelectController.CharacterType.BROWN_CAT))
		{
			CharacterSelectController.Instance.UnlockCharacter(CharacterSelectController.CharacterType.BROWN_CAT);
		}

		// The gray cat follows the friend unlock, and the IsCharacterUnlocked check stops an
		// already unlocked cat from being unlocked again.
		if ( MyFriendsManager.Instance.IsFriendUnlocked(MyFriendsManager.FriendType.POVAR) && !CharacterSelectController.Instance.IsCharacterUnlocked(CharacterSelectController.CharacterType.GRAY_CAT))
		{
			CharacterSelectController.Instance.UnlockCharacter(CharacterSelectController.CharacterType.GRAY_CAT);
		}

		// Both unlock checks run before this toggle and before the base call, so each one sees the
		// updated unlock state.
		partcileSystem.SetActive(CharacterSelectController.Instance.IsAnyCharacterNew);
		base.OnEnable();
	}
}
