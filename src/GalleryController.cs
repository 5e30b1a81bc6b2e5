/*
 * Sets up a gallery scene of child sprites and monsters, and can switch it to its light look
 * through a repaint followed by effects and a congratulation screen. Initialize picks the light or
 * normal look from MenuData and calls OnAllSpritesLoaded, whose first pass loads each child's
 * sprite, subscribes to MonsterManager events and initializes the manager. RepaintGallery runs
 * that same method a second time in repainting mode, which hands light sprites to RepaintedChild
 * components and starts the repaint. The repaint then runs in order: lights, blinks, blurred
 * background, congratulation text, and after a delay a touch subscription that lets HideCongrat
 * fade it all out and re-enable monster showing.
 */
using System;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class GalleryController : MonoBehaviour
{
	public GalleryMonstersManager MonsterManager;
	public AudioClip GalleryBackSound, MainHappy, GalleryCrossFadeToLight;

	public GameObject LightPrefab;
	/// <summary>
	/// Raised once MonsterManager reports all monsters downloaded, with this controller as sender
	/// and null arguments.
	/// </summary>
	public EventHandler Event_InitializingFinished;
	/// <summary>
	/// True when the gallery shows its light sprites, whose names carry a "_1" suffix;
	/// RepaintGallery forces it on.
	/// </summary>
	private bool _isLightGallery;
	/// <summary>
	/// Set from outside; Initialize, OnTransitionToGalleryEnded and the repainted-monsters handler
	/// read it, while the repaint path itself does not.
	/// </summary>
	public bool IsRepaintingNeeded;
	/// <summary>
	/// Only the adult version sets this: its first repainting pass sets the flag without
	/// repainting, and a later pass then starts the repaint.
	/// </summary>
	private bool IsCongratSpritesDownloaded;

	/// <summary>
	/// Set only by RepaintGallery; it switches OnAllSpritesLoaded from first-time setup to the
	/// repainting pass.
	/// </summary>
	private bool _isRepaintingNeeded;

 
	private GameObject _lights, _blinks, _bluredBg, _congratText;
	void Start ()
	{
		// The clip is registered here so PlayTransitionSound can play it, and OnDestroy removes it
		// again.
		Singleton<AudioController>.Instance.AddAudioClip(GalleryCrossFadeToLight);
	}

	public void Initialize()
	{
		// Light only when the game is completed and no repaint is pending, e.g. completed with
		// IsRepaintingNeeded true still starts normal.
		_isLightGallery = Singleton<MenuData>.Instance.IsGameCompleted && !IsRepaintingNeeded;
		OnAllSpritesLoaded();
	}

	public void PlayTransitionSound()
	{
		Singleton<AudioController>.Instance.PlayAudioClip(GalleryCrossFadeToLight);
	}

	public void OnAllSpritesLoaded()
	{
		// Every direct child is visited; children without a SpriteRenderer get no sprite but may
		// still have a CameraChild initialized.
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject child = transform.GetChild(i).gameObject;
			if (!_isRepaintingNeeded)
			{
				// Scaling positions only on the first pass keeps the second, repainting pass from
				// scaling them twice.
				child.transform.localPosition = QualitySetter.ApplyQuality(child.transform.localPosition);
			}
			SpriteRenderer child_sp = child.GetComponent<SpriteRenderer>();
			if (_isRepaintingNeeded)
			{
				if (child_sp != null)
				{
					// A child named "tree" looks up "tree_1.png" in the light gallery and
					// "tree.png" otherwise.
					string name = child.name + (_isLightGallery ? "_1" : string.Empty);
					Sprite spr = Singleton<TPSpritePool>.Instance[name + ".png"];
					RepaintedChild rchild = child.GetComponent<RepaintedChild>();
					if (rchild != null)
					{
						// The sprite is handed to RepaintedChild rather than set on the renderer,
						// so the visible sprite is left to that component.
						rchild.LightSprite = spr;
					}
				}
			}
			else
			{
				if (child_sp != null)
				{
					string name = child.name + (_isLightGallery ? "_1" : string.Empty);
					Sprite spr = Singleton<TPSpritePool>.Instance[name + ".png"];
					child_sp.sprite = spr;
				}

				CameraChild cchild = child.GetComponent<CameraChild>();
				if (cchild != null)
				{
					cchild.Initialize();
				}
			}
		}


		if (_isRepaintingNeeded)
		{
			if (IsCongratSpritesDownloaded)
			{
				StartLightRepaintingGallery();
				
			}
			else
			{
				if (MonsterManager.IsAdultVersion)
				{
					IsCongratSpritesDownloaded = true;
				}
				else
				{
					StartLightRepaintingGallery();
				}
			}
			
		}
		else
		{
			// These handlers are added only on the first pass; the repainting pass skips this
			// branch, so they are not subscribed twice.
			MonsterManager.Event_AllNeededMonstersRepainted +=
				(s, e) =>
				{
					if (!IsRepaintingNeeded)
					{
						MonsterManager.EnableMonsterShowing();
					}
				};
			MonsterManager.Event_AllMonstersDownloaded +=
				(s,e) =>
				{
					if (Event_InitializingFinished != null)
					{
						Event_InitializingFinished(this, null);
					}
				};
				
				

			MonsterManager.Event_GameCompleted +=
				(s, e) =>
				{
					RepaintGallery();
					MonsterManager.DisableMonsterShowing();
				};
			MonsterManager.Event_ShouldShowBigMonster +=
				(s, e) =>
				{
					MonsterManager.DisableMonsterShowing();
				};
			// The light flag tells the manager which look to set its monsters up for.
			MonsterManager.Initialize(_isLightGallery);
		}
	}

	void StartLightRepaintingGallery()
	{
		// Monster showing stays disabled through the repaint and the congratulation screen until
		// DeleteCongrat enables it again.
		MonsterManager.DisableMonsterShowing();
		RepaintingController rc = GameObject.Find("RepaintingController").GetComponent<RepaintingController>();
		// Repaint returns how long the repaint lasts, which sets the first wait in
		// WaitForRepainting.
		float duration = rc.Repaint();

		if (_isLightGallery)
		{
			MonsterManager.HideMonsterHighlight();
			MonsterManager.DisableMonsterShowing();
		}
		Singleton<AudioController>.Instance.StopBackgroundMusic();

		StartCoroutine(WaitForRepainting(duration));
	}

	void Update()
	{
	}

	void OnDestroy()
	{
		// The clip is removed only while the audio singleton still exists.
		if (Singleton<AudioController>.Instance != null)
		{
			Singleton<AudioController>.Instance.RemoveClip(GalleryCrossFadeToLight);
		}
		
		  // Drops the touch handler in case the congratulation screen was never dismissed.
		  EasyTouch.On_TouchStart -= new EasyTouch.TouchStartHandler(On_TouchStart);
	}
	public void OnTransitionToGalleryEnded()
	{
		// Monsters animate only once the transition into the gallery has finished.
		MonsterManager.RunMonstersAnimation();

		if (_isLightGallery)
		{
			ShowBlinks();
		}

		if (Singleton<MenuData>.Instance.IsGameCompleted && !IsRepaintingNeeded)
		{
			Singleton<AudioController>.Instance.PlayBackgroundMusic(MainHappy);
		}
		else
		{
			Singleton<AudioController>.Instance.PlayBackgroundMusic(GalleryBackSound);
		}
		// Repaints on arrival when the boss is done and no level was just completed, unless the
		// gallery is already light. The repaint's happy music then replaces the music chosen above.
		if (!_isLightGallery && Singleton<MenuData>.Instance.IsBossCompleted() && Singleton<MenuData>.Instance.JustCompletedLevels().Count == 0)
		{
			RepaintGallery();
		}
		MonsterManager.UpdateMonsters();
	}

	public void OnTransitionFromGalleryStarted()
	{
		HideCongrat();
		MonsterManager.StopDefaultAnimation();
		Singleton<AudioController>.Instance.StopBackgroundMusic();
	}

	void RepaintGallery()
	{
		// Both flags are set before the second pass so OnAllSpritesLoaded takes its repainting
		// branch with "_1" sprite names.
		_isRepaintingNeeded = true;
		_isLightGallery = true;
		OnAllSpritesLoaded();
	}

	IEnumerator WaitForRepainting(float duration)
	{
		if (_isLightGallery)
		{
			// The light prefab appears only in the light gallery, and its particles are faded out
			// after the repaint.
			_lights = Instantiate(LightPrefab) as GameObject;
		}
		Singleton<AudioController>.Instance.PlayBackgroundMusic(MainHappy);
		// A repaint of 3 seconds waits 4 seconds in the light gallery and 3 otherwise.
		yield return new WaitForSeconds(duration + (_isLightGallery ? 1 : 0));
		for (int i = 0; i < _lights.transform.childCount; i++)
		{
			GameObject child = _lights.transform.GetChild(i).gameObject;
			ParticleSystem ps = child.GetComponent<ParticleSystem>();
			             
			// Each particle system's start color keeps its RGB and tweens to zero alpha over 2
			// seconds.
			HOTween.To(ps,2, new TweenParms().Prop("startColor", new Color(ps.startColor.r, ps.startColor.g, ps.startColor.b, 0)).Ease(EaseType.EaseInOutCubic));
		}
		
        ShowBlinks();
        
        // Matches the 2-second blink animation, so the blurred background follows once the blinks
        // settle.
        yield return new WaitForSeconds(2);
		
        OnLightScalingComplete();
	}

    
    private void ShowBlinks()
    {
        // A holder under this gallery for two fading sun-light sprites; the holder is given a
        // DestroyerChild and a camera stop.
        _blinks = new GameObject("Blinks");
        _blinks.transform.position = new Vector3(0, 0, 0);
        _blinks.transform.parent = transform;
        _blinks.AddComponent<DestroyerChild>();
        CameraChild cc = _blinks.AddComponent<CameraChild>();
        cc.IndexOfCurrentStop = 3;
        cc.CameraIndex = 16;
        cc.Initialize();

        GameObject child = new GameObject("Blink1");
        // The position goes through the same quality scaling as the gallery children, and the
        // world position is set before parenting.
        child.transform.position = QualitySetter.ApplyQuality(new Vector3(-5.085f, 0.53f, 0));
        child.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        child.transform.parent = _blinks.transform;
        SpriteRenderer child_sp = child.AddComponent<SpriteRenderer>();
        child_sp.sprite = Singleton<TPSpritePool>.Instance["galerry_sun_lights1.png"];
        Color c = child_sp.color;
        // Both blinks start fully transparent and small or large, then tween to full alpha and
        // unit scale.
        c.a = 0;
        child_sp.color = c;


        GameObject child2 = new GameObject("Blink2");
        child2.transform.position = QualitySetter.ApplyQuality(new Vector3(4.325f, -4.67f, 0));
        child2.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        child2.transform.parent = _blinks.transform;
        SpriteRenderer child_sp2 = child2.AddComponent<SpriteRenderer>();
        child_sp2.sprite = Singleton<TPSpritePool>.Instance["galerry_sun_lights2.png"];
        Color c2 = child_sp2.color;
        c2.a = 0;
        child_sp2.color = c2;

        Quaternion rotation = _blinks.transform.rotation;
        // The holder starts rotated 20 degrees about z and turns back to no rotation over the same
        // 2 seconds.
        _blinks.transform.rotation = rotation * Quaternion.Euler(0, 0, 20);

        float animDur = 2.0f;
        HOTween.To(_blinks.transform,animDur, new TweenParms().Prop("localRotation", new Quaternion(0, 0, 0, 1)).Ease(EaseType.Linear));
        // Color is a value type, so raising alpha on the local copy only builds the tween target
        // and leaves the renderer unchanged.
        c.a = 1;
        HOTween.To(child_sp, animDur, new TweenParms().Prop("color", c).Ease( EaseType.Linear));
        HOTween.To(child.transform, animDur, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.Linear));
        c2.a = 1;
        HOTween.To(child_sp2, animDur, new TweenParms().Prop("color", c2).Ease( EaseType.Linear));
        HOTween.To(child2.transform, animDur, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.Linear));
    }
    
    private void OnLightScalingComplete()
    {
        _bluredBg = new GameObject("BluredBg");
        _bluredBg.transform.position = new Vector3(0, 0, 0);
        _bluredBg.transform.parent = transform;
        // The background and text go on the "Controlls" layer, apart from the gallery children.
        _bluredBg.layer = LayerMask.NameToLayer("Controlls");
        SpriteRenderer child_sp = _bluredBg.AddComponent<SpriteRenderer>();
        if (MonsterManager.IsAdultVersion)
        {
            child_sp.sprite = Singleton<TPSpritePool>.Instance["galleryBlur.png"];
        }
        else
        {
            child_sp.sprite = Singleton<TPSpritePool>.Instance["galleryBlur.png"];
        }
        child_sp.color = new Color(child_sp.color.r, child_sp.color.g, child_sp.color.b, 0);
        // The background fades in over 1 second, and only its completion creates the
        // congratulation text.
        HOTween.To(child_sp,1f, new TweenParms().Prop("color", new Color(child_sp.color.r, child_sp.color.g, child_sp.color.b, 1)).Ease( EaseType.Linear).
				OnComplete(() => ShowCongratulationsText()));
    }
    
    private void ShowCongratulationsText()
    {
        _congratText = new GameObject("CongratText");
        _congratText.transform.position = new Vector3(0, 0, 0);
        _congratText.transform.parent = transform;
        _congratText.layer = LayerMask.NameToLayer("Controlls");

        Quaternion rotation = _congratText.transform.rotation;
        // The text sprite is turned 90 degrees about z.
        _congratText.transform.rotation = rotation * Quaternion.Euler(0, 0, 90);

        SpriteRenderer child_sp = _congratText.AddComponent<SpriteRenderer>();
        if (MonsterManager.IsAdultVersion)
        {
            child_sp.sprite = Singleton<TPSpritePool>.Instance["gallery_congratText.png"];
        }
        else
        {
            child_sp.sprite = Singleton<TPSpritePool>.Instance["gallery_congratText.png"];
        }

        child_sp.color = new Color(child_sp.color.r, child_sp.color.g, child_sp.color.b, 0);
        // Sorting order 1 draws the text above the blurred background, which keeps the default
        // order 0.
        child_sp.sortingOrder = 1;

        CameraChild cc = _congratText.AddComponent<CameraChild>();
        cc.CameraIndex = 17;
        cc.IndexOfCurrentStop = 3;
        cc.Initialize();
        // Set after Initialize so the text counts as visible at this camera stop.
        cc.IsHidden = false;

        HOTween.To(child_sp, 1f, new TweenParms().Prop("color", new Color(child_sp.color.r, child_sp.color.g, child_sp.color.b, 1)).Ease(EaseType.Linear).
                   OnComplete(() => EnableTouches()));
    }
    
    void EnableTouches()
    {
        StartCoroutine(SubscribeToEasyTouchEvent());
    }

    IEnumerator SubscribeToEasyTouchEvent()
    {
        // Touches in the first 3 seconds after the text appears do not dismiss it.
        yield return new WaitForSeconds(3);
        EasyTouch.On_TouchStart += new EasyTouch.TouchStartHandler(On_TouchStart);
    }

    public void On_TouchStart(Gesture gesture)
    {
        HideCongrat();
    }
    
    /// <summary>
    /// Makes HideCongrat run once; before the blurred background exists a call does nothing and
    /// leaves this false.
    /// </summary>
    private bool IsCongratHidden;

    private void HideCongrat()
    {
        if (IsCongratHidden)
        {
            return;
        }
        if (_bluredBg != null)
        {
            IsCongratHidden = true;
            // Unsubscribing here keeps further touches from restarting the fade-out.
            EasyTouch.On_TouchStart -= new EasyTouch.TouchStartHandler(On_TouchStart);
            SpriteRenderer child_sp = _bluredBg.GetComponent<SpriteRenderer>();
            // A background still fading in stops, so the text that its fade-in would create never
            // comes.
            HOTween.Kill(child_sp);
            
            HOTween.To(child_sp, 0.5f, new TweenParms().Prop("color", new Color(child_sp.color.r, child_sp.color.g, child_sp.color.b, 0)).Ease(EaseType.Linear).
                OnComplete(DeleteCongrat));
            
            if (_congratText != null)
            {
                SpriteRenderer child_sp2 = _congratText.GetComponent<SpriteRenderer>();
                
                HOTween.To(child_sp2, 0.5f, new TweenParms().Prop("color", new Color(child_sp2.color.r, child_sp2.color.g, child_sp2.color.b, 0)).Ease(EaseType.Linear));
            }
            
            DropDownMenu dropdown = FindObjectOfType<DropDownMenu>();
            // The dropdown button appears over the same 0.5 seconds as the fade-out.
            dropdown.ShowButton(0.5f);
        }
    }
    
    private void DeleteCongrat()
    {
        // Both objects are destroyed only after the fade, and monster showing comes back once the
        // screen is gone.
        Destroy(_bluredBg);
        Destroy(_congratText);
        MonsterManager.EnableMonsterShowing();
    }
}
