/*
 * Clears the new-friend glow of the FriendUI child matching each index ScrollRectFriendSelect
 * reports.
 */
using UnityEngine;

public class FriendsSelectorUI : MonoBehaviour 
{
	private FriendUI[] _friends;

	private void Awake()
	{
		this._friends = this.GetComponentsInChildren<FriendUI>();
	}

	private void OnEnable()
	{
		ScrollRectFriendSelect.OnUpdateView += OnUpdateView;
	}

	private void OnDisable()
	{
		ScrollRectFriendSelect.OnUpdateView -= OnUpdateView;
	}

	private void OnUpdateView(int index)
	{
		// Index 0 has no friend; index 3 maps to the third child.
		if(index > 0)
			this._friends[index - 1].DisableGlow();
	}
}
