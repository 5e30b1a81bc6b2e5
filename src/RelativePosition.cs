/*
 * Places its object against the main orthographic camera's view: each axis's gravity picks an
 * anchor at an edge or the centre, a known size and pivot shift the object relative to that
 * anchor, and Position, scaled by QualitySetter.ApplyQuality, is added last. The public fields are
 * inputs and the underscore fields hold what was last applied. Update compares the two sets every
 * frame and recomputes only on a change, when a dynamic parent moves, or once a delayed sprite
 * appears. The size comes from the SpriteRenderer's sprite or from a custom or camera size, and
 * can also be used to shift the direct children.
 */
using UnityEngine;

public class RelativePosition : MonoBehaviour
{
    public enum XGravity
    {
        Left,
        Middle,
        Right
    }

    public enum YGravity
    {
        Bottom,
        Center,
        Top
    }

    public XGravity GravityX = XGravity.Middle;
    public YGravity GravityY = YGravity.Center;
    /// <summary>
    /// Offset added after anchoring, authored in iPad retina units; CalculatePosition scales it
    /// with QualitySetter.ApplyQuality.
    /// </summary>
    public Vector2 Position = Vector2.zero;

    public bool UseRenderer = false;
    public bool UseDelayedRenderer = false;
    public bool UseDynamicParent = false;
    public bool UseLocalSystem = false;

    public bool UseCustomSize = false;
    public bool UseCameraWidth = false;
    public bool UseCameraHeight = false;
    public bool AffectChildren = false;

    public Vector2 CustomSize = Vector2.zero;
    public Vector2 CustomPivot = Vector2.zero;
    public Vector2 ChildrenPivot = Vector2.zero;
    
    /// <summary>
    /// Copies of the public fields as last applied; Update compares the two sets to decide whether
    /// to recompute.
    /// </summary>
    XGravity _xGravity;
    YGravity _yGravity;
    Vector2  _position;

    bool _useRenderer = false;
    bool _useDelayedRenderer = false;
    bool _useDynamicParent = false;
    bool _useLocalSystem = false;

    bool _useCustomSize = false;
    Vector2 _customSize = Vector2.zero;
    Vector2 _customPivot = Vector2.zero;
    bool _useCameraWidth = false;
    bool _useCameraHeight = false;
    bool _affectChildren = false;
    Vector2 _childrenPivot = Vector2.zero;

    /// <summary>
    /// Size and pivot as last measured; they keep their old values when neither a renderer nor a
    /// custom size supplies new ones.
    /// </summary>
    Vector2 _size = Vector2.zero;
    Vector2 _pivot = Vector2.zero;

    Transform _transform = null;

    /// <summary>
    /// Starts at zero, so a parent already at the origin does not trigger a recompute on the first
    /// frame.
    /// </summary>
    Vector3 _previousParentPosition = Vector3.zero;

    void Start()
    {
        _transform = this.gameObject.transform;
        // Copied only here, so turning UseDelayedRenderer or UseDynamicParent on after Start has
        // no effect.
        _useDelayedRenderer = UseDelayedRenderer;
        _useDynamicParent = UseDynamicParent;
        UpdateValues();
    }

    void Update()
    {
        if (ValuesChanged())
        {
            UpdateValues();
        }

        if (_useDelayedRenderer)
        {
            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            if (renderer != null && renderer.sprite != null)
            {
                // Setting the public flag makes ValuesChanged true on the next frame, which then
                // measures the sprite and repositions.
                UseRenderer = true;
                _useDelayedRenderer = false;
                UseDelayedRenderer = false;
            }
        }

        if (_useDynamicParent)
        {
            Transform parent = _transform.parent;
            // A moved parent carries this object with it; recomputing re-applies the anchored
            // position.
            if (parent != null && parent.position != _previousParentPosition)
            {
                UpdateValues();
                _previousParentPosition = parent.position;
            }
        }

        // Children are shifted only when a size is known; turning the flag off shifts them back by
        // the same amount, and a new pivot first takes the old pivot's shift back.
        if (_affectChildren != AffectChildren)
        {
            // Enabling is refused while no size is known, and the public flag is reset to match.
            _affectChildren = (_useRenderer || _useCustomSize) && AffectChildren;
            AffectChildren = _affectChildren;
            DoAffectChildren();
        }
        if (_childrenPivot != ChildrenPivot)
        {
            if (_affectChildren)
            {
                _affectChildren = false;
                DoAffectChildren();
                _affectChildren = true;
            }
            _childrenPivot = ChildrenPivot;
            if (_affectChildren)
            {
                DoAffectChildren();
            }
        }
    }

