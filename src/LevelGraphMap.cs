using System.Collections.Generic;

/// <summary>
/// The puzzles each level plays, in order: one puzzle, numbered as the level.
/// </summary>
public static class LevelGraphMap
{
    public static List<int> GraphsForLevel(int levelID)
    {
        return new List<int> { levelID };
    }
}
