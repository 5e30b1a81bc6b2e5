using System.Collections.Generic;

/// <summary>
/// The puzzles each level plays, in order: two a level, numbered on from level to level (level 1
/// plays puzzles 1 and 2, level 2 plays 3 and 4, ...); the boss level, which has no progress row,
/// plays one, the last.
/// </summary>
public static class LevelGraphMap
{
    private const int BossLevel = 31;

    public static List<int> GraphsForLevel(int levelID)
    {
        if (levelID == BossLevel)
        {
            return new List<int> { 2 * levelID - 1 };
        }
        return new List<int> { 2 * levelID - 1, 2 * levelID };
    }
}
