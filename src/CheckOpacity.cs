/*
 * An empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class CheckOpacity : MonoBehaviour 
{

	void Start () 
	{
		
	}
	
	void Update()
	{

	}
}
