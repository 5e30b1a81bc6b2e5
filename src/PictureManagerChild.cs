/*
 * Empty MonoBehaviour: its Start and Update do nothing.
 */
using UnityEngine;
using Holoville.HOTween;

public class PictureManagerChild : MonoBehaviour 
{
	void Start () {
	
	}

	void Update () {
	
	}
}
