/*
 * ScriptableObject asset that pairs a CharacterSelectController character type with the expression
 * strings passed on by NewPlayableCharacter.
 */
using UnityEngine;

public class CharacterExpressions : ScriptableObject
{
    public CharacterSelectController.CharacterType characterType;

    public string[] characterExpressions;
}
