/*
 * Shows a splash sprite built from a bytes resource and hands LevelsData to MenuData. Once at
 * least MinimumDuration seconds have passed, it loads the named scene.
 */
using UnityEngine;
using System.Collections;

public class DrateLioSplash : MonoBehaviour 
{
	public string SceneToLoad;
	public float MinimumDuration = 2;
	public Object LevelsData;
	
	private void Awake()
    {
		LoadSplashImage();
		Singleton<MenuData>.Instance.StartWithFile(LevelsData);
		StartCoroutine(LoadLevel());
	}
	
    private IEnumerator LoadLevel()
    {
        yield return new WaitForSeconds(MinimumDuration);
        Application.LoadLevel(SceneToLoad);
    }
	
	private void LoadSplashImage()
	{
		TextAsset splashAsset = Resources.Load<TextAsset>("dratelio_splash");
		var texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
		// LoadImage decodes the asset's bytes and resizes the 1x1 placeholder texture to the
		// image's real size.
		texture.LoadImage(splashAsset.bytes);
		SpriteRenderer r = gameObject.AddComponent<SpriteRenderer>();
		Sprite s = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f), 100);
		s.name = "dratelio_splash";
		r.sprite = s;
	}
}
