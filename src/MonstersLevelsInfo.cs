/// <summary>
/// Maps levels 1 to 30 to gallery and game monster ids. Each gallery id is the Cantor pairing of a
/// galleryMonsters row, (a+b)(a+b+1)/2 + b; for level 1, {1, 4} gives 5*6/2 + 4 = 19. Game ids come
/// from gameMonsters at index level − 1, and the reverse lookups search all 30 rows.
/// </summary>
public class MonstersLevelsInfo
{
    
    private static int[,] galleryMonsters = new [,]
    {
        {1, 4},
        {1, 11},
        {1, 5},
        {2, 2},
        {3, 5},
        {1, 9},
        {3, 8},
        {3, 4},
        {6, 1},
        {3, 2},
        {4, 3},
        {1, 8},
        {5, 2},
        {6, 2},
        {2, 3},
        {1, 3},
        {3, 7},
        {3, 1},
        {4, 1},
        {5, 1},
        {1, 10},
        {5, 4},
        {1, 1},
        {1, 7},
        {1, 2},
        {3, 3},
        {4, 2},
        {1, 6},
        {3, 6},
        {5, 3}
    };

    private static int[] gameMonsters = new[]
    {
        1, 4, 6, 20, 9, 26, 28, 14, 2, 17, 25,
        21, 15, 11, 12, 3, 18, 16, 13, 29, 27, 24,
        22, 5, 23, 10, 30, 7, 19, 8
    };

    public static int GalleryMonsterID(int levelID)
    {
        // Only levels 1 to 30 fit the table; other values index outside it and throw.
        levelID--;
        return (galleryMonsters[levelID, 0] + galleryMonsters[levelID, 1])*
               (galleryMonsters[levelID, 0] + galleryMonsters[levelID, 1] + 1)/2 + galleryMonsters[levelID, 1];
    }

    public static int GameMonsterID(int levelID)
    {
        // The level after the 30 table rows returns -1 instead of indexing past gameMonsters.
        if (levelID == 31)
        {
            return -1;
        }
        levelID--;
        return gameMonsters[levelID];
    }

    public static int LevelID(int galleryMonsterID)
    {
        for (int row = 0; row < 30; row++)
        {
            int id = (galleryMonsters[row, 0] + galleryMonsters[row, 1])*
                     (galleryMonsters[row, 0] + galleryMonsters[row, 1] + 1)/2 + galleryMonsters[row, 1];
            if (id == galleryMonsterID)
            {
                return row + 1;
            }
        }
        // Returned when no row pairs to the given gallery id.
        return -1;
    }

    public static int GameMonsterIDBasedOnGalleryID(int galleryMonsterID)
    {
        int row = -1;
        for (int i = 0; i < 30; i++)
        {
            int id = (galleryMonsters[i, 0] + galleryMonsters[i, 1])*(galleryMonsters[i, 0] + galleryMonsters[i, 1] + 1)/
                     2 + galleryMonsters[i, 1];
            if (id == galleryMonsterID)
            {
                row = i;
                break;
            }
        }
        // An unknown gallery id leaves row at -1, so this index throws.
        return gameMonsters[row];
    }

}
