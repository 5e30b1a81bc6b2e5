/*
 * Fades one object between a normal and a light look with HOTween tweens. Drop-down buttons tint
 * between white and blue and copy the result into KitsuneButton.NormalColor. Objects with a light
 * sprite get an inactive child "Helper" renderer, one sorting order below, which is cross-faded
 * against the main renderer. Other objects fade through Opacity, which either scales particle
 * emission or sets the sprite alpha down the hierarchy. Init must have created the helper before
 * the light-sprite branches run; Repaint calls it lazily when needed. RepaintingController sends
 * each call to every instance.
 */
using UnityEngine;

using Holoville.HOTween;

public class RepaintedChild : MonoBehaviour
{
	/// <summary>
	/// RepaintNormal and RepaintLight act only when this is set; ForceRepaint acts only when it is
	/// not.
	/// </summary>
	public bool IsNotGalleryObject;
	public bool IsDropDownButton;
	public int FogNumber;
	
	private float _opacity = 1;
	
	private GameObject _helper;
	
	public Sprite LightSprite;
	private Color BLUE_COLOR = new Color((110f / 255), (137f / 255), (178f / 255), 1);
	
	public string LightSpriteName = string.Empty;
	
	/// <summary>
	/// -1 means no particle rate was recorded, so Opacity sets sprite alpha instead.
	/// </summary>
	private float _startEmissionRate = -1;
	/// <summary>
	/// Tweened by name as "Opacity"; with a recorded rate of 20, an opacity of 0.5 sets emission to
	/// 10.
	/// </summary>
	public float Opacity 
	{
		get
		{
			return _opacity;
		}
		set
		{
			_opacity = value;
			
			if (_startEmissionRate >= 0)
			{
				ParticleSystem ps = GetComponent<ParticleSystem>();
				if (ps != null)
				{
					ps.emissionRate = _opacity * _startEmissionRate;
				}
				
			} else
			{
				SetOpacityRecursivelyForObject(gameObject, _opacity);
			}
			
		}
	}
	
	private void SetOpacityRecursivelyForObject(GameObject o, float opacity)
	{
		var renderer = o.GetComponent<SpriteRenderer>();
		if (renderer != null)
		{
			// Only alpha changes; the renderer's RGB is kept.
			renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, opacity);
		}
		
