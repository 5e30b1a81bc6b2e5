/*
 * Drives one sprite of a frame-by-frame animation from a JSON object keyed by frame number. The
 * constructor makes a hidden child GameObject with a SpriteRenderer under the given parent.
 * Setting CurrentFrameNumber looks up that frame's entry and applies its visibility, position and
 * opacity, or hides the sprite for negative numbers. The alpha shown is the per-frame opacity
 * times the overall Opacity, so either can change without losing the other.
 */
using UnityEngine;

public class Frame
{
	private JSONObject _animation;
	private GameObject _frame;
	private SpriteRenderer _renderer;

	private float _opacity = 1.0f;
    private int _currentFrameNumber;

	private float _currentOpacity = 1.0f;

    private string _sortingLayerName;
	private int _sortingOrder;

    /// <summary>
    /// The renderer starts disabled and is only turned on by a frame entry whose "visible" value is
    /// true.
    /// </summary>
    public Frame(Sprite sprite, JSONObject animation, Transform parent)
    {
        _animation = animation;

        _frame = new GameObject("Frame_" + sprite.name);
        _frame.transform.parent = parent;

        _renderer = _frame.AddComponent<SpriteRenderer>();
        _renderer.sprite = sprite;

        _renderer.enabled = false;
    }

    public float Opacity
    {
        set
        {
            _opacity = value;
            // Re-applies the stored per-frame opacity so the new multiplier reaches the renderer
            // at once; for example, frame opacity 0.5 with Opacity 0.4 gives alpha 0.2.
            CurrentOpacity = _currentOpacity;

        }
        get { return _opacity; }
    }

    private float CurrentOpacity
    {
        set
        {
            _currentOpacity = value;
            // Only alpha changes; the renderer's current RGB is kept.
            _renderer.color = new Color(_renderer.color.r, _renderer.color.g, _renderer.color.b, _currentOpacity * Opacity);
        }   

        get { return _currentOpacity; }
    }

    public int CurrentFrameNumber
    {
        set
        {
            _currentFrameNumber = value;

            // A frame entry that lacks a key leaves that property as the previous frame set it, so
            // values carry over between frames.
            if (_currentFrameNumber >= 0)
            {
                SetVisibilityInFrame(_currentFrameNumber);
                SetPositionInFrame(_currentFrameNumber);
                SetOpacityInFrame(_currentFrameNumber);
            }
            else
            {
                _renderer.enabled = false;
            }
            
        }

        get { return _currentFrameNumber; }
    }

    public string SortingLayerName
    {
        set
        {
            _sortingLayerName = value;
            _renderer.sortingLayerName = _sortingLayerName;
        }

        get { return _sortingLayerName; }
    }

    public int SortingOrder
    {
        set
        {
            _sortingOrder = value;
            _renderer.sortingOrder = _sortingOrder;
        }

        get { return _sortingOrder; }
    }

    private void SetPositionInFrame(int frameNumber)
    {
        if (_animation[frameNumber.ToString()] != null
            && _animation[frameNumber.ToString()]["position"] != null)
        {
            // Frame entries are looked up by the number as a string; frame 3 reads
            // _animation["3"].
            var position = new Vector3(_animation[frameNumber.ToString()]["position"]["x"].n, _animation[frameNumber.ToString()]["position"]["y"].n, 0);

            // Half the rendered bounds is added in x and y. Off iPad, the stored point is first
            // scaled by 0.7; for example, (10, 4) becomes (7, 2.8) before the offset.
            if (QualitySetter.iPad())
            {
                _frame.transform.localPosition = QualitySetter.ApplyQuality(position)
                    + new Vector3(_renderer.bounds.size.x/2, _renderer.bounds.size.y/2, 0);
            }
            else
            {
                _frame.transform.localPosition = position * 0.7f + new Vector3(_renderer.bounds.size.x / 2, _renderer.bounds.size.y / 2, 0);
            }
        } 
    }

    private void SetVisibilityInFrame(int frameNumber)
    {
        if (_animation[frameNumber.ToString()] != null
            && _animation[frameNumber.ToString()]["visible"] != null)
        {
            // The value is read with .b, as a boolean.
            var visible = _animation[frameNumber.ToString()]["visible"].b;

            _renderer.enabled = visible;
        }  
    }

    private void SetOpacityInFrame(int frameNumber)
    {
        if (_animation[frameNumber.ToString()] != null
            && _animation[frameNumber.ToString()]["opacity"] != null)
        {
            var opacity = _animation[frameNumber.ToString()]["opacity"].n;

            CurrentOpacity = opacity;
        } 
    }

}
