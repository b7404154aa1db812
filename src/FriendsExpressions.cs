using UnityEngine;

/// <summary>
/// Lines spoken by one friend type, looked up by type.
/// </summary>
public class FriendProperties
{
    public MyFriendsManager.FriendType friendType;

    public string[] characterExpressions;
}

/// <summary>
/// Asset holding all friends' lines; NewFriend expects an entry for its own type.
/// </summary>
public class FriendsExpressions : ScriptableObject
{
    public FriendProperties[] friendsProperties;
}
