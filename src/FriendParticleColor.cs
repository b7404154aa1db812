/*
 * Pairs a friend type with the colour its particles use.
 */
using UnityEngine;
[System.Serializable]
public class FriendParticleColor
{
    public MyFriendsManager.FriendType friendType;
    public Color particleColor = Color.white;
}
