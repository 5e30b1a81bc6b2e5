/*
 * Shows one named sprite from a pooled atlas. Start loads the atlas into the shared pool before
 * looking up the sprite, then gives it to an existing or newly added SpriteRenderer.
 */
using UnityEngine;

public class TPSpriteRenderer: MonoBehaviour
{
    public string AtlasDataFilePath;
    public string SpriteName;
    public bool IsMultipack = true;

    void Start()
    {
        Singleton<TPSpritePool>.Instance.LoadAtlas(AtlasDataFilePath, IsMultipack);
        SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
        if(sr == null)
            sr = gameObject.AddComponent<SpriteRenderer>();
        sr.sprite =  Singleton<TPSpritePool>.Instance[SpriteName];
    }

    void OnDestroy()
    {
        // The path and flag passed here are the same ones used to load the atlas in Start.
        Singleton<TPSpritePool>.Instance.UnloadAtlas(AtlasDataFilePath, IsMultipack);
    }
}
