/*
 * Shows a row of dot sprites that marks progress through a sequence, anchored near the top of the
 * screen through a RelativePosition. Init builds the dots, and MarkCurrent and MarkCompleted
 * restyle a single dot. Hide and Show fade the alpha of all dots, and Hide(true) blocks every
 * later Show.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class ProgressIndicator : MonoBehaviour
{
  public Sprite Dot0, Dot1, Dot2;
  List<SpriteRenderer> dots = new List<SpriteRenderer>();
  List<Transform> ts = new List<Transform> ();
  Transform cachedTransform;
  RelativePosition rp;
  /// <summary>
  /// Spacing between dots; InitRP doubles it on iPhone, and AddPoint scales it with ApplyQuality.
  /// </summary>
  float d = 0.46F;

  bool canBeShown = true;
  public void Init (int countOfDots)
  {	
    cachedTransform = transform;
    InitRP ();

    for (int i = 0; i < countOfDots; ++i) {
      AddPoint ();
    }
	}

  public void Clear() {
    foreach (Transform item in ts) {
      Destroy(item.gameObject);
    }
    dots.Clear();
    ts.Clear ();
  }

  public void Reinit(int countOfDots) {
    Clear ();
    Init (countOfDots);
  }

  void InitRP() {
    // Reuses an existing RelativePosition so that Reinit does not add a second one.
    rp = gameObject.GetComponent<RelativePosition> ();
    if (rp == null) {
      rp = gameObject.AddComponent<RelativePosition> ();
    }
    rp.GravityY = RelativePosition.YGravity.Top;

    if (QualitySetter.Is_iPhone()) {
      d = 0.92F;
      rp.GravityX = RelativePosition.XGravity.Middle;
      if (QualitySetter.iPhone5 ()) {
	      rp.Position = new Vector2 (1.5F * d, 0.11F);
      } else {
        rp.Position = new Vector2 (1.5F * d, -1.67F);
      }
    } else {
        rp.GravityX = RelativePosition.XGravity.Right;
        rp.Position = new Vector2 (-0.88f, -1.36F);
    }
  }

  void AddPoint() {
    Vector3 t = cachedTransform.position;
    // The first dot sits at this object's position and each further dot one spacing to the left of
    // the previous one, so the row grows leftwards.
    if (dots.Count != 0) {
      t = ts[ts.Count - 1].position - new Vector3 (QualitySetter.ApplyQuality(d), 0, 0);
    }

      
    GameObject obj = new GameObject("dot #" + (dots.Count + 1));
    obj.layer = gameObject.layer;

    Transform tr = obj.transform;
    tr.parent = cachedTransform;
    tr.position = t;

    if (QualitySetter.Is_iPhone()) {
      tr.localScale = new Vector3(0.6F, 0.6F, 1);
    }

    ts.Add (tr);

    SpriteRenderer sp = obj.AddComponent<SpriteRenderer> ();
    sp.sprite = Dot0;
    sp.color = new Color (32.0F / 255, 53.0F / 255, 84.0F / 255);
    sp.sortingLayerName = "Controls";

    dots.Add (sp);
  }

  public void MarkCurrent(int i) {
    // Indices count from the end of the list: with three dots, i = 0 maps to dots[2], the
    // leftmost, so i runs left to right; an i of Count or more throws.
    dots [dots.Count - i - 1].color = new Color (251.0F / 255, 1, 146.0F / 255, 1);
    dots [dots.Count - i - 1].sprite = Dot1;
  }

  public void MarkCompleted(int i) {
    dots [dots.Count - i - 1].color = Color.white;
    dots [dots.Count - i - 1].sprite = Dot2;
  }

  public void Hide(bool forever = false) {
    if (forever) {
      canBeShown = false;
    }
    {
      foreach (SpriteRenderer item in dots) {
        // Running tweens on the dot are killed first so that a quick Hide and Show do not fight
        // over its colour.
        Go.killAllTweensWithTarget (item);
        Go.to (item, 0.4F,
          new GoTweenConfig()
          .colorProp("color", new Color(item.color.r, item.color.g, item.color.b, 0), false)
          .setEaseType(GoEaseType.QuadInOut)
        );
      }
    }
  }

  public void Show() {
    if (!canBeShown) {
      return;
    }
    {
      foreach (SpriteRenderer item in dots) {
        Go.killAllTweensWithTarget (item);
        Go.to (item, 0.4F,
          new GoTweenConfig()
          .colorProp("color", new Color(item.color.r, item.color.g, item.color.b, 1), false)
          .setEaseType(GoEaseType.QuadInOut)
        );
      }
    }
  }	
}
