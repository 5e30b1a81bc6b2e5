/// <summary>
/// The level being played (31 is the boss level, -1 while the splash runs) and the count of
/// levels with the boss level, kept across scenes.
/// </summary>
public class CurrentLevelNumber : Singleton<CurrentLevelNumber>
{
    public int levelID;
    public int countOfLevels = 31;
}
