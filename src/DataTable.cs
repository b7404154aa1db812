/*
 * Serializable structs that Unity can show and store as inspector fields, most pairing an enum key
 * such as a friend type, chapter or needed object with a scene object, sprite set or string list.
 */
using UnityEngine;

[System.Serializable]
public struct FrameInfo
{
    public GameObject frameObject;
    public string[] expressions;
}

[System.Serializable]
public struct FriendInfo
{
    public MyFriendsManager.FriendType friendType;
    public GameObject friend;
}

[System.Serializable]
public struct CharacterInfo
{
    public CharacterSelectController.CharacterType characterType;
    public GameObject character;
}
[System.Serializable]
public struct ColorInfo
{
    public Color[] colors;
}

[System.Serializable]
public struct ChapterColorInfo
{
    /// <summary>
    /// Each chapter maps to one nested color array, so color lookups go through colorInfo.colors.
    /// </summary>
    public ChapterID chapterID;
    public ColorInfo colorInfo;
}

[System.Serializable]
public struct FriendProperties
{
    public MyFriendsManager.FriendType friendType;
    public string[] characterExpressions;
}

[System.Serializable]
public struct CatSprite
{
    public Sprite smallCat;
    public Sprite mediumCat;
    public Sprite hugeCat;
}

[System.Serializable]
public struct MissionInfo
{
    public MissionType missionType;
    public int missionValue;
}

[System.Serializable]
public struct TutorialInfo
{
    public TutorialUI tutorialUI;
    public TutorialTrigger tutorTrigger;
}

[System.Serializable]
public struct Friend
{
    public MyFriendsManager.FriendType friendType;
    public Transform friendNorm;
}

[System.Serializable]
public struct CandyObjectUI
{
    /// <summary>
    /// The filled candy object and its outline are held as separate objects under the same id.
    /// </summary>
    public NeededObject id;
    public GameObject candyObject;
    public GameObject candyOutlineObject;
}
