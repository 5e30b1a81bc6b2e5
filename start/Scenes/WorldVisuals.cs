using System.Collections.Generic;
using UnityEngine;

public static partial class SceneTable
{
    /// <summary>
    /// The world around every screen, in the base scene, which the gallery, About and the monster
    /// show recolour: the sky, the drifting fog, two flapping bats, and the controller that hands
    /// each repaint to all of them. Their sprites come from the Background atlas.
    /// </summary>
    private static void BuildWorldVisuals()
    {
        new GameObject("RepaintingController").AddComponent<RepaintingController>();

        var sky = Place("WorldSky", null);
        sky.AddComponent<SpriteRenderer>().sortingOrder = -10;
        sky.AddComponent<SpriteSetter>().SpriteName = "world_sky.png";
        var skyColours = sky.AddComponent<RepaintedChild>();
        skyColours.IsNotGalleryObject = true;
        skyColours.LightSpriteName = "world_sky_1.png";

        var fog = Place("Fog", null, 0f, -8f);
        var fogPicture = fog.AddComponent<TPSplittedSprite>();
        fogPicture.SpritePrefix = "fog_";
        fogPicture.CountOfCollumns = 2;
        fogPicture.CountOfDuplicates = 4;
        fog.AddComponent<FogAnimator>().MoveSpeed = 0.5f;
        fog.AddComponent<RepaintedChild>().IsNotGalleryObject = true;

        var bats = Place("Bats", null);
        bats.AddComponent<BatsController>().Positions = new List<Vector3>
        {
            new Vector3(-4f, 7f, 0f), new Vector3(-4f, 7.1f, 0f),
            new Vector3(4.5f, 6f, 0f), new Vector3(4.5f, 6.1f, 0f),
        };
    }
}
