using UnityEngine;
using Holoville.HOTween;


/// <summary>
/// Empty MonoBehaviour: AtlasFilePath is not used here.
/// </summary>
public class PicturesManager : MonoBehaviour 
{


	const string 			AtlasFilePath 								=	"";



	// Use this for initialization
	void Start () {
	
	
	
	}

	// Update is called once per frame
	void Update () {
	
	}
}
