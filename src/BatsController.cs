/*
 * Spawns animated bats from pooled sprites. Start looks up two dark and two light frames per bat
 * in TPSpritePool by a 1-based number. BreakIntoBats then makes one child object per pair of
 * frames on this object's layer and gives each Bat its sprites and quality-adjusted positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class BatsController : MonoBehaviour
{
    public bool DoLoadFromAtlas;
    public string AtlasDataFilePath;
    public bool IsMultipack;
    public string BatPrefix;
    public string LightBatPrefix;

    public List<Sprite> Sprites = new List<Sprite>();
    public List<Sprite> LightSprites = new List<Sprite>();

    public List<Vector3> Positions = new List<Vector3>();

    private void Start()
    {
        // Positions holds two entries per bat, so 6 positions load bats 1 to 3 from names such as
        // dark_bat1_1.png; an odd last entry is ignored.
        for (int i = 0; i < Positions.Count / 2; i++)
        {
            Sprites.Add(Singleton<TPSpritePool>.Instance["dark_bat" + (i + 1) + "_1.png"]);
            Sprites.Add(Singleton<TPSpritePool>.Instance["dark_bat" + (i + 1) + "_2.png"]);
            LightSprites.Add(Singleton<TPSpritePool>.Instance["light_bat" + (i + 1) + "_1.png"]);
            LightSprites.Add(Singleton<TPSpritePool>.Instance["light_bat" + (i + 1) + "_2.png"]);
        }
        BreakIntoBats();
    }

    private void BreakIntoBats()
    {
        // Each step reads index i + 1 of Sprites, Positions and LightSprites, so the three lists
        // must hold matching pairs in the same order.
        for (int i = 0; i < Sprites.Count; i += 2)
        {
            int index = i / 2;
            var obj = new GameObject("bat " + (index + 1));
            obj.layer = gameObject.layer;
            var t = obj.transform;
            t.parent = transform;
            t.localPosition = Vector3.zero;
            var bat = obj.AddComponent<Bat>();

            bat.Initialize(Sprites[i], Sprites[i + 1],
                           QualitySetter.ApplyQuality(Positions[i]),
                           QualitySetter.ApplyQuality(Positions[i + 1]),
                           LightSprites[i], LightSprites[i + 1]);
        }
    }
}
