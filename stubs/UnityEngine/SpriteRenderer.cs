// Stand-in for Unity's UnityEngine.SpriteRenderer: a sprite and a tint; bounds from the sprite through the transform.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public override Bounds bounds
        {
            get { return sprite == null ? base.bounds : WorldBounds(sprite.bounds); }
        }
    }
}
