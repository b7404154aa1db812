/// <summary>
/// Collects lowercase string keys for achievements and leaderboards, one per public static field;
/// changing a value here changes the key for every reader of that field.
/// </summary>
public static class AchievementAndLeaderboradKeysID {

    public static string NEW_COMER = "newcomer";

    public static string OLD_FAG = "oldfag";

    public static string FIRTS_OF_FIVE = "firstoffive";

    public static string SUPER_STAR = "superstar";

    /// <summary>
    /// The junior, senior and pro tiers of each group are separate keys, not one key plus a level.
    /// </summary>
    public static string BUG_DESTROYER_JUNIOR = "bugdestroyerjunior";

    public static string BUG_DESTROYER_SENIOR = "bugdestroyersenior";

    public static string BUG_DESTROYER_PRO = "bugdestroyerpro";

    public static string DUMPLING_EATER_JUNIOR = "dumplingeaterjunior";

    public static string DUMPLING_EATER_SENIOR = "dumplingeatersenior";

    public static string DUMPLING_EATER_PRO = "dumplingeaterrpro";

    public static string SPEEDY_CAT = "speedycat";

    public static string MONSTER_KILLER_JUNIOR = "monsterkillerjunior";

    public static string MONSTER_KILLER_SENIOR = "monsterkillersenior";

    public static string MONSTER_KILLER_PRO = "monsterkillerpro";

    public static string DEJAVU = "dejavu";

    public static string HUNGER_GAMES = "hungergames";

    public static string PHOTOGRAPHER_JUNIOR = "photographerjunior";

    public static string PHOTOGRAPHER_SENIOR = "photographersenior";

    public static string PHOTOGRAPHER_PRO = "photographerpro";

    public static string FRIENDLY = "friendly";

    public static string TO_FRIENDLY = "tofriendly";

}
