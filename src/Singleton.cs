using UnityEngine;

/// <summary>
/// One shared instance of T: the one in the loaded scenes, or one made on first use on its own
/// object, which survives LoadLevel. Answers null once the application is quitting, so that
/// teardown code does not make the object anew.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    private static bool _applicationIsQuitting;

    public static T Instance
    {
        get
        {
            if (_applicationIsQuitting)
                return null;

            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));
                if (_instance == null)
                {
                    var singleton = new GameObject("(singleton) " + typeof(T));
                    _instance = singleton.AddComponent<T>();
                    DontDestroyOnLoad(singleton);
                }
            }
            return _instance;
        }
    }

    public virtual void OnDestroy()
    {
        if (ReferenceEquals(_instance, this))
            _instance = null;
    }

    private void OnApplicationQuit()
    {
        _applicationIsQuitting = true;
    }
}
