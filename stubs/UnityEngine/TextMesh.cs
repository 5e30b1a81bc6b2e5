// Stand-in for Unity's UnityEngine.TextMesh: a text shown in the world at its object, with its font; nothing is drawn.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public string text { get; set; }
        public Font font { get; set; }
    }
}
