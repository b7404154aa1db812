/*
 * Keeps character unlock and selection state in PlayerPrefs, keyed by the member names of
 * CharacterType. Each character has an int key that holds 1 when it is unlocked. It can also have
 * a "<name>_isNew" key, and only that key's presence marks the character as new. The selected
 * character is read once, when the single lazily created instance is built, and is written back
 * only when it changes.
 */
using System;
using UnityEngine;

public class CharacterSelectController
{
    private static CharacterSelectController _instance;

    /// <summary>
    /// Read when the instance is first built; a missing key yields 0, the first enum member.
    /// </summary>
    private CharacterType _currentCharacter = (CharacterType)PlayerPrefs.GetInt("CurrentCharacter", 0);

    public CharacterSelectController()
    {
    }

    public static CharacterSelectController Instance
    {
        get
        {
            // Created on first access and reused afterwards, so every caller shares the same
            // loaded selection.
            if (_instance == null)
            {
                _instance = new CharacterSelectController();
            }
            return _instance;
        }
    }

    public CharacterType CurrentCharacter
    {
        get
        {
            return _currentCharacter;
        }
        set
        {
            // An equal value skips both the write and the disk save.
            if (_currentCharacter != value)
            {
                _currentCharacter = value;
                PlayerPrefs.SetInt("CurrentCharacter", (int)_currentCharacter);
                PlayerPrefs.Save();
            }
        }
    }

    public bool IsAnyCharacterNew
    {
        get
        {
            return CheckIfExistsNewCharacter();
        }
    }

    public bool IsCharacterUnlocked(CharacterType type)
    {
        // A missing key reads as 0, so a character counts as unlocked only after exactly 1 has
        // been stored under its name.
        var value = PlayerPrefs.GetInt(type.ToString(), 0);

        return value == 1;
    }

    public bool IsCharacterNew(CharacterType type)
    {
        // Only the key's presence counts; the stored value is never checked.
        return PlayerPrefs.HasKey(type.ToString() + "_isNew");
    }

    public void DeleteCharacterIsNewState(CharacterType type)
    {
        PlayerPrefs.DeleteKey(type.ToString() + "_isNew");
    }

    public void LockAllCharacters()
    {
        string[] chars = Enum.GetNames(typeof(CharacterType));
        DeleteKeys(chars);

        // chars[0] is the first enum member, DEFAULT_CAT, which stays unlocked after a reset.
        PlayerPrefs.SetInt(chars[0], 1);

        // This also sets MINT_CAT_isNew, but the loop below removes it, so MINT_CAT ends up
        // unlocked and not new.
        UnlockCharacterWithoutHaskeyCheck(CharacterType.MINT_CAT.ToString());

        // Starting at 1 leaves the first character's key, just set to 1, untouched. Every other
        // character gets a 0 key, so later HasKey checks in the unlock methods find it.
        for (int i = 1; i < chars.Length; i++)
        {
            if (!PlayerPrefs.HasKey(chars[i]))
            {
                PlayerPrefs.SetInt(chars[i], 0);
            }

            if (PlayerPrefs.HasKey(chars[i] + "_isNew"))
            {
                PlayerPrefs.DeleteKey(chars[i] + "_isNew");
            }
        }
        PlayerPrefs.Save();
        // Goes through the setter, so the value is stored only if the selection differs.
        CurrentCharacter = CharacterType.DEFAULT_CAT;
    }

    private void DeleteKeys(string[] names)
    {
        for (int i = 0; i < names.Length; i++)
        {
            if (PlayerPrefs.HasKey(names[i]))
            {
                PlayerPrefs.DeleteKey(names[i]);
            }
        }
    }

    public void UnlockAllCharacters()
    {
        string[] chars = Enum.GetNames(typeof(CharacterType));
        // Only characters whose key already exists are unlocked and flagged new, so
        // LockAllCharacters or UnlockSpecificCharacters must have created the keys first; index 0
        // is skipped.
        for (int i = 1; i < chars.Length; i++)
        {
            if (PlayerPrefs.HasKey(chars[i]))
            {
                PlayerPrefs.SetInt(chars[i], 1);
                PlayerPrefs.SetInt(chars[i] + "_isNew", 1);
            }
        }
        PlayerPrefs.Save();
    }

    public void UnlockCharacter(CharacterType type)
    {
        string name = type.ToString();
        // A character without a key stays locked, yet the save still runs.
        if (PlayerPrefs.HasKey(name))
        {
            UnlockCharacterWithoutHaskeyCheck(name);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes both keys without saving; callers save afterwards.
    /// </summary>
    public void UnlockCharacterWithoutHaskeyCheck(string name)
    {
        PlayerPrefs.SetInt(name, 1);
        PlayerPrefs.SetInt(name + "_isNew", 1);
    }

    public void UnlockSpecificCharacters()
    {
        UnlockCharacterWithoutHaskeyCheck(CharacterType.MINT_CAT.ToString());

        string[] chars = Enum.GetNames(typeof(CharacterType));

        // Missing keys get 0 so that unlock calls by type can find them; existing values,
        // including MINT_CAT's 1, are kept.
        for (int i = 0; i < chars.Length; i++)
        {
            if (!PlayerPrefs.HasKey(chars[i]))
            {
                PlayerPrefs.SetInt(chars[i], 0);
            }
        }
        PlayerPrefs.Save();
    }

    private bool CheckIfExistsNewCharacter()
    {
        string[] chars = Enum.GetNames(typeof(CharacterType));

        // Index 0 is skipped, so the first character never counts as new.
        for (int i = 1; i < chars.Length; i++)
        {
            if (PlayerPrefs.HasKey(chars[i] + "_isNew"))
            {
                return true;
            }
        }
        return false;
    }

    public enum CharacterType
    {
        DEFAULT_CAT,
        SUSHI_CAT,
        GIRL_CAT,
        WHITE_CAT,
        BLACK_CAT,
        GRAY_CAT,
        BROWN_CAT,
        MINT_CAT,
        MINT_CAT2,
        DRACULA_CAT
    }
}
