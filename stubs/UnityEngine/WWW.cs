// Stand-in for Unity's UnityEngine.WWW: reads a file:// URL (any case of the scheme); done from the next frame on,
// with the file's text, or an error when the file is missing or the URL is not a file.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class WWW
    {
        private readonly int _doneFrame;
        private readonly byte[] _bytes = new byte[0];

        public WWW(string url)
        {
            _doneFrame = Engine.FrameCount + 1;
            if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                error = "Unsupported URL: " + url;
                return;
            }
            string path = Uri.UnescapeDataString(url.Substring("file://".Length));
            if (File.Exists(path))
            {
                _bytes = File.ReadAllBytes(path);
            }
            else
            {
                error = "Couldn't open file " + path;
            }
        }

        public bool isDone
        {
            get { return Engine.FrameCount >= _doneFrame; }
        }

        public string error { get; private set; }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); }
        }
    }
}
