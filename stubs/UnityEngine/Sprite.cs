// Stand-in for Unity's UnityEngine.Sprite: a rectangle of a texture with a pivot and a pixels-per-unit scale.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Vector2 _normalizedPivot;

        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // In pixels from the rect's bottom-left corner, as in the engine.
        public Vector2 pivot { get { return new Vector2(_normalizedPivot.x * rect.width, _normalizedPivot.y * rect.height); } }

        // Local bounds in world units: the pivot sits at the origin; the depth is the engine's thin 0.2.
        public Bounds bounds
        {
            get
            {
                float w = rect.width / pixelsPerUnit;
                float h = rect.height / pixelsPerUnit;
                Vector3 center = new Vector3((0.5f - _normalizedPivot.x) * w, (0.5f - _normalizedPivot.y) * h, 0f);
                return new Bounds(center, new Vector3(w, h, 0.2f));
            }
        }

        // pivot is given as a fraction of the rect (0.5, 0.5 is the centre).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite._normalizedPivot = pivot;
            sprite.pixelsPerUnit = pixelsPerUnit;
            return sprite;
        }
    }
}
