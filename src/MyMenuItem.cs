using System;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// A sprite button of the game scene (Next, Prev). It starts hidden, fades in on ShowButton and
/// out on HideButton. A touch on its sprite while it is shown and not disabled is a click.
/// </summary>
public class MyMenuItem : MonoBehaviour
{
    private const float kAnimationDuration = 0.3f;

    public EventHandler Event_ButtonShowed;
    public EventHandler Event_OnClicked;

    public bool Disabled;

    private SpriteRenderer _renderer;

    public bool IsButtonShowed { get; private set; }

    private void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
        _renderer.color = WithAlpha(0f);
    }

    private void OnEnable()
    {
        EasyTouch.On_TouchStart += On_TouchStart;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
    }

    /// <summary>
    /// Showing also enables the button again; Event_ButtonShowed comes when the fade-in ends.
    /// </summary>
    public void ShowButton()
    {
        Disabled = false;
        IsButtonShowed = true;
        HOTween.Kill(_renderer);
        HOTween.To(_renderer, kAnimationDuration, new TweenParms()
            .Prop("color", WithAlpha(1f))
            .Ease(EaseType.Linear)
            .OnComplete(() =>
            {
                if (Event_ButtonShowed != null)
                {
                    Event_ButtonShowed(this, null);
                }
            }));
    }

    public void HideButton()
    {
        IsButtonShowed = false;
        HOTween.Kill(_renderer);
        HOTween.To(_renderer, kAnimationDuration, new TweenParms().Prop("color", WithAlpha(0f)).Ease(EaseType.Linear));
    }

    private void On_TouchStart(Gesture g)
    {
        if (!IsButtonShowed || Disabled)
        {
            return;
        }

        // The touch is tested in the sprite's plane.
        Vector2 point = g.GetTouchToWordlPoint(0f);
        if (_renderer.bounds.Contains(point) && Event_OnClicked != null)
        {
            Event_OnClicked(this, null);
        }
    }

    private Color WithAlpha(float a)
    {
        Color c = _renderer.color;
        c.a = a;
        return c;
    }
}
