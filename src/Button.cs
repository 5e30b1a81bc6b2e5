using UnityEngine;

/// <summary>
/// A sprite button. A touch that starts on its visible sprite presses it (active sprite and
/// colour); lifting the finger brings back the normal look, and clicks the button when the finger
/// is still on the sprite. Touches are hit-tested through RenderCamera, or the main camera when
/// none is set.
/// </summary>
public class Button : MonoBehaviour
{
    public delegate void OnButtonClickedDelegate(Button button);
    public event OnButtonClickedDelegate OnButtonClicked;

    public Camera RenderCamera;
    public Sprite ActiveSprite;
    /// <summary>
    /// Applied only when the button is pressed or released, so tweens of the renderer's colour are
    /// not undone meanwhile.
    /// </summary>
    public Color NormalColor = Color.white;
    public Color ActiveColor = Color.white;

    private Sprite _normalSprite;
    private SpriteRenderer _spriteRenderer;
    private bool _isPressed;

    public Sprite NormalSprite
    {
        get { return _normalSprite; }
        set
        {
            _normalSprite = value;
            if (!_isPressed)
            {
                Renderer.sprite = value;
            }
        }
    }

    private SpriteRenderer Renderer
    {
        get
        {
            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }
            return _spriteRenderer;
        }
    }

    void OnEnable()
    {
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchUp += On_TouchUp;
    }

    void OnDisable()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    private void On_TouchStart(Gesture gesture)
    {
        if (IsHit(gesture))
        {
            _isPressed = true;
            Renderer.sprite = ActiveSprite;
            Renderer.color = ActiveColor;
        }
    }

    private void On_TouchUp(Gesture gesture)
    {
        if (!_isPressed)
        {
            return;
        }
        _isPressed = false;
        Renderer.sprite = _normalSprite;
        Renderer.color = NormalColor;

        if (IsHit(gesture))
        {
            Click();
        }
    }

    protected virtual void Click()
    {
        if (OnButtonClicked != null)
        {
            OnButtonClicked(this);
        }
    }

    /// <summary>
    /// A sprite that is switched off or fully transparent cannot be hit.
    /// </summary>
    private bool IsHit(Gesture gesture)
    {
        if (!Renderer.enabled || Renderer.color.a <= 0f)
        {
            return false;
        }
        Camera renderCamera = RenderCamera != null ? RenderCamera : Camera.main;
        Vector3 point = renderCamera.ScreenToWorldPoint(gesture.position);
        Bounds bounds = Renderer.bounds;
        return bounds.Contains(new Vector3(point.x, point.y, bounds.center.z));
    }
}
