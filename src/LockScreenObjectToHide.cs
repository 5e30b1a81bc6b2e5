/*
 * Registers its GameObject with LockScreen on Awake, and removes it on destroy if LockScreen still
 * exists.
 */
using UnityEngine;

public class LockScreenObjectToHide : MonoBehaviour {
	// Use this for initialization
    void Awake () {
        LockScreen.Instance.AddObjectToHide(gameObject);
	}	

	void OnDestroy () 
    {
        if(LockScreen.Instance != null)
        {
            LockScreen.Instance.RemoveObjectToHide(gameObject);
        }	
	}
}
