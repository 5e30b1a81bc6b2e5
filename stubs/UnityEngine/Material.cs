// Stand-in for Unity's UnityEngine.Material: holds a colour. A renderer makes its own copy on first `material` get.
namespace UnityEngine
{
    public class Material : Object
    {
        public Material()
        {
            color = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        public Color color { get; set; }

        // The renderer whose own copy this is (null for a shared material).
        internal Renderer Owner;
    }
}