		for (int i = 0; i < o.transform.childCount; i++)
		{
			GameObject g = o.transform.GetChild(i).gameObject;
			SetOpacityRecursivelyForObject(g, opacity);
		}
	}
	
	void Start()
	{
		Init();
	}
	
	public void Init()
	{
		if (IsDropDownButton)
		{
			return;
		}

		// An assigned LightSprite wins; the pool is only looked up by name when none is assigned.
		if (LightSprite != null || LightSpriteName.Length > 0)
		{
			if (_helper == null)
			{
				if (LightSprite == null) 
				{
					LightSprite = TPSpritePool.Instance[LightSpriteName];
				}

				_helper = new GameObject("Helper");
				_helper.SetActive(false);
				_helper.layer = gameObject.layer;
				var r = _helper.AddComponent<SpriteRenderer>();
				r.sprite = LightSprite;
				// Needs a SpriteRenderer on this object; the helper draws just below it and starts
				// fully transparent.
				r.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder - 1;
				r.color = new Color(r.color.r, r.color.g, r.color.b, 0);
				// Zero local offset and identity rotation make the helper sit on and follow this
				// object.
				_helper.transform.parent = gameObject.transform;
				_helper.transform.localPosition = new Vector3(0f, 0f, 0f);
				_helper.transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);	
			}
		} else
		{
			ParticleSystem ps = GetComponent<ParticleSystem>();
			// Only the first call records the rate: a later one would take a rate already scaled
			// by Opacity.
			if (ps != null && _startEmissionRate < 0)
			{
				_startEmissionRate = ps.emissionRate;
			}
		}
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	/// <summary>
	/// Swaps the sprite at once, with no fade.
	/// </summary>
	public void ForceRepaint()
	{
		if (IsNotGalleryObject || IsDropDownButton)
		{
			return;
		}
		
		var r = GetComponent<SpriteRenderer>();
		if (r != null)
		{
			r.sprite = LightSprite;
		}
	}
	
	public void RepaintNormal()
	{
		if (!IsNotGalleryObject)
		{
			return;
		}
		
		float duration = 1f;
		if (IsDropDownButton)
		{
			var r = gameObject.GetComponent<SpriteRenderer>();
			var c = Color.white;
			c.a = 1f;
			HOTween.To(r, duration, new TweenParms().Prop("color", c).Ease(EaseType.Linear).OnComplete(SetToNormalButtonDefaultColor));
		} else if (LightSprite != null)
		{
			var r = _helper.GetComponent<SpriteRenderer>();
			_helper.SetActive(true);
			// Earlier tweens on the same renderer are killed so opposite fades do not overlap.
			var ts = HOTween.GetTweenersByTarget(r, true);
			ts.ForEach(tw => tw.Kill());
			HOTween.To(r, duration, new TweenParms().Prop("color", new Color(r.color.r, r.color.g, r.color.b, 0)).Ease(EaseType.Linear));
		
			var spriteRenderer = GetComponent<SpriteRenderer>();

			if (spriteRenderer != null)
			{
				var ts1 = HOTween.GetTweenersByTarget(spriteRenderer, true);
				ts1.ForEach(tw => tw.Kill());

				HOTween.To(spriteRenderer, duration, new TweenParms().Prop("color", new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1)).Ease(EaseType.Linear));
			}
		} else {
			// Without a light sprite, any FogAnimator animation runs and Opacity fades back to 1.
			var fogAnimator = gameObject.GetComponent<FogAnimator>();
			if (fogAnimator != null)
			{
				fogAnimator.RunAnimation();
			}
			
			var ts1 = HOTween.GetTweenersByTarget(this, true);
			ts1.ForEach(tw => tw.Kill());
			
			HOTween.To(this, duration, new TweenParms().Prop("Opacity", 1f).Ease(EaseType.Linear));
		}
	}
	
	public void RepaintLight()
	{
		if (!IsNotGalleryObject)
		{
			return;
		}
		
		float duration = 1f;
		if (IsDropDownButton)
		{
			var r = gameObject.GetComponent<SpriteRenderer>();
			var c = BLUE_COLOR;
			c.a = 1f;
			HOTween.To(r, duration, new TweenParms().Prop("color", c).Ease(EaseType.Linear).OnComplete(SetToNormalButtonNewColor));
		} else if (LightSprite != null)
		{
			var r = _helper.GetComponent<SpriteRenderer>();
			_helper.SetActive(true);
			var ts = HOTween.GetTweenersByTarget(r, true);
			ts.ForEach(tw => tw.Kill());
			HOTween.To(r, duration, new TweenParms().Prop("color", new Color(r.color.r, r.color.g, r.color.b, 1)).Ease(EaseType.Linear));
		
			var spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				var ts1 = HOTween.GetTweenersByTarget(spriteRenderer, true);
				ts1.ForEach(tw => tw.Kill());
				
				HOTween.To(spriteRenderer, duration, new TweenParms().Prop("color", new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0)).Ease(EaseType.Linear));
			}
		} else {
			var ts1 = HOTween.GetTweenersByTarget(this, true);
			ts1.ForEach(tw => tw.Kill());
			
			HOTween.To(this, duration, new TweenParms().Prop("Opacity", 0f).Ease(EaseType.Linear));
		}		
	}
	
	/// <summary>
	/// The returned value is always the 5-second duration, even when the fog branch tweens for
	/// maxDelay instead.
	/// </summary>
	public float Repaint()
	{
		var duration = 5f;
		if (IsDropDownButton)
		{
			var r = gameObject.GetComponent<SpriteRenderer>();
			var c = BLUE_COLOR;
			
			// The current alpha is kept, so only the hue changes.
			c.a = r.color.a;
			HOTween.To(r, duration, new TweenParms().Prop("color", c).Ease(EaseType.Linear).OnComplete(SetToNormalButtonNewColor));
		} else 
		{
			// Init does not create a helper when there is no light sprite, so _helper can stay
			// null here and the branch below is then skipped.
			if (_helper == null)
			{
				Init();
			}
			
			if (LightSprite != null)
			{
				var sp = _helper.GetComponent<SpriteRenderer>();
				_helper.SetActive(true);
				// The helper is forced to alpha 0 and the main renderer fades to 0 over the same 5
				// seconds, giving a cross-fade that ends in OnRepaintingComplete.
				sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, 0);
				HOTween.To(sp, duration, new TweenParms().Prop("color", new Color(sp.color.r, sp.color.g, sp.color.b, 1)).Ease(EaseType.Linear));
				
				var r = GetComponent<SpriteRenderer>();
				
				if (r != null)
				{
					HOTween.To(r, duration, new TweenParms().Prop("color", new Color(r.color.r, r.color.g, r.color.b, 0)).Ease(EaseType.Linear).OnComplete(OnRepaintingComplete));
				}
			} else {
				var fogAnimator = gameObject.GetComponent<FogAnimator>();
				if (fogAnimator != null)
				{
					// An even FogNumber, e.g. 4, passes true and an odd one, e.g. 3, passes false.
					var maxDelay = fogAnimator.RunCongratAnimation(FogNumber % 2 == 0);
					HOTween.To(this, maxDelay, new TweenParms().Prop("Opacity", 1f).Ease(EaseType.Linear).OnComplete(OnRepaintingComplete));
				} else
				{
					HOTween.To(this, duration, new TweenParms().Prop("Opacity", 0f).Ease(EaseType.Linear));
				}

			}
			
		}
		
		return duration;
	}
	
	private void OnRepaintingComplete()
	{
		// Once the game is completed, the clouds are removed and Opacity fades to 0 over 4 seconds
		// after a 1-second delay.
		if (IsNotGalleryObject && Singleton<MenuData>.Instance.IsGameCompleted)
		{
			var fogAnimator = gameObject.GetComponent<FogAnimator>();
			if (fogAnimator != null)
			{
				fogAnimator.RemoveClouds();
				HOTween.To(this, 4f, new TweenParms().Delay(1f).Prop("Opacity", 0f).Ease(EaseType.Linear));
			}
		} else if (!IsNotGalleryObject)
		{
			// After the cross-fade a gallery object's light sprite becomes its main sprite at full
			// alpha and the helper is no longer needed. Other objects keep the helper, which
			// RepaintNormal and RepaintLight fade.
			var sp = GetComponent<SpriteRenderer>();
			sp.sprite = LightSprite;
			sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, 1);
			
			Destroy(_helper);
			_helper = null;
		}
	}
	
	void SetToNormalButtonDefaultColor()
	{
		var color = Color.white;
		// The alpha is copied from the renderer so the button's normal color matches what the
		// tween left.
		color.a = GetComponent<SpriteRenderer>().color.a;
		
		var button = GetComponent<KitsuneButton>();
		
		if (button != null)
		{	
			button.NormalColor = color;	
		}
	}
	
	void SetToNormalButtonNewColor()
	{
		var color = BLUE_COLOR;
		color.a = GetComponent<SpriteRenderer>().color.a;
		
		var button = GetComponent<KitsuneButton>();
		
		if (button != null)
		{	
			button.NormalColor = color;				
		}
	}
}
