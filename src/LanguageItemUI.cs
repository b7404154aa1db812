/*
 * Links a language choice to the object that marks it selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LanguageItemUI : MonoBehaviour
{
    public SystemLanguage language;
    public GameObject isSelectedObject;
}
