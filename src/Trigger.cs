/// <summary>
/// Enum keys for the data table structs; here NONE is zero, the default of an unset field.
/// </summary>
public enum NeededObject
{
    NONE,
    OBJECT_1,
    OBJETC_2,
    OBJETC_3,
}

public enum CatStateTrigger
{
    /// <summary>
    /// NONE is -1, so an unset field of this type holds TIRED, not NONE.
    /// </summary>
    NONE = -1,
    TIRED,
    TIRED1,
    HAPPY,
    SADNESS,
    AMAZING,
    CLOSED_EYES,
    SCARY,
    CANDY
}

public enum MissionType
{
    NONE = -1,
    COLLECT_HINKALI,
    COLLECT_BUGS,
    FINISH_UNDER,
    COLLECT_CANDIES,
    COLLECT_PUMPKINS,
    COLLECT_SMALL_CANDIES,
}
public enum ChapterID
{
    NONE,
    CHAPTER_1,
    CHAPTER_2,
    CHAPTER_3,
    CHAPTER_4,
    CHAPTER_5,
    CHAPTER_6,
    CHAPTER_7
}
