using UnityEngine;

public class DestroyerChild : MonoBehaviour {

  // Use this for initialization
  void Start () {

    // This registers the object with the shared destroyer list when it starts.
    MonoSingleton<ObjectsDestroyer>.instance.ObjectsToDestroy.Add (gameObject);
    }
}
