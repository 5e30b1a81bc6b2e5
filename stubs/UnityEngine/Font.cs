// Stand-in for Unity's UnityEngine.Font: a font asset (held only).
namespace UnityEngine
{
    public sealed class Font : Object
    {
    }
}
