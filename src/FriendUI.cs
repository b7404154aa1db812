/*
 * One friend entry whose unlock state comes from MyFriendsManager; on enable its glow shows only
 * when the unlocked view is active and the friend is still flagged new. ShareImage shares the
 * localized name with the sprite texture.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FriendUI : LockUnlockUIElement 
{
	public MyFriendsManager.FriendType friendType;
	public GameObject glowImage;

	public Image friendSprite;
	public string friendName;
	
	public override bool IsElementUnlocked 
	{
		get 
		{
			return MyFriendsManager.Instance.IsFriendUnlocked(this.friendType);
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();

		UpdateView();
	}

	private void UpdateView()
	{
		this.glowImage.SetActive(this.unlockedCharacter.activeSelf && MyFriendsManager.Instance.IsFriendNew(this.friendType));
	}

	public void DisableGlow()
	{
		// Locked entries and glows already off are skipped, so the new flag is cleared once and
		// the glow fades over one second before deactivating.
		if(!this.unlockedCharacter.activeSelf || !this.glowImage.activeSelf)
			return;

		MyFriendsManager.Instance.DeleteFriendIsNewState(friendType);

		this.glowImage.GetComponent<Image>().DOFade(0f, 1f).OnComplete(() => this.glowImage.SetActive(false));
	}

	public void ShareImage()
	{
		ShareManager.ShareMedia(LocalizationManager.Instance.LocalizedText(friendName), (Texture2D)friendSprite.mainTexture);
	}
}
