using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Collects the objects of the outgoing scene. MoveToDestroy sets aside those registered so far,
/// before the next scene loads on top; DestroyAllObjects destroys the ones set aside, once the
/// transition has covered the swap. Objects the new scene registers meanwhile stay.
/// </summary>
public class ObjectsDestroyer : MonoSingleton<ObjectsDestroyer>
{
    public List<GameObject> ObjectsToDestroy = new List<GameObject>();

    private List<GameObject> _objectsSetAside = new List<GameObject>();

    public void MoveToDestroy()
    {
        _objectsSetAside.AddRange(ObjectsToDestroy);
        ObjectsToDestroy.Clear();
    }

    public void DestroyAllObjects()
    {
        foreach (var obj in _objectsSetAside)
        {
            if (obj != null)
                Destroy(obj);
        }
        _objectsSetAside.Clear();
    }
}
