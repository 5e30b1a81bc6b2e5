/// <summary>
/// Maps a puzzle of a level to the number N of its file, CharmedGraphs/graphN.json: the same
/// number.
/// </summary>
public static class GraphPermutation
{
    public static int GraphID(int id)
    {
        return id;
    }
}
