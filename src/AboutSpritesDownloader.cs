/*
 * Sets up the two About buttons on Start: both take their normal and active sprites from the
 * sprite pool and have their local positions scaled through ApplyQuality, and the Solmerex button
 * gets the camera found under a fixed object name. Device checks then adjust the positions.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;


public class AboutSpritesDownloader : MonoBehaviour
{
	
	void Start ()
	{
        AboutController aboutController = gameObject.GetComponent<AboutController>();
        Button button = aboutController.Solmerex.GetComponent<Button>();

        button.NormalSprite = button.ActiveSprite = TPSpritePool.Instance["about_btn_dratelio.png"];
        button.RenderCamera = GameObject.Find("[Camera] Controlls").GetComponent<Camera>();
        button.transform.localPosition = QualitySetter.ApplyQuality(button.transform.localPosition);

        if (QualitySetter.Is_iPhone())
        {
            // On iPhone the scaled position is replaced outright by a fixed one.
            button.transform.localPosition = new Vector3(0f, 0.23f, 0f);
        }

        button = aboutController.ButtonMoreGames.GetComponent<Button>();
        button.NormalSprite = button.ActiveSprite = TPSpritePool.Instance["about_btnMoreGames.png"];
        button.transform.localPosition = QualitySetter.ApplyQuality(button.transform.localPosition);

        if (QualitySetter.iPhone5())
        {
            // On iPhone 5 the More Games button sits a further 0.32 lower after scaling.
            button.transform.localPosition -= new Vector3(0f, 0.320f, 0f);
        }
	}
	
}
