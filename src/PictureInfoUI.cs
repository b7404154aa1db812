/*
 * Shares the picture's texture together with its caption text through ShareManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PictureInfoUI : MonoBehaviour
{
	public Image pictureSprite;

	public Text pictureCaption;

	public Text pictureDescription;

	public void ShareImage()
	{
		ShareManager.ShareMedia(pictureCaption.text, (Texture2D)pictureSprite.mainTexture);
	}
}
