/// <summary>
/// One end of a rune line, kept by the vertex it is attached to: the line and the index (0 or 1)
/// of that end, so that the end can follow the vertex when it moves.
/// </summary>
public class LineVertex
{
    public GameLine Line;
    public int VertexIndex;

    public LineVertex(GameLine line, int vertexIndex)
    {
        Line = line;
        VertexIndex = vertexIndex;
    }
}
