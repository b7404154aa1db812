using UnityEngine;
using UnityEngine.UI;
using MarchingBytes;
using UnityEngine.SocialPlatforms;
using UnityEngine.Events;

/// <summary>
/// Ties a settings list entry to a SystemLanguage.
/// </summary>
public class LanguageItemUI : MonoBehaviour
{
    public SystemLanguage language;
    public GameObject isSelectedObject;
}
