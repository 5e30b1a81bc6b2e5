using UnityEngine;

/// <summary>
/// The same shared instance as Singleton, under the lower-case name its callers use.
/// </summary>
public class MonoSingleton<T> : Singleton<T> where T : MonoBehaviour
{
    public static T instance
    {
        get { return Instance; }
    }
}
