/*
 * Drives a two-portrait dialog on top of AnimatedTextUI. While enabled it listens to three static
 * events (a new playable character, a new friend, a door opening), and each handler stores the
 * lines in expressions, picks the object and Animator of the second speaker, and activates the
 * animatorEventsManager object. Every AnimateText call first runs UpdateView, which alternates the
 * two portraits through the HideCharacter animator bool. SkipButton advances
 * CurrentExpressionIndex, Escape while paused closes the dialog, and ResetObjects returns the
 * index to -1 and clears the second character and friend state. Start resolves the main character
 * and must run before any of this.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DialogManagerUI : AnimatedTextUI
{
	/// <summary>
	/// Type of the character speaking opposite the player; DEFAULT_CAT together with _friend at
	/// NONE marks a dialog with neither a new character nor a friend, which Update and
	/// DisableDialog treat as a plain dialog.
	/// </summary>
	private CharacterSelectController.CharacterType _secondCharacter;

	private GameObject _secondCharacterObject;
	private GameObject _currentMainCharacterObject;

	private Animator _secondCharacterAnimator;
	private Animator _currentMainCharacterAnimator;

	private AnimateParticleSystem _animateParticleSystem;

	private MyFriendsManager.FriendType _friend = MyFriendsManager.FriendType.NONE;

	public PictureInfoUI newCharacterInfo;
	public CharacterInfo[] mainCharacters;

	public GameObject newFriend;
	public GameObject doorGuardian;

	/// <summary>
	/// Animator bool hash used on both portraits; IsMainCharacterHided reads it as true meaning
	/// hidden.
	/// </summary>
	private int _hideCharacterHash = Animator.StringToHash("HideCharacter");

	public CharacterSelectController.CharacterType SecondCharacter
	{
		get
		{
			return this._secondCharacter;
		}

		set
		{
			// The lookup runs only when the type changes, so assigning the same type keeps
			// whatever object and animator are already stored, including ones set by the friend or
			// door handlers.
			if(this._secondCharacter != value)
			{
				this._secondCharacter = value;
				this._secondCharacterObject = Array.Find(this.mainCharacters, (CharacterInfo mc) => mc.characterType == this._secondCharacter).character;
				this._secondCharacterAnimator = this._secondCharacterObject.GetComponent<Animator>();
			}
		}
	}

	private bool IsMainCharacterHided 
	{
		get 
		{
			return this._currentMainCharacterAnimator.GetBool(this._hideCharacterHash);
		}	
	}

	// Use this for initialization
	private void Start () 
	{
		// UpdateView and DisableDialog use this object and animator, so Start must have run before
		// either is called.
		this._currentMainCharacterObject = Array.Find(this.mainCharacters, (CharacterInfo mc) => mc.characterType == CharacterSelectController.Instance.CurrentCharacter).character;
		this._currentMainCharacterAnimator = this._currentMainCharacterObject.GetComponent<Animator>();

		// Mirrors the main character horizontally: an anchored position of (120, -40) becomes
		// (-120, -40); the Vector3 is narrowed back to a Vector2 on assignment.
		Vector2 characterPosition = this._currentMainCharacterObject.GetComponent <RectTransform>().anchoredPosition;
		this._currentMainCharacterObject.GetComponent <RectTransform>().anchoredPosition = new Vector3(-characterPosition.x, characterPosition.y);

		this._animateParticleSystem = this.GetComponentInChildren<AnimateParticleSystem>(true);
	}

	public override void OnEnable()
	{
		base.OnEnable();

		// Subscribed only while enabled and removed in OnDisable, so a disabled dialog receives
		// none of the three events.
		NewPlayableCharacter.OnNewCharacterEnter += this.OnNewCharacterEnter;
		NewFriend.OnNewFriendEnter += this.OnNewFriendEnter;
		DoorGuard.OnDoorOpen += this.OnDoorOpen;
	}

	public override void OnDisable()
	{
		base.OnDisable();

		NewPlayableCharacter.OnNewCharacterEnter -= this.OnNewCharacterEnter;
		NewFriend.OnNewFriendEnter -= this.OnNewFriendEnter;
		DoorGuard.OnDoorOpen -= this.OnDoorOpen;
	}

	private void OnNewCharacterEnter(CharacterExpressions characterEpressions, PictureProperties pictureProperties)
	{
		this.expressions = characterEpressions.characterExpressions;

		this.SecondCharacter = characterEpressions.characterType;
		// Enum value plus one, so a type with value 2 gives "character3_name"; this string goes to
		// every line shown until SkipButton clears it.
		this.additionalString = string.Format("character{0}_name", (int)this.SecondCharacter + 1);

		this.newCharacterInfo.pictureSprite.sprite = pictureProperties.friendSprite;
		this.newCharacterInfo.pictureCaption.text = LocalizationManager.Instance.LocalizedText(pictureProperties.pictureCaption).ToUpper();
		this.newCharacterInfo.pictureDescription.text = LocalizationManager.Instance.LocalizedText(pictureProperties.pictureDescription);

		// Each of the three handlers ends here; this object's Animator later receives the
		// HideDialog, ShowCharacter and HideTutorial triggers.
		this.animatorEventsManager.gameObject.SetActive(true);
	}

	private void OnNewFriendEnter(string[] expressions, PictureProperties pictureProperties, MyFriendsManager.FriendType friendType)
	{
		this.expressions = expressions;
		this._friend = friendType;

		// A friend dialog uses the fixed newFriend object and leaves _secondCharacter untouched,
		// so the type stays as the last reset left it.
		this._secondCharacterObject = this.newFriend;
		this._secondCharacterAnimator = this._secondCharacterObject.GetComponent<Animator>();

		this.newCharacterInfo.pictureSprite.sprite = pictureProperties.friendSprite;
		this.newCharacterInfo.pictureCaption.text = LocalizationManager.Instance.LocalizedText(pictureProperties.pictureCaption).ToUpper();
		this.newCharacterInfo.pictureDescription.text = LocalizationManager.Instance.LocalizedText(pictureProperties.pictureDescription);

		this.animatorEventsManager.gameObject.SetActive(true);
	}

	private void OnDoorOpen(bool doorsState, string[] expressions)
	{
		this.expressions = expressions;

		this._secondCharacterObject = this.doorGuardian;
		this._secondCharacterAnimator = this._secondCharacterObject.GetComponent<Animator>();

		// Runs after the guardian is assigned, so both portraits start inactive and the friend
		// state is cleared while the guardian stays the second object.
		this.ResetObjects();

		this.animatorEventsManager.gameObject.SetActive(true);
	}

	public void SkipButton()
	{
		// After the first skip, later lines are given an empty additional string.
		if(!string.IsNullOrEmpty(this.additionalString))
		{
			this.additionalString = string.Empty;
		}

		CurrentExpressionIndex++;
	}

	private void UpdateView()
	{
		// -1 is the index ResetObjects sets; no portrait changes then.
		if(CurrentExpressionIndex == -1)
			return;

		if(!this._secondCharacterObject.activeSelf && !this._currentMainCharacterObject.activeSelf)
		{
			// Neither portrait showing: a friend dialog opens with the main character, any other
			// dialog with the second character.
			if(this._friend != MyFriendsManager.FriendType.NONE)
			{
				this._currentMainCharacterObject.SetActive(true);
			}
			else
			{
				this._secondCharacterObject.SetActive(true);
			}
		}
		else if(this._secondCharacterObject.activeSelf && !this._currentMainCharacterObject.activeSelf)
		{
			this._secondCharacterAnimator.SetBool(this._hideCharacterHash, true);
			this._currentMainCharacterObject.SetActive(true);
		}
		else if(!this._secondCharacterObject.activeSelf && this._currentMainCharacterObject.activeSelf)
		{
			this._currentMainCharacterAnimator.SetBool(this._hideCharacterHash, true);
			this._secondCharacterObject.SetActive(true);
		}
		else
		{
			// Both active: the flags swap. The main flag is read before it is changed, so a hidden
			// main (true) leaves the second hidden and the main shown, and a shown main does the
			// reverse.
			this._secondCharacterAnimator.SetBool(this._hideCharacterHash, this.IsMainCharacterHided);
			this._currentMainCharacterAnimator.SetBool(this._hideCharacterHash, !this.IsMainCharacterHided);
		}
	}
	
	public override void AnimateText(string text, string additionalText = "")
	{
		this.UpdateView();
		// The additionalText argument is not used; the stored additionalString is passed to the
		// base class instead.
		base.AnimateText(text, this.additionalString);
	}
	
	// Update is called once per frame
	public void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape acts only while the game menu reports Paused, and never for a plain dialog
			// with no new character or friend.
			if(!GameMenuBehaviour.Instance.Paused)
				return;

			if(this._friend == MyFriendsManager.FriendType.NONE && this.SecondCharacter == CharacterSelectController.CharacterType.DEFAULT_CAT)
				return;

			// With the particle system object inactive the dialog closes through DisableDialog;
			// otherwise HideDialog triggers HideTutorial and resets.
			if(!this._animateParticleSystem.gameObject.activeSelf)
				this.DisableDialog();
			else
				this.HideDialog();
		}
	}

	public override void DisableDialog()
	{
		// Hides whichever portrait is showing: the second one when the main is hidden or inactive,
		// otherwise the main one.
		if(this.IsMainCharacterHided || !this._currentMainCharacterObject.activeSelf)
		{
			this._secondCharacterAnimator.SetBool(this._hideCharacterHash, true);
		}
		else
		{
			this._currentMainCharacterAnimator.SetBool(this._hideCharacterHash, true);
		}

		// A plain dialog just closes; a character or friend dialog moves on to ShowCharacter, with
		// particles coloured by the character type, or by the friend type when the type is
		// DEFAULT_CAT.
		if(this.SecondCharacter == CharacterSelectController.CharacterType.DEFAULT_CAT && this._friend == MyFriendsManager.FriendType.NONE)
		{
			this.animatorEventsManager.GetComponent<Animator>().SetTrigger("HideDialog");
		}
		else
		{
			this.animatorEventsManager.GetComponent<Animator>().SetTrigger("ShowCharacter");
			if(this.SecondCharacter != CharacterSelectController.CharacterType.DEFAULT_CAT)
				this._animateParticleSystem.UpdateColor(this.SecondCharacter);
			else
				this._animateParticleSystem.UpdateColor(this._friend);
		}
	}

	public void HideDialog()
	{
		this.animatorEventsManager.GetComponent<Animator>().SetTrigger("HideTutorial");
		this.ResetObjects();
	}
	
	private void ResetObjects()
	{
		// -1 makes UpdateView return early.
		this.CurrentExpressionIndex = -1;
		this.textComponent.text = string.Empty;

		this._secondCharacterObject.SetActive(false);
		this._currentMainCharacterObject.SetActive(false);

		// Sets the field, not the property, so that the object a door guard has just set stays.
		if(this.SecondCharacter != CharacterSelectController.CharacterType.DEFAULT_CAT)
			this._secondCharacter = CharacterSelectController.CharacterType.DEFAULT_CAT;

		// Back to NONE so Update and DisableDialog treat the next dialog as plain unless a friend
		// event sets it again.
		if(this._friend != MyFriendsManager.FriendType.NONE)
			this._friend = MyFriendsManager.FriendType.NONE;
	}
}
