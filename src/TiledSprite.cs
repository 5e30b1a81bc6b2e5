/*
 * Tiles a sprite to cover the camera's view, or a custom width and height, along X, Y or both.
 * Start places the object at the camera view's lower-left corner and saves the inspector values.
 * Update compares the saved values with the current ones and rebuilds the tiles when any of them
 * changes. Each rebuild puts a child container of tile objects under this object, and the object's
 * own renderer is hidden. _sprites tracks those tiles so they can be recoloured and later
 * destroyed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TiledSprite : MonoBehaviour
{
    public bool TiledX = true;
    public bool TiledY = true;
    public Color SpriteColor = Color.white;
    /// <summary>
    /// When this is true, DesiredValueX and DesiredValueY set the area to cover in world units.
    /// When it is false, the camera's view sets the area.
    /// </summary>
    public bool UseCustomValue = false;
    public float DesiredValueX = 0;
    public float DesiredValueY = 0;
    public Camera RenderCamera;
    public bool IsTopAlign = false;

    /// <summary>
    /// These hold the values the current tiles were built from. AnyValueChanged compares them with
    /// the public fields.
    /// </summary>
    private bool _tiledX = false;
    private bool _tiledY = false;
    private bool _useCustomValue = false;
    private float _desiredValueX = 0;
    private float _desiredValueY = 0;

    private SpriteRenderer _renderer;
    private Transform _transform;
    /// <summary>
    /// This list holds the renderers of the current tiles only. It is emptied on each rebuild.
    /// </summary>
    private List<SpriteRenderer> _sprites = new List<SpriteRenderer>();
    /// <summary>
    /// The colour last applied to the tiles. Update checks it against SpriteColor.
    /// </summary>
    private Color _spriteColor;

    void Start()
    {
        if(RenderCamera == null)
        {
            RenderCamera = Camera.main;
        }
        _transform = transform;
        Transform camTransform = RenderCamera.transform;
        // The position is the camera centre minus half the view's width and height. With
        // orthographicSize 5 and aspect 1.6, the object lands 8 left of and 5 below the camera
        // centre.
        _transform.localPosition = new Vector3(-RenderCamera.orthographicSize * RenderCamera.aspect + camTransform.position.x,
                                      -RenderCamera.orthographicSize + camTransform.position.y, 0);
        _renderer = _transform.GetComponent<SpriteRenderer>();

        if (_renderer == null)
        {
            Debug.LogError(_transform.name + " must have SpriteRenderer. TiledSprite must be attached to game object with SpriteRenderer");
        }
        // The renderer's sprite is replaced by a fixed entry from the sprite pool. That sprite's
        // bounds set the size of each tile.
        _renderer.sprite = Singleton<TPSpritePool>.Instance["square256.png"];

        _tiledX = TiledX;
        _tiledY = TiledY;
        _useCustomValue = UseCustomValue;
        _desiredValueX = DesiredValueX;
        _desiredValueY = DesiredValueY;
        Tile();
        UpdateColor();
    }

    void Update()
    {
        if (AnyValueChanged())
        {
            _tiledX = TiledX;
            _tiledY = TiledY;
            _useCustomValue = UseCustomValue;
            _desiredValueX = DesiredValueX;
            _desiredValueY = DesiredValueY;
            Tile();
            // The new tiles start white, so they take the colour whether or not it changed.
            UpdateColor();
        }
        if (_spriteColor != SpriteColor)
        {
            UpdateColor();
        }
    }

    private void UpdateColor()
    {
        foreach (SpriteRenderer spriteRenderer in _sprites)
        {
            spriteRenderer.color = SpriteColor;
        }
        _spriteColor = SpriteColor;
    }

    private bool AnyValueChanged()
    {
        // Float sizes count as changed only past a tolerance of 0.0001, so tiny float noise does
        // not trigger a rebuild.
        return _tiledX != TiledX ||
               _tiledY != TiledY ||
               Math.Abs(_desiredValueX - DesiredValueX) > .0001f ||
               Math.Abs(_desiredValueY - DesiredValueY) > .0001f ||
               _useCustomValue != UseCustomValue;
    }

    private void Tile()
    {
        // Removal walks _sprites, so it must run before the list is cleared.
        RemoveAllExistingTiles();
        _sprites.Clear();
        // Drawn itself again unless a tiling below hides it behind its tiles.
        _renderer.enabled = true;

        // When neither axis is tiled, no tiles are built and the object's own single sprite stays
        // visible.
        if (_tiledX && _tiledY)
        {
            TileXY();
            return;
        }
        if (_tiledX)
        {
            TileX();
            return;
        }
        if (_tiledY)
        {
            TileY();
        }
    }

    void TileXY()
    {
        // Without custom values this is the full view. With orthographicSize 5 and aspect 1.6, it
        // covers 16 by 10 units.
        float width = _useCustomValue ? _desiredValueX : 2 * RenderCamera.orthographicSize * RenderCamera.aspect;
        float height = _useCustomValue ? _desiredValueY : 2 * RenderCamera.orthographicSize;

        float pieceWidth = _renderer.sprite.bounds.size.x;
        float pieceHeight = _renderer.sprite.bounds.size.y;

        // Ceil rounds up so the tiles fully cover the area. With 2.56-unit pieces, 16 by 10 gives
        // 7 across and 4 up, which is 28 tiles.
        int horisontalCount = (int)(Mathf.Ceil(width / pieceWidth));
        int vertialCount = (int)(Mathf.Ceil(height / pieceHeight));

        GameObject imagesObject = new GameObject(transform.name + " (image)");
        imagesObject.layer = gameObject.layer;
        Transform imageTransfrom = imagesObject.transform;
        imageTransfrom.parent = _transform;
        imageTransfrom.localPosition = Vector3.zero;

        for (int y = 0; y < vertialCount; y++)
        {
            for (int x = 0; x < horisontalCount; x++)
            {
                // Tiles are numbered row by row. With 7 across, tile x=2, y=1 is named "10 of 28".
                // The half-piece offset puts the first tile's centre half a tile in from the
                // container's origin.
                _sprites.Add(CreateObjectWithRenderer(_transform.name + " (" + (x + 1 + (y * horisontalCount)) + " of " + (horisontalCount * vertialCount) + ")",
                                                      new Vector3(pieceWidth / 2 + pieceWidth * x, pieceHeight / 2 + pieceHeight * y, 0), imageTransfrom));
            }
        }
        _renderer.enabled = false;
        // The object's rotation moves onto the container. The grid is then built unrotated and
        // turned as a whole.
        Quaternion q = _transform.localRotation;
        _transform.localRotation = Quaternion.Euler(Vector3.zero);
        imageTransfrom.localRotation = q;
        if(IsTopAlign)
            imageTransfrom.position -= new Vector3(0, vertialCount * pieceHeight - height, 0);
    }

    void TileX()
    {
        float width = _useCustomValue ? _desiredValueX : 2 * RenderCamera.orthographicSize * RenderCamera.aspect;
        float pieceSize = _renderer.sprite.bounds.size.x;
        int count = (int)(Mathf.Ceil(width / pieceSize));

        GameObject imagesObject = new GameObject(transform.name + " (image)");
        imagesObject.layer = gameObject.layer;
        Transform imageTransfrom = imagesObject.transform;
        imageTransfrom.parent = _transform;
        imageTransfrom.localPosition = Vector3.zero;

        for (int i = 0; i < count; i++)
        {
            // This makes a single row at y 0, stepping right from the origin by whole pieces.
            _sprites.Add(CreateObjectWithRenderer(_transform.name + " (" + (i + 1) + " of " + count + ")", 
                                                  new Vector3(pieceSize / 2 + pieceSize * i, 0, 0), imageTransfrom));
        }
        _renderer.enabled = false;
        Quaternion q = _transform.localRotation;
        _transform.localRotation = Quaternion.Euler(Vector3.zero);
        imageTransfrom.localRotation = q;
    }

    void TileY()
    {
        float height = _useCustomValue ? _desiredValueY : 2 * RenderCamera.orthographicSize;
        float pieceSize = _renderer.sprite.bounds.size.y;
        int count = (int)(Mathf.Ceil(height / pieceSize));

        GameObject imagesObject = new GameObject(transform.name + " (image)");
        imagesObject.layer = gameObject.layer;
        Transform imageTransfrom = imagesObject.transform;
        imageTransfrom.parent = _transform;
        imageTransfrom.localPosition = Vector3.zero;

        for (int i = 0; i < count; i++)
        {
            // This makes a single column at x 0, stepping up from the origin by whole pieces.
            _sprites.Add(CreateObjectWithRenderer(_transform.name + " (" + (i + 1) + " of " + count + ")",
                                                  new Vector3(0, pieceSize / 2 + pieceSize * i, 0), imageTransfrom));
        }
        _renderer.enabled = false;

        Quaternion q = _transform.localRotation;
        _transform.localRotation = Quaternion.Euler(Vector3.zero);
        imageTransfrom.localRotation = q;
    }

    /// <summary>
    /// Each tile copies the source sprite and its sorting layer and order, so the tiles draw
    /// exactly where the hidden original would.
    /// </summary>
    private SpriteRenderer CreateObjectWithRenderer(String name, Vector3 position, Transform p)
    {
        GameObject tileObject = new GameObject(name);
        tileObject.layer = base.gameObject.layer;
        Transform tileTransform = tileObject.transform;
        tileTransform.parent = p;
        tileTransform.localPosition = position;
        SpriteRenderer spriteRenderer = tileObject.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = _renderer.sprite;
        spriteRenderer.sortingLayerID = _renderer.sortingLayerID;
        spriteRenderer.sortingOrder = _renderer.sortingOrder;
        return spriteRenderer;
    }

    private void RemoveAllExistingTiles()
    {
        foreach (SpriteRenderer childToRemove in _sprites)
        {
            Destroy(childToRemove.gameObject);
            // Each tile's parent is the shared container, so the container is also destroyed.
            // Unity defers Destroy to the end of the frame.
            Destroy(childToRemove.transform.parent.gameObject);
        }
    }
}
