/*
 * Activates the character that matches the current selection on enable, and deactivates every
 * active character on disable.
 */
using System;
using UnityEngine;

public class CharacterManager : MonoBehaviour {
    public CharacterInfo[] characterInfo;

    public virtual void OnEnable() {
        // Array.Find returns null when no entry matches, and this line then throws.
        Array.Find(characterInfo, ci => ci.characterType == CharacterSelectController.Instance.CurrentCharacter).character.SetActive(true);
    }

    private void OnDisable() {
        for (int i = 0; i < characterInfo.Length; i++) {
            if (characterInfo[i].character.activeSelf)
                characterInfo[i].character.SetActive(false);
        }
    }
}