    /// <summary>
    /// ChildrenPivot, AffectChildren and the delayed and dynamic flags are not compared here;
    /// Update handles them separately.
    /// </summary>
    bool ValuesChanged()
    {
        return
            _xGravity != GravityX ||
            _yGravity != GravityY ||
            _position != Position ||
            _useRenderer != UseRenderer ||
            _useCustomSize != UseCustomSize ||
            _customSize != CustomSize ||
            _customPivot != CustomPivot ||
            _useCameraHeight != UseCameraHeight ||
            _useCameraWidth != UseCameraWidth ||
            _useLocalSystem != UseLocalSystem;
    }

    void UpdateValues()
    {
        _xGravity = GravityX;
        _yGravity = GravityY;
        _position = Position;

        _useRenderer = UseRenderer;
        if (_useRenderer)
        {
            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            if (renderer != null && renderer.sprite != null)
            {
                _size = renderer.sprite.bounds.size;
                // A renderer-measured size always uses a centred pivot, whatever pivot the sprite
                // itself has.
                _pivot = new Vector2(0.5f, 0.5f);
            }
            else
            {
                Debug.Log("Disabling \"useRenderer\", because no SpriteRenderer found");
                _useRenderer = false;
                // Clearing both copies keeps ValuesChanged from retrying every frame.
                UseRenderer = false;
            }
        }

        // A renderer-measured size wins, so UseCustomSize is switched off while UseRenderer holds.
        _useCustomSize = !_useRenderer && UseCustomSize;
        UseCustomSize = _useCustomSize;
        _customSize = CustomSize;
        _customPivot = CustomPivot;
        _useCameraHeight = UseCameraHeight;
        _useCameraWidth = UseCameraWidth;

        if (_useCustomSize)
        {
            // Camera sizes cover the full view: orthographicSize 5 and aspect 1.5 give 15 by 10.
            float customSizeX = _useCameraWidth ? 2 * Camera.main.orthographicSize * Camera.main.aspect : _customSize.x;
            float customSizeY = _useCameraHeight ? 2 * Camera.main.orthographicSize                      : _customSize.y;
            _size = new Vector2(customSizeX, customSizeY);
            _pivot = _customPivot;
        }

        _useLocalSystem = UseLocalSystem;
        if (_useLocalSystem)
        {
            // Assigning the Vector2 result sets z to 0, in both branches.
            _transform.localPosition = CalculatePosition();
        }
        else
        {
            _transform.position = CalculatePosition();
        }
    }

    Vector2 CalculatePosition()
    {
        // Anchors are measured from the origin, not from the camera's position: Left with
        // orthographicSize 5 and aspect 1.5 gives x = -7.5. A known size then shifts the object by
        // the gap between its pivot and the gravity pivot, scaled by that size.
        Vector2 localPos = new Vector2(XGravityValue(), YGravityValue());
        if (UseRenderer || _useCustomSize)
        {
            Vector2 gravityPivot = new Vector2(XGravityPivot(), YGravityPivot());
            Vector2 pivotOffset = _pivot - gravityPivot;
            localPos += MathHelpers.Multiply(pivotOffset, _size);
        }
        return (localPos + QualitySetter.ApplyQuality(_position));
    }

    void DoAffectChildren()
    {
        // Enumerating a Transform visits only direct children; each moves in world space, forward
        // when enabling and back by the same amount when disabling.
        foreach (Transform child in _transform)
        {
            if (_useRenderer || _useCustomSize)
                child.position += (_affectChildren ? 1 : -1)* MathHelpers.V2ToV3(MathHelpers.Multiply(_childrenPivot, _size), 0);
        }
    }

    /// <summary>
    /// Fraction of the size at which each gravity sits: 0 for the low edge, 0.5 for the centre, 1
    /// for the high edge; the trailing return is reached only for values outside the enum.
    /// </summary>
    float XGravityPivot()
    {
        switch (GravityX)
        {
            case XGravity.Left:
                return 0;

            case XGravity.Middle:
                return 0.5f;

            case XGravity.Right:
                return 1;
        }
        return 0.5f;
    }

    float YGravityPivot()
    {
        switch (GravityY)
        {
            case YGravity.Bottom:
                return 0;

            case YGravity.Center:
                return 0.5f;

            case YGravity.Top:
                return 1;
        }
        return 0.5f;
    }

    /// <summary>
    /// Half the visible width, since orthographicSize is half the view height.
    /// </summary>
    float XGravityValue()
    {
        float sizeX = Camera.main.orthographicSize * Camera.main.aspect;

        switch (GravityX)
        {
            case XGravity.Left:
                return -sizeX;

            case XGravity.Middle:
                return 0;

            case XGravity.Right:
                return sizeX;
        }
        return 0;
    }

    float YGravityValue()
    {
        switch (GravityY)
        {
            case YGravity.Bottom:
                return -Camera.main.orthographicSize;

            case YGravity.Center:
                return 0;

            case YGravity.Top:
                return Camera.main.orthographicSize;
        }
        return 0;
    }

}
