// Stand-in for Unity's UnityEngine.TextureFormat: pixel layouts (only named; textures hold no pixels).
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }
}
