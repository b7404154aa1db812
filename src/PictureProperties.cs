using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable so the Unity inspector can edit its fields inside lists.
/// </summary>
[System.Serializable]
public partial class PictureProperties
{
	public Sprite friendSprite;
	public string pictureOrFriendName;
	public string pictureCaption;
	public string pictureDescription;
}
