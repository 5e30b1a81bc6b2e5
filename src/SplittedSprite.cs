/*
 * Shows a wide image split across several textures as a row of child sprites. Start clears the
 * object's own sprite, sorts Textures by name, sums their widths in units and pads YOffsets with
 * zeros to one per texture. AttachSprites then builds one child per texture, laid edge to edge and
 * centred on the object, with the parent's colour and sorting layer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SplittedSprite : MonoBehaviour
{
    public float PixelsToUnits = 100;
    private float _totalWidth;
    public List<Texture2D> Textures = new List<Texture2D>();
    public List<float> YOffsets = new List<float>();

    private readonly List<Transform> _sprites = new List<Transform>();

    void Start()
    {
        (renderer as SpriteRenderer).sprite = null;
        Textures = Textures.OrderBy(t => t.name).ToList();
        Textures.ForEach(t => _totalWidth += t.width/PixelsToUnits);
        while (YOffsets.Count < Textures.Count)
        {
            YOffsets.Add(0);
        }
        AttachSprites();
    }

    void Update()
    {
        
    }

    void AttachSprites()
    {
        for (var i = 0; i < Textures.Count; i++)
        {
            var texture = Textures[i];
            var child = new GameObject(texture.name);
            child.transform.parent = transform;
            child.transform.localPosition = Vector3.zero;
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), PixelsToUnits);
            var spriteRenderer = child.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            spriteRenderer.color = (renderer as SpriteRenderer).color;
            // Widths 200 and 300 at 100 pixels per unit give a total of 5: the first centre is
            // -1.5 (left edge -2.5) and the second is 1.0 (right edge 2.5).
            var x = i == 0 ? 0.5f * (-_totalWidth + texture.width/PixelsToUnits) : _sprites[i - 1].localPosition.x + 0.5f * (texture.width + Textures[i-1].width)/PixelsToUnits;
            spriteRenderer.transform.localPosition = new Vector3(x, YOffsets[i], 0);
            spriteRenderer.sortingLayerID = renderer.sortingLayerID;
            _sprites.Add(spriteRenderer.transform);
        }
    }
}
