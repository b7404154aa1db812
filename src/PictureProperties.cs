/*
 * Serializable fields for one picture: its target Image, sprites and text strings.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PictureProperties
{
	public UnityEngine.UI.Image source;
	public Sprite sprite;
	public Sprite friendSprite;
	public string pictureOrFriendName;
	public string pictureCaption;
	public string pictureDescription;
}
