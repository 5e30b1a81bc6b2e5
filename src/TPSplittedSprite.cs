/*
 * Builds a tiled picture from atlas sprites whose names share SpritePrefix. Start optionally loads
 * the atlas into the shared TPSpritePool, takes the sprites and optionally sorts them by name, and
 * repeats each row CountOfDuplicates times. It then computes the grid's width and height before
 * AttachSprites creates one SpriteRenderer child per sprite, packed edge to edge and centred on
 * this object. Sprites are stored row-major, so IndexAt, the duplication step and AttachSprites
 * must agree on that order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityToolbag;

public class TPSplittedSprite : MonoBehaviour
{
    public bool DebugEnabled;

    [SortingLayer]
    public int SortingLayerID;

    public int CountOfDuplicates = 1;
    public int CountOfCollumns;
    public bool DoLoadFromAtlas;
    public string AtlasDataFilePath;
    public bool IsMultipack;
    public string SpritePrefix;
    public bool SortSprites = true;
    private float _totalWidth;
    private float _totalHeight;

    public List<Sprite> Sprites = new List<Sprite>();

    private List<Transform> _transforms = new List<Transform>();

    /// <summary>
    /// CountOfCollumns must be above zero here, and sprites beyond the last full row are never
    /// placed.
    /// </summary>
    public int CountOfRows
    {
        get { return Sprites.Count / CountOfCollumns; }
    }

    public float Width
    {
        get { return _totalWidth; }
    }

    public float Height
    {
        get { return _totalHeight; }
    }

    void Start ()
    {
        if (DoLoadFromAtlas)
        {
            if (!Singleton<TPSpritePool>.Instance.ContainsAtlas(AtlasDataFilePath, IsMultipack))
            {
                Singleton<TPSpritePool>.Instance.LoadAtlas(AtlasDataFilePath, IsMultipack);
            }
        }

        Sprites = Singleton<TPSpritePool>.Instance.GetSpritesWithPrefix(SpritePrefix);

        if(SortSprites)
            Sprites = Sprites.OrderBy(s => s.name).ToList();

        // Each row is copied side by side: with 2 columns, sprites a b / c d and 2 duplicates
        // become a b a b / c d c d. CountOfCollumns becomes 4 while CountOfRows stays 2.
        if (CountOfDuplicates > 1)
        {
            List<Sprite> duplicatedSprites = new List<Sprite>();
            for (int i = 0; i < CountOfRows; i++)
            {
                for (int j = 0; j < CountOfDuplicates; j++)
                {
                    duplicatedSprites.AddRange(Sprites.GetRange(i*CountOfCollumns, CountOfCollumns));
                }
            }

            CountOfCollumns *= CountOfDuplicates;
            Sprites = duplicatedSprites;
        }

        foreach (Sprite sprite in Sprites)
        {
            _totalWidth += sprite.bounds.size.x;
            _totalHeight += sprite.bounds.size.y;
        }

        _totalWidth = MathHelpers.Round(_totalWidth, 2);
        _totalHeight = MathHelpers.Round(_totalHeight, 2);

        // Summed widths divided by rows give the mean row width, and summed heights divided by
        // columns give the mean column height; for a regular grid these are the full width and
        // height.
        _totalWidth = MathHelpers.Round(_totalWidth / CountOfRows, 2);
        _totalHeight = MathHelpers.Round(_totalHeight / CountOfCollumns, 2);

        AttachSprites();

        if(DebugEnabled)
            Debug.Log("total width = " + _totalWidth + " and total height = " + _totalHeight);
    }

    private void OnDestroy()
    {
        if (DoLoadFromAtlas && Singleton<TPSpritePool>.Instance != null)
        {
            Singleton<TPSpritePool>.Instance.UnloadAtlas(AtlasDataFilePath, IsMultipack);
        }
    }

    private void AttachSprites()
    {
        for(int i = 0; i < CountOfRows; i++)
        {
            for (int j = 0; j < CountOfCollumns; j++)
            {
                Sprite sprite = Sprites[IndexAt(i, j)];
                GameObject spriteGameObject = new GameObject(sprite.name);
                spriteGameObject.layer = gameObject.layer;
                spriteGameObject.transform.parent = transform;

                SpriteRenderer spriteRenderer = spriteGameObject.AddComponent<SpriteRenderer>();
                spriteRenderer.sortingLayerID = SortingLayerID;
                spriteRenderer.sprite = sprite;

                float sp_width = sprite.bounds.size.x;
                float sp_height = sprite.bounds.size.y;

                // Column 0 puts its left edge at -Width/2, and each later sprite touches its left
                // neighbour, so Width 4 with two 2-unit sprites gives x = -1 and x = 1. Rows work
                // the same way downward from a top edge at +Height/2.
                float offset_horizontal = (j == 0) ? 0.5f * (-_totalWidth + sp_width) :
                                                     _transforms[IndexAt(i, j-1)].localPosition.x + 0.5f*(sp_width + Sprites[IndexAt(i, j-1)].bounds.size.x);

                float offset_vertical = (i == 0) ? 0.5f * (_totalHeight - sp_height) :
                                                   _transforms[IndexAt(i - 1, j)].localPosition.y - 0.5f * (sp_height + Sprites[IndexAt(i - 1, j)].bounds.size.y);

                offset_horizontal = MathHelpers.Round(offset_horizontal, 2);
                offset_vertical = MathHelpers.Round(offset_vertical, 2);

                spriteRenderer.transform.localPosition = new Vector3(offset_horizontal, offset_vertical, 0);

                // _transforms fills in the same row-major order as IndexAt, which the neighbour
                // lookups above depend on.
                _transforms.Add(spriteRenderer.transform);

                if(DebugEnabled)
                    Debug.Log("placing " + sprite.name + " (" + sp_width + " x " + sp_height + ") at (" + offset_horizontal + "; " + offset_vertical + ");");
            }
        }
    }

    private int IndexAt(int i, int j)
    {
        return i * CountOfCollumns + j;
    }
}
