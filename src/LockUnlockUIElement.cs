/*
 * Each time it is enabled, shows either the unlocked object or the locked one, based on
 * IsElementUnlocked, which subclasses can override.
 */
using UnityEngine;

public class LockUnlockUIElement : MonoBehaviour {
	
	public GameObject unlockedCharacter;
	public GameObject lockedCharacter;

	public virtual bool IsElementUnlocked { get; private set; }

	public virtual void OnEnable() {
		UpdateView();
	}

	private void UpdateView() {
		unlockedCharacter.SetActive(IsElementUnlocked);
		lockedCharacter.SetActive(!unlockedCharacter.activeSelf);
	}
}
