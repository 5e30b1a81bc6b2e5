/*
 * Represents one comic panel as three stacked sprites at a single position: a blurred cover on top
 * and two frames below it. HideBlured fades the cover out, and when that fade completes
 * StartFramesAnimation starts flipping between the two frames every 0.1 s. StopFramesAnimation
 * kills these tweens, HideAnimated fades out whichever layer is showing, and Destroy removes the
 * sprite objects.
 */
using UnityEngine;
using Holoville.HOTween;

public class ComicsPart
{
  private Vector3 _position;
  public Vector3 ContentSize;


  private readonly GameObject _bluredObject;
  private readonly GameObject _card1Object;
  private readonly GameObject _card2Object;

  /// <summary>
  /// Creates the three sprite objects under parent and on its layer; sorting orders 3, 2 and 1 keep
  /// the cover above frame 1 above frame 2, and both frames start disabled.
  /// </summary>
  public ComicsPart(int type, Sprite blured, Sprite cadr1, Sprite cadr2, Transform parent = null)
  {
    _bluredObject = new GameObject("Blured_" + type);
    _bluredObject.transform.parent = parent;
    _bluredObject.isStatic = true;
    _bluredObject.layer = parent.gameObject.layer;

    var bluredSR = _bluredObject.AddComponent<SpriteRenderer>();
    bluredSR.sortingLayerName = "Controls";
    bluredSR.sprite = blured;
    bluredSR.sortingOrder = 3;


    _card1Object = new GameObject("Cadr1_" + type);
    _card1Object.transform.parent = parent;
    _card1Object.isStatic = true;
    _card1Object.layer = parent.gameObject.layer;

    var card1SR = _card1Object.AddComponent<SpriteRenderer>();
    card1SR.sortingLayerName = "Controls";
    card1SR.sprite = cadr1;
    card1SR.sortingOrder = 2;
    card1SR.enabled = false;

    _card2Object = new GameObject("Cadr2_" + type);
    _card2Object.transform.parent = parent;
    _card2Object.isStatic = true;
    _card2Object.layer = parent.gameObject.layer;

    var card2SR = _card2Object.AddComponent<SpriteRenderer>();
    card2SR.sortingLayerName = "Controls";
    card2SR.sprite = cadr2;
    card2SR.sortingOrder = 1;
    card2SR.enabled = false;


    // Panel size comes from the blurred sprite's bounds, and the controller uses it for layout.
    ContentSize = bluredSR.bounds.size;
  }

  public Vector3 Position
  {
    get
    {
      return _position;
    }
    // Moves all three layers to the same point so they stay stacked.
    set
    {
      _position = value;
      _bluredObject.transform.position = _position;
      _card1Object.transform.position = _position;
      _card2Object.transform.position = _position;
    }
  }

  public void HideBlured()
  {
    var bluredSR = _bluredObject.GetComponent<SpriteRenderer>();

    HOTween.To(bluredSR, 0.4f, new TweenParms()
    .Prop("color", new Color(bluredSR.color.r, bluredSR.color.g, bluredSR.color.b, 0))
                               .Ease(EaseType.EaseOutQuint)
    .OnComplete(StartFramesAnimation)
    );

    // Frame 1 is enabled at once so it shows through while the cover fades.
    var card1SR = _card1Object.GetComponent<SpriteRenderer>();
    card1SR.enabled = true;
  }

  /// <summary>
  /// Tween target with no state: tweening it to 1 over 0.1 s only acts as a timer whose OnComplete
  /// triggers the next frame flip.
  /// </summary>
  public int fakeVeriable
  {
    get
    {
      return 0;
    }
    set
    {
      // do nothing really
    }
  }

  public void StartFramesAnimation()
  {
    var bluredSR = _bluredObject.GetComponent<SpriteRenderer>();
    bluredSR.enabled = false;
    HOTween.To(this, 0.1f, new TweenParms().Prop("fakeVeriable", 1)
    .Ease(EaseType.Linear)
    .OnComplete(continueFramesAnimation)
    );
  }

  private void continueFramesAnimation()
  {
    var card1SR = _card1Object.GetComponent<SpriteRenderer>();
    var card2SR = _card2Object.GetComponent<SpriteRenderer>();

    // Frame 1 starts enabled and frame 2 disabled, so toggling both swaps the visible frame on
    // each tick.
    card1SR.enabled = !card1SR.enabled;
    card2SR.enabled = !card2SR.enabled;

    HOTween.To(this, 0.1f, new TweenParms().Prop("fakeVeriable", 1)
    .Ease(EaseType.Linear)
    .OnComplete(continueFramesAnimation)
    );
  }

  public void Destroy()
  {
    StopFramesAnimation();
    Object.Destroy(_bluredObject);
    Object.Destroy(_card1Object);
    Object.Destroy(_card2Object);
  }

  /// <summary>
  /// Kills the frame-timer tweens targeting this part and any running cover fade.
  /// </summary>
  public void StopFramesAnimation() {
    HOTween.Kill(this);
    HOTween.Kill(_bluredObject.GetComponent<SpriteRenderer>());
  }

  public void HideAnimated() {
    StopFramesAnimation();

    var bluredSR = _bluredObject.GetComponent<SpriteRenderer>();
    var card1SR = _card1Object.GetComponent<SpriteRenderer>();
    var card2SR = _card2Object.GetComponent<SpriteRenderer>();

    SpriteRenderer objToAnimate;

    // Picks the layer actually on screen: the cover while it is enabled and mostly opaque,
    // otherwise the enabled frame. If the cover is mid-fade at alpha 0.5, frame 1 is already
    // enabled, so frame 1 is faded and the cover is hidden.
    if (bluredSR.enabled && bluredSR.color.a > 0.75f) {
      objToAnimate = bluredSR;
      card1SR.enabled = card2SR.enabled = false;
    }
    else if (card1SR.enabled) {
      objToAnimate = card1SR;
      bluredSR.enabled = card2SR.enabled = false;
    }
    else {
      objToAnimate = card2SR;
      bluredSR.enabled = card1SR.enabled = false;
    }

    HOTween.To(objToAnimate,
      0.9f,
      new TweenParms()
      .Ease(EaseType.EaseOutQuart)
      .Prop("color", new Color(objToAnimate.color.r, objToAnimate.color.g, objToAnimate.color.b, 0))
    );
  }
}
