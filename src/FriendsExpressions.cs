/*
 * ScriptableObject asset holding FriendProperties entries, which NewFriend searches by friendType
 * to get that friend's expression lines.
 */
using UnityEngine;

public class FriendsExpressions : ScriptableObject
{
    public FriendProperties[] friendsProperties;
}
