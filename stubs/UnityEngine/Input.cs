// Stand-in for Unity's UnityEngine.Input and KeyCode: a key released this frame, as Engine.PressKey arranged.
namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKeyUp(KeyCode key)
        {
            return Engine.KeysNow.Contains(key);
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }
}
