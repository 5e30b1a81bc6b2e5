// Stand-in for Unity's UnityEngine.Resources and TextAsset: text assets read from Assets/Resources/<path> with a
// .txt, .json or .bytes extension.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] _extensions = { ".txt", ".json", ".bytes" };

        public static T Load<T>(string path) where T : Object
        {
            // Gives null for every type but TextAsset, unlike Unity, which also loads textures,
            // prefabs and other assets.
            if (typeof(T) != typeof(TextAsset))
            {
                return null;
            }
            foreach (string extension in _extensions)
            {
                string file = Path.Combine(Engine.AssetsPath, "Resources", path + extension);
                if (File.Exists(file))
                {
                    return (T)(Object)new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                }
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing, unlike Unity, which frees assets no longer referenced.
            return new AsyncOperation();
        }
    }

    public sealed class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            _bytes = bytes;
        }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        /// <summary>
        /// A text asset prints as its text.
        /// </summary>
        public override string ToString()
        {
            return text;
        }
    }
}
