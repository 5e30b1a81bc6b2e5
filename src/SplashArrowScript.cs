/*
 * Sets the three splash arrow sprites from TPSpritePool in Start and lays them out by device. On
 * iPad the first and third arrows sit 0.3 above and below and the group goes to y -2.63, all
 * through ApplyQuality. Other devices use 0.24 and y -1.08 through ApplyQualityForiPhone. The
 * object is then put on the "Controlls" layer.
 */
using UnityEngine;

public class SplashArrowScript : MonoBehaviour 
{

	public SpriteRenderer Arrow1_Renderer;
	public SpriteRenderer Arrow2_Renderer;
	public SpriteRenderer Arrow3_Renderer;

	public GameObject Arrow1;
	public GameObject Arrow2;
	public GameObject Arrow3;

	void Start () 
	{
		Arrow1_Renderer.sprite = Singleton<TPSpritePool>.Instance["splash_runeArrow0.png"];
		Arrow2_Renderer.sprite = Singleton<TPSpritePool>.Instance["splash_runeArrow1.png"];
		Arrow3_Renderer.sprite = Singleton<TPSpritePool>.Instance["splash_runeArrow2.png"];

		if(QualitySetter.iPad())
		{
			// Arrow2 keeps its prefab position in both branches; only the outer arrows and the
			// group are moved.
			Arrow1.transform.localPosition = QualitySetter.ApplyQuality(new Vector3(0, 0.3f, 0));
			Arrow3.transform.localPosition = QualitySetter.ApplyQuality(new Vector3(0, -0.3f, 0));

			gameObject.transform.position = QualitySetter.ApplyQuality(new Vector3(0, -2.63f, 0));
		}
		else
		{
			gameObject.transform.position = QualitySetter.ApplyQualityForiPhone(new Vector3(-0, -1.08f, 0));
			Arrow1.transform.localPosition = QualitySetter.ApplyQualityForiPhone(new Vector3(0, 0.24f, 0));
			Arrow3.transform.localPosition = QualitySetter.ApplyQualityForiPhone(new Vector3(0, -0.24f, 0));

		}

		gameObject.layer = LayerMask.NameToLayer("Controlls");
	}

	void Update () 
	{
		
	}
}
