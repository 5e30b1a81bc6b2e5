/*
 * Drives every move between the menu, game, about, gallery and monster-show scenes, and keeps the
 * current and previous scene as shared state that the other steps read. Each public Transition
 * method updates that scene pair and starts a coroutine. The coroutine turns touch off, lets the
 * outgoing scene's controller wind down through CheckPrevScene, shows a loading screen, loads
 * sprite atlases, queues the old objects with ObjectsDestroyer, loads the new Unity scene
 * additively and waits for it. It then tweens the logo, plays a sound chosen by the scene pair,
 * destroys the queued objects, turns touch back on and calls CheckCurrentScene, which notifies the
 * incoming controller and unloads the atlases of the scenes left behind. Update maps the Escape
 * key to a back move based on the previous scene.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using System;

/// <summary>
/// Runs the transition coroutines on this component through StartCoroutine, so every transition's
/// timing lives on this one object.
/// </summary>
public class TransitionController : Singleton<TransitionController>
{
    private const float kMinLoadingDuration = 1.0f;
    public GameObject Logo;
    private SpriteRenderer LogoSpriteRenderer;
    /// <summary>
    /// Vector3.zero marks "not yet captured": RunLogoTransitionAnimation reads the logo's real
    /// position on its first run. A logo that really sits at the origin is read again on each run.
    /// </summary>
    private Vector3 LogoPosition = Vector3.zero;
    /// <summary>
    /// Target position of the logo in the About and Gallery scenes. It is computed in the same step
    /// as LogoPosition.
    /// </summary>
    private Vector3 LogoGalleryPosition = Vector3.zero;
    /// <summary>
    /// Its DoNotShowAgain is set to true when entering Game or MonsterShow and to false when
    /// entering Menu, About or Gallery, so Logo must carry this component before any transition
    /// starts.
    /// </summary>
    private LoadingManagerChild LogoLoadingComponent;
    public AudioClip ShortTransitionSound;
    public AudioClip LongTransitionSound;
	
	/// <summary>
	/// The public Transition methods set this before their coroutine starts, so during a transition
	/// it already names the destination while _prevScene names the scene being left.
	/// </summary>
	private SceneName _currentScene;
	private SceneName _prevScene;

    #region State
    private int _lastLevelNumber = -1;
    /// <summary>
    /// Saved by TransitionToMonsterShowAnimation so that Escape can reopen the same monster when
    /// the previous scene is MonsterShow.
    /// </summary>
    private int _lastShownMonsterIndex = -1;
    /// <summary>
    /// Set only by UnloadStartResources. Until then Escape is ignored.
    /// </summary>
    private bool _isSplashShowed;
    /// <summary>
    /// True from the start of each Run coroutine until just before its CheckCurrentScene call.
    /// </summary>
    private bool _isTransitionRunning;
    #endregion

    /// <summary>
    /// Most coroutines wait out its Duration before loading. After each back move, Escape clears
    /// its highlighted button.
    /// </summary>
    public  DropDownMenu DropDownMenu;
    
    protected TransitionController()
    {
    }
    
    public SceneName CurrentScene
    {
        get
        {
            return _currentScene;
        }
    }
    
    public SceneName PreviousScene
    {
        get
        {
            return _prevScene;
        }
    }
	
    void Start()
    {
        // Each clip is registered, added to the controller's muted list and set to half volume, so
        // PlayTransitionSound can play it by reference. OnDestroy removes both clips again.
        Singleton<AudioController>.Instance.AddAudioClip(ShortTransitionSound, string.Empty, false);
        Singleton<AudioController>.Instance.AddToMuted(ShortTransitionSound);
        Singleton<AudioController>.Instance.SetVolume (ShortTransitionSound, 0.5f);

        Singleton<AudioController>.Instance.AddAudioClip(LongTransitionSound, string.Empty, false);
        Singleton<AudioController>.Instance.AddToMuted(LongTransitionSound);
        Singleton<AudioController>.Instance.SetVolume (LongTransitionSound, 0.5f);

        // Fetched once here. Transitions write DoNotShowAgain on it, so Start must run before the
        // first transition.
        LogoLoadingComponent = Logo.GetComponent<LoadingManagerChild>();
    }	
    
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape does nothing until UnloadStartResources has set _isSplashShowed, so the back
            // key is ignored while the splash is up. Like touch, it is also ignored while a
            // transition runs, so that no second transition starts beside it.
            if (_isSplashShowed && !_isTransitionRunning)
            {
                // In the menu, Escape opens a quit prompt. Confirming quits and logs success.
                // Cancelling logs failure and removes the lock screen. The size vector is passed
                // to the lock screen unchanged.
                if (_currentScene == SceneName.Menu)
                {
                    Vector3 size = new Vector3(-2.69f, 0.805f, 0.0f);
                    Singleton<LockScreen>.Instance.CreateLockScreenForQuit("Are you sure\nyou want to quit?", size,
                                                                    () =>
                                                                    {
                        Singleton<TransitionController>.Instance.QuitApplication();
                        Singleton<CharmedAnalytics>.Instance.LockScreenSuccess();
                    },
                                                                    () =>
                    {
                        Singleton<CharmedAnalytics>.Instance.LockScreenFail();
                        Singleton<LockScreen>.Instance.RemoveLockScreen();
                    });
                }
                else if (_prevScene == SceneName.About)
                {
                    // Outside the menu, Escape re-enters the previous scene, and that move makes
                    // the scene just left the new previous scene. Example: About to Gallery, then
                    // Escape goes to About, and a second Escape goes back to Gallery.
                    TransitionToAboutScene();
                    this.DropDownMenu.DisablePreviousHighlightedButton();
                }
                else if (_prevScene == SceneName.Gallery)
                {
                    TransitionToGalleryScene();
                    this.DropDownMenu.DisablePreviousHighlightedButton();
                }
                else if (_prevScene == SceneName.Game)
                {
                    // A previous scene of Game leads back to the Menu rather than restarting the
                    // level.
                    TransitionToMenuScene();
                    this.DropDownMenu.DisablePreviousHighlightedButton();
                }
                else if (_prevScene == SceneName.Menu)
                {
                    TransitionToMenuScene();
                    this.DropDownMenu.DisablePreviousHighlightedButton();
                }
                else if (_prevScene == SceneName.MonsterShow)
                {
                    Debug.Log("Last Monster Number is " + _lastShownMonsterIndex);
                    // Reopens the monster saved in _lastShownMonsterIndex when it was last shown.
                    TransitionToMonsterShowAnimation(_lastShownMonsterIndex);
                    this.DropDownMenu.DisablePreviousHighlightedButton();
                }
            }
        }
    }
    /// <summary>
    /// The clips are removed only while the AudioController singleton still exists, which may not
    /// hold during teardown.
    /// </summary>
    public override void OnDestroy()
    {
        if (Singleton<AudioController>.Instance != null)
        {
            Singleton<AudioController>.Instance.RemoveClip(ShortTransitionSound);
            Singleton<AudioController>.Instance.RemoveClip (LongTransitionSound);
        }
    }

    /// <summary>
    /// Called after the new scene is loaded. It uses the scene pair to move and fade the logo. On
    /// arrival at the Menu, the logo snaps home when coming from Game or MonsterShow and otherwise
    /// eases home over 1.5 s. About and Gallery ease it to the gallery position. It fades in when
    /// returning from Game or MonsterShow and fades out when leaving for them, each with the
    /// exceptions shown below.
    /// </summary>
    void RunLogoTransitionAnimation()
    {
        // Captures the home position once and derives the gallery position from it. Off iPhone,
        // the offset (0, 2.47) is passed through QualitySetter.ApplyQuality and added to home, so
        // home (0, 1, 0) with the offset kept as is gives (0, 3.47, 0). On iPhone the fixed point
        // (0, 2.43, 0) is used, not an offset.
        if (this.LogoPosition == Vector3.zero)
        {
            this.LogoPosition = this.Logo.transform.position;
            if (!QualitySetter.Is_iPhone())
            {
                Vector2 offsetVector = QualitySetter.ApplyQuality(new Vector3(0.0f, 2.47f, 0.0f));
                this.LogoGalleryPosition = this.LogoPosition + new Vector3(offsetVector.x, offsetVector.y, 0.0f);
            }
            else
            {
                this.LogoGalleryPosition = new Vector3(0.0f, 2.43f, 0.0f);
            }
        }
        if (this.LogoSpriteRenderer == null)
        {
            this.LogoSpriteRenderer = this.Logo.GetComponent<SpriteRenderer>();
        }

        if (this.Logo != null)
        {
            // Kills any running tweens on the transform and renderer first, so a new tween does
            // not fight one left over from the previous transition.
            HOTween.Kill(this.Logo.transform);
            if (this.LogoSpriteRenderer != null) HOTween.Kill(this.LogoSpriteRenderer);
        }

		if (_currentScene == SceneName.Menu)
        {
                if (PreviousScene == SceneName.Game || PreviousScene == SceneName.MonsterShow)
                {
                    this.Logo.transform.position = this.LogoPosition;
                }
                else
                {
                HOTween.To(this.Logo.transform, 1.5f,
                                       new TweenParms()
                                       .Prop("position", this.LogoPosition)
                                       .Ease(EaseType.EaseInOutCubic));
                }
        }

        if (_currentScene == SceneName.About || _currentScene == SceneName.Gallery)
        {
            Vector3 position = this.LogoGalleryPosition;
            HOTween.To(this.Logo.transform, 1.5f,
                                       new TweenParms()
                                       .Prop("position", position)
                                       .Ease(EaseType.EaseInOutCubic));
        }

        if (_currentScene == SceneName.Menu || _currentScene == SceneName.About || _currentScene == SceneName.Gallery)
        {
			if (PreviousScene == SceneName.Game || PreviousScene == SceneName.MonsterShow)
            {
                this.LogoSpriteRenderer.enabled = true;
                // The renderer is enabled, but the 0.5 s fade to alpha 1 is skipped when entering
                // the Gallery after the game is completed, or when going from MonsterShow to
                // Gallery.
                if (!(_currentScene == SceneName.Gallery && Singleton<MenuData>.Instance.IsGameCompleted) && !(PreviousScene == SceneName.MonsterShow && CurrentScene == SceneName.Gallery))
                {
                    HOTween.To(this.LogoSpriteRenderer, 0.5f,
                           new TweenParms()
                           .Prop("color", new Color(LogoSpriteRenderer.color.r, LogoSpriteRenderer.color.g, LogoSpriteRenderer.color.b, 1.0f))
                           .Ease(EaseType.EaseInOutCubic));
                }
            }
        }
        
        if (_prevScene == SceneName.Menu || _prevScene == SceneName.About || _prevScene == SceneName.Gallery)
        {
			if (_currentScene == SceneName.Game || _currentScene == SceneName.MonsterShow)
            {
                // Leaving a completed game's Gallery for Game or MonsterShow just hides the logo.
                // Every other such exit fades its alpha to 0 over 0.5 s.
                if (_prevScene == SceneName.Gallery && Singleton<MenuData>.Instance.IsGameCompleted)
                {
                    this.LogoSpriteRenderer.enabled = false;
                }
                else
                {
                    this.LogoSpriteRenderer.enabled = true;
                    HOTween.To(this.LogoSpriteRenderer, 0.5f,
                           new TweenParms()
                           .Prop("color", new Color(LogoSpriteRenderer.color.r, LogoSpriteRenderer.color.g, LogoSpriteRenderer.color.b, 0.0f))
                           .Ease(EaseType.EaseInOutCubic));
                }                
            }
        }
    }
    /// <summary>
    /// Notifies the outgoing scene's controller that the transition has begun and returns the extra
    /// seconds the caller waits before loading. Only Game returns a nonzero delay: 0.1 plus
    /// EndGameOnTransition's result, so a returned 0.4 gives a 0.5 s wait. The About, Gallery and
    /// MonsterShow controllers are looked up without a null check, so they must be present in those
    /// scenes.
    /// </summary>
    float CheckPrevScene()
    {
		if (_prevScene == SceneName.Menu)
        {
            Singleton<MainSceneController>.Instance.OnTransitionFromMenuStarted();
            Singleton<MainSceneController>.Instance.BlockDrag();
			return 0.0f;
        }
		else if (_prevScene == SceneName.Game)
        {
            GameController gameController = GameObject.FindObjectOfType<GameController>();
            // A missing or disabled GameController falls through to the final return of 0.
            if ((gameController != null) && gameController.enabled)  
            {
                gameController.OnTransitionFromGameSceneStarted();
				float destroymoveingdelay = 0.1f;
				destroymoveingdelay += gameController.EndGameOnTransition();
                return destroymoveingdelay;
            }
        }
        else if (_prevScene == SceneName.About)
        {
            AboutController aboutController = GameObject.FindObjectOfType<AboutController>();
            aboutController.OnTransitionFromAboutSceneStarted();
        }
        else if (_prevScene == SceneName.Gallery)
        {
            GalleryController galleryController = GameObject.FindObjectOfType<GalleryController>();
            galleryController.OnTransitionFromGalleryStarted();
        }
        else if (_prevScene == SceneName.MonsterShow)
        {
            MonsterShowingController monsterShowController = GameObject.FindObjectOfType<MonsterShowingController>();
            monsterShowController.OnTransitionFromMonsterShowSceneStarted(true);
        }
        return 0.0f;
    }
	
	/// <summary>
	/// Scenes other than MonsterShow have no monster, so -1 is passed.
	/// </summary>
	void CheckCurrentScene()
	{
		CheckCurrentScene(-1);
	}
	
	/// <summary>
	/// Runs as the last step of each transition coroutine, after touch is back on. It notifies the
	/// incoming scene's controllers and unloads the atlases of the other scenes. In the Menu and
	/// MonsterShow cases, a completed game skips the entry animation when arriving from Gallery, or
	/// from Menu or MonsterShow respectively.
	/// </summary>
	void CheckCurrentScene(int monsterIndex)
	{
		if (_currentScene == SceneName.Menu)
        {
            // The menu's grid is looked up by the object name "Dynamic" on every arrival, because
            // the scene is reloaded each time.
            Singleton<MainSceneController>.Instance.GridScrollObject = GameObject.Find("Dynamic");
            
            bool isStartAnimNeeded = true;
            if (Singleton<MenuData>.Instance.IsGameCompleted)
            {
                if (this._prevScene == SceneName.Gallery || this._prevScene == SceneName.MonsterShow)
                {
                    isStartAnimNeeded = false;
                }
            }

            Singleton<MainSceneController>.Instance.OnTransitionToMenuSceneEnded(isStartAnimNeeded, false);
            this.UnloadAllResources_ToMenu();
        }
        else if (_currentScene == SceneName.Game)
        {
            GameSceneController gameSceneController = GameObject.FindObjectOfType<GameSceneController>();
            if (gameSceneController != null)
            {
                gameSceneController.OnTransitionToGameSceneEnded();
            }
            GameController gameController = GameObject.FindObjectOfType<GameController>();
            if (gameController != null)
            {
                gameController.OnTransitionToGameSceneEnded();
            }
            this.UnloadAllResources_ToGame();
        }
        else if (_currentScene == SceneName.About)
        {
            AboutController aboutController = GameObject.FindObjectOfType<AboutController>();
            aboutController.OnTransitionToAboutSceneEnded();
            this.UnloadAllResources_ToAbout();
        }
        else if (_currentScene == SceneName.Gallery)
        {
            GalleryController galleryController = GameObject.FindObjectOfType<GalleryController>();
            galleryController.OnTransitionToGalleryEnded();
            this.UnloadAllResources_ToGallery();
        }
        else if (_currentScene == SceneName.MonsterShow)
        {
            bool isAnimationNeeded = true;
            if (Singleton<MenuData>.Instance.IsGameCompleted)
            {
                if (this._prevScene == SceneName.Gallery || this._prevScene == SceneName.Menu)
                {
                    isAnimationNeeded = false;
                }
            }
			
			// Logs the monster index passed in by RunTransitionToMonsterShowScene. This takes the
			// place of the EnteredScene call made by the other transitions.
			CharmedAnalytics.Instance.OpenFullSizeMonsterPreview (monsterIndex);

            MonsterShowingController monsterShowingController = GameObject.FindObjectOfType<MonsterShowingController>();
            if (monsterShowingController != null)
            {
                monsterShowingController.OnTransitionToMonsterShowSceneEnded(monsterIndex, isAnimationNeeded);
            }
            // MonsterShow shares the game's cleanup: only the menu atlas is freed, and the monster
            // atlas loaded for the show stays until the next UnloadGameResources.
            this.UnloadAllResources_ToGame();
        }
	}

    /// <summary>
    /// Plays nothing while audio is muted. The short clip plays for About paired with Menu, Game or
    /// Gallery in either direction. The long clip plays for Gallery paired with Menu, Game or
    /// MonsterShow. Pairs such as Menu to Game or Menu to MonsterShow stay silent.
    /// </summary>
    void PlayTransitionSound()
    {
        if (!Singleton<AudioController>.Instance.IsMuted())
        {
            if (_currentScene == SceneName.Menu && _prevScene == SceneName.About ||
                _currentScene == SceneName.About && _prevScene == SceneName.Menu ||
                _currentScene == SceneName.Game && _prevScene == SceneName.About ||
                _currentScene == SceneName.About && _prevScene == SceneName.Game ||
                _currentScene == SceneName.Gallery && _prevScene == SceneName.About ||
                _currentScene == SceneName.About && _prevScene == SceneName.Gallery)
            {
                Singleton<AudioController>.Instance.PlayAudioClip(ShortTransitionSound);
            }
            else if (_currentScene == SceneName.Menu && _prevScene == SceneName.Gallery ||
                     _currentScene == SceneName.Gallery && _prevScene == SceneName.Menu ||
                     _currentScene == SceneName.Game && _prevScene == SceneName.Gallery ||
                     _currentScene == SceneName.Gallery && _prevScene == SceneName.Game ||
                     _currentScene == SceneName.MonsterShow && _prevScene == SceneName.Gallery ||
                     _currentScene == SceneName.Gallery && _prevScene == SceneName.MonsterShow)
            {
                Singleton<AudioController>.Instance.PlayAudioClip(LongTransitionSound);
            }
        }
    }

    /// <summary>
    /// Loads the atlases needed from startup. Comics and splash are freed later by
    /// UnloadStartResources, passing the same multipack flags as here.
    /// </summary>
    public void LoadStartResources()
    {
        TPSpritePool.Instance.LoadAtlas("Common/common_info", multipack: true);
        TPSpritePool.Instance.LoadAtlas("Common/gradient_info", multipack: false);

        TPSpritePool.Instance.LoadAtlas("Comics/comics_info", multipack: true);
        TPSpritePool.Instance.LoadAtlas("Splash/splash_info", multipack: false);
		TPSpritePool.Instance.LoadAtlas("Background/background_info", multipack: true);
        TPSpritePool.Instance.LoadAtlas("MainScene/menu_info", multipack: true);
	}
	
	public void UnloadStartResources()
	{
        // Marks the splash as finished even when the pool is gone, so that Escape starts working.
        _isSplashShowed = true;
        if (TPSpritePool.Instance != null)
        {
            TPSpritePool.Instance.UnloadAtlas("Comics/comics_info", multipack: true);
            TPSpritePool.Instance.UnloadAtlas("Splash/splash_info", multipack: false);
        }
	}

    void LoadResources_ToMenu()
    {
		TPSpritePool.Instance.LoadAtlas("MainScene/menu_info", multipack: true);
    }

	/// <summary>
	/// Frees any previously loaded monster atlas first, then loads one for the new monster. For a
	/// game level, indexes below 31 are mapped through GameMonsterID; 31 and above load nothing and
	/// leave currentMonsterIndex at -1. For the gallery, the gallery ID is mapped instead. ID 7
	/// gives the atlas "monsters/m7_info".
	/// </summary>
	void LoadResources_ToGame(int monsterIndex, bool isForGame)
    {
        UnloadGameResources();
        if (isForGame)
        {
            if (monsterIndex < 31)
            {
                currentMonsterIndex = MonstersLevelsInfo.GameMonsterID(monsterIndex);
                TPSpritePool.Instance.LoadAtlas("monsters/m" + currentMonsterIndex + "_info", Vector2.zero, multipack: true);
            }
        }
        else
        {
            currentMonsterIndex = MonstersLevelsInfo.GameMonsterIDBasedOnGalleryID(monsterIndex);
            TPSpritePool.Instance.LoadAtlas("monsters/m" + currentMonsterIndex + "_info", Vector2.zero, multipack: true);
        }
    }

    void LoadResources_ToAbout()
    {
        TPSpritePool.Instance.LoadAtlas("About/about_info", multipack: true);
    }

    /// <summary>
    /// Set by the two Gallery entry points. It chooses the atlases and the loading mode, and it is
    /// passed on to GalleryController.
    /// </summary>
    bool IsGalleryRepaintingNeeded;
    /// <summary>
    /// A repaint loads both gallery backgrounds plus the congratulation atlas. A completed game
    /// loads only the light background, and otherwise the normal one loads. The monster thumbnail
    /// atlas always loads. UnloadGalleryResources frees all four whichever were loaded.
    /// </summary>
    void LoadResources_ToGallery()
    {
        if (IsGalleryRepaintingNeeded)
        {
            TPSpritePool.Instance.LoadAtlas("Gallery/galleryBack_info", multipack: true);
            TPSpritePool.Instance.LoadAtlas("Gallery/galleryBack_light_info", multipack: true);
            TPSpritePool.Instance.LoadAtlas("Congrat/congrat_info", multipack: false);
        }
        else if (Singleton<MenuData>.Instance.IsGameCompleted)
        {
            TPSpritePool.Instance.LoadAtlas("Gallery/galleryBack_light_info", multipack: true);
        }
        else
        {
            TPSpritePool.Instance.LoadAtlas("Gallery/galleryBack_info", multipack: true);
        }
        TPSpritePool.Instance.LoadAtlas("Gallery/monsters/m_info", multipack: true);
    }

    /// <summary>
    /// Each UnloadAllResources_To method frees the atlases of the scenes other than its target.
    /// </summary>
    void UnloadAllResources_ToGallery()
    {
        UnloadMenuResources();
        UnloadAboutResources();
        UnloadGameResources();
    }
    
    void UnloadAllResources_ToAbout()
    {
        UnloadGalleryResources();
        UnloadMenuResources();
        UnloadGameResources();
    }

    /// <summary>
    /// Only the menu atlas is freed. The monster atlas stays because the game and MonsterShow
    /// scenes both use it.
    /// </summary>
    void UnloadAllResources_ToGame()
    {
        UnloadMenuResources();
    }
    
    void UnloadAllResources_ToMenu()
    {
        UnloadAboutResources();
        UnloadGalleryResources();
        UnloadGameResources();
    }
    
    void UnloadGalleryResources()
    {
        TPSpritePool.Instance.UnloadAtlas("Gallery/galleryBack_info", multipack: true);
        TPSpritePool.Instance.UnloadAtlas("Gallery/galleryBack_light_info", multipack: true);
        TPSpritePool.Instance.UnloadAtlas("Gallery/monsters/m_info", multipack: true);
        TPSpritePool.Instance.UnloadAtlas("Congrat/congrat_info", multipack: false);
    }

    void UnloadMenuResources()
    {
		TPSpritePool.Instance.UnloadAtlas("MainScene/menu_info", multipack: true);
    }

    /// <summary>
    /// A value of -1 means no monster atlas is loaded. Resetting to -1 after unloading makes a
    /// second call do nothing.
    /// </summary>
    void UnloadGameResources()
    {
        if (currentMonsterIndex >= 0)
        {
            TPSpritePool.Instance.UnloadAtlas("monsters/m" + currentMonsterIndex + "_info", multipack: true);
            currentMonsterIndex = -1;
        }
    }

    void UnloadAboutResources()
    {
		TPSpritePool.Instance.UnloadAtlas("About/about_info", multipack: true);
    }

    #region Transition to Menu Scene
    /// <summary>
    /// Game ID of the monster atlas now loaded, or -1 when none is. Written only by
    /// LoadResources_ToGame and UnloadGameResources.
    /// </summary>
    int currentMonsterIndex = -1;
    /// <summary>
    /// Does nothing when already in the Menu. When isAfterReseting is true, the coroutine switches
    /// the background music once it finishes, and TransitionToRepaintedWorld passes true.
    /// </summary>
    public void TransitionToMenuScene(bool isAfterReseting = false)
    {
        if (_currentScene != SceneName.Menu)
        {
            _prevScene = _currentScene;
            _currentScene = SceneName.Menu;
            LogoLoadingComponent.DoNotShowAgain = false;
            StartCoroutine(RunTransitionToMenuScene(isAfterReseting));
        }
    }
    
    IEnumerator RunTransitionToMenuScene(bool isAfterReseting)
    {
        EasyTouch.SetEnabled (false);
        _isTransitionRunning = true;
		
		MonsterShowingController monsterShowingController = GameObject.FindObjectOfType<MonsterShowingController>();
		if(monsterShowingController != null)
		{
			// Yields whatever HideMonster returns before the outgoing scene is notified, so a
			// shown monster is hidden first.
			yield return monsterShowingController.HideMonster();
		}
		
        // Waits for the delay from CheckPrevScene, then for the drop-down menu's duration, before
        // anything loads.
        yield return new WaitForSeconds(this.CheckPrevScene());
        
        yield return new WaitForSeconds(this.DropDownMenu.Duration);

        // The loading screen is shown only when QualitySetter asks for it, with 0.5 s after
        // showing it and 0.5 s after hiding it.
        if (QualitySetter.ShouldShowLoadingsToMenu)
        {
            Singleton<LoadingManager>.Instance.Show(LoadingMode.Simple);
			yield return new WaitForSeconds (0.5f);
        }
        Singleton<CurrentUnityScene>.Instance.TransitionToScene = "MainScene";
        this.LoadResources_ToMenu();

        // Queued before the additive load and destroyed only near the end, so the old scene's
        // objects remain alongside the new one through the logo tween, sound and final wait.
        MonoSingleton<ObjectsDestroyer>.instance.MoveToDestroy();

        Application.LoadLevelAdditive("MainScene");

        // Polls once per frame until Unity finishes loading the level.
        while (Application.isLoadingLevel)
            yield return 0;

        // Coming from About, Gallery or MonsterShow, the menu grid jumps to its first page with
        // zero duration before the menu controller is notified.
        if (PreviousScene == SceneName.About || PreviousScene == SceneName.Gallery || PreviousScene == SceneName.MonsterShow)
        {
            GridScroll gridScroll = GameObject.FindObjectOfType<GridScroll>();
            gridScroll.ScrollToFirstPage(0.0f);

            MenuController menuController = GameObject.FindObjectOfType<MenuController>();
            menuController.AfterGalleryAndAbout();
        }
        if (PreviousScene == SceneName.Game)
        {
            MenuController menuController = GameObject.FindObjectOfType<MenuController>();
            menuController.AfterGameScene();
        }

        if (QualitySetter.ShouldShowLoadingsToMenu)
        {
            Singleton<LoadingManager>.Instance.Hide();
            yield return new WaitForSeconds (0.5f);
        }
        
        RunLogoTransitionAnimation();
        
        PlayTransitionSound();

		// CurrentStop is 1 for Menu, Game and MonsterShow, 2 for About and 3 for Gallery.
		Singleton<CamerasController>.Instance.CurrentStop = 1;
        RepaintingController repaintingController = GameObject.FindObjectOfType<RepaintingController>();
        if (repaintingController != null)
        {
        repaintingController.RepaintNormal();
        }

        // Old objects are kept 3 s after leaving the Gallery and 1.5 s after leaving About. From
        // Game they are destroyed at once.
        yield return new WaitForSeconds(_prevScene == SceneName.Gallery ? 3.0f : _prevScene == SceneName.About ? 1.5f : 0.0f);
        MonoSingleton<ObjectsDestroyer>.instance.DestroyAllObjects();

        Singleton<CurrentUnityScene>.Instance.SceneName = "MainScene";
        Singleton<CharmedAnalytics>.Instance.EnteredScene(Singleton<CurrentUnityScene>.Instance.SceneName);

        // The flag is cleared and touch re-enabled before CheckCurrentScene notifies the new
        // scene.
        _isTransitionRunning = false;
        EasyTouch.SetEnabled(true);
		
		CheckCurrentScene();

        if (isAfterReseting)
        {
            MainSceneController mainScreenController = GameObject.FindObjectOfType<MainSceneController>();
            mainScreenController.SwitchBackgroundMusic();
        }
    } 
    #endregion

    #region Transition to Game Scene
    /// <summary>
    /// Sets the scene to Game without touching _prevScene and starts the coroutine by name with
    /// LevelID as its one argument. Only the monster atlas is swapped behind a loading screen, and
    /// no Unity scene is loaded.
    /// </summary>
    public void TransitionToNextLevel(Int32 LevelID )
    {
        this._currentScene = SceneName.Game;
        this._lastLevelNumber = LevelID;
        StartCoroutine("RunTransitionToNextLevel", LevelID);
    }
    IEnumerator RunTransitionToNextLevel(Int32 LevelID )
    {
        Singleton<LoadingManager>.Instance.Show(LoadingMode.Simple);

        yield return new WaitForSeconds(0.5f);
        this.LoadResources_ToGame(LevelID, isForGame: true);

        Singleton<LoadingManager>.Instance.Hide();
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Does nothing when already in Game. The logo renderer is fetched if needed and hidden at
    /// once, before the coroutine starts.
    /// </summary>
    public void TransitionToGameScene(Int32 LevelID)
    {
        if (_currentScene != SceneName.Game)
        {
            this._lastLevelNumber = LevelID;
            _prevScene = _currentScene;
            _currentScene = SceneName.Game;
            if (this.LogoSpriteRenderer == null)
            {
                this.LogoSpriteRenderer = this.Logo.GetComponent<SpriteRenderer>();
            }
            this.LogoSpriteRenderer.enabled = false;
            LogoLoadingComponent.DoNotShowAgain = true;
            StartCoroutine("RunTransitionToGameScene", LevelID);
        }
    }
    
    IEnumerator RunTransitionToGameScene(Int32 LevelID )
    {
        EasyTouch.SetEnabled(false);
        _isTransitionRunning = true;
        
        // The game-to-game case cannot reach this point, so the delay here comes from Menu, About,
        // Gallery or MonsterShow and is always 0.
        yield return new WaitForSeconds(this.CheckPrevScene());
        
        Singleton<LoadingManager>.Instance.Show(LoadingMode.Simple);
		yield return new WaitForSeconds (0.5f);

        this.LoadResources_ToGame(LevelID, isForGame: true);
        Singleton<CurrentUnityScene>.Instance.TransitionToScene = "GameScene";
       
        MonoSingleton<ObjectsDestroyer>.instance.MoveToDestroy();
        
        Application.LoadLevelAdditive("GameScene");
        
        while (Application.isLoadingLevel)
            yield return 0;
        
        Singleton<LoadingManager>.Instance.Hide();
        // The renderer is disabled again after the loading screen hides, and again after
        // RunLogoTransitionAnimation, which enables it when the move leaves Menu, About or
        // Gallery.
        this.LogoSpriteRenderer.enabled = false;
        yield return new WaitForSeconds (0.5f);

        this.RunLogoTransitionAnimation();
        this.LogoSpriteRenderer.enabled = false;
        this.PlayTransitionSound();
        
		Singleton<CamerasController>.Instance.CurrentStop = 1;

        // Unlike the other transitions, old objects are destroyed with no further wait.
        MonoSingleton<ObjectsDestroyer>.instance.DestroyAllObjects();
        
        Singleton<CurrentUnityScene>.Instance.SceneName = "GameScene";
        Singleton<CharmedAnalytics>.Instance.EnteredScene(Singleton<CurrentUnityScene>.Instance.SceneName);

        _isTransitionRunning = false;
        EasyTouch.SetEnabled(true);
		
		CheckCurrentScene();
    }
    #endregion

    #region Transition to About Scene
    /// <summary>
    /// Does nothing when already in About. It runs the same steps as the other transitions, always
    /// behind a 0.5 s loading screen.
    /// </summary>
    public void TransitionToAboutScene()
    {
        if (_currentScene != SceneName.About)
        {
            _prevScene = _currentScene;
            _currentScene = SceneName.About;
            LogoLoadingComponent.DoNotShowAgain = false;
            StartCoroutine("RunTransitionToAboutScene");
        }
    }
    
    IEnumerator RunTransitionToAboutScene()
    {
        EasyTouch.SetEnabled(false);
        _isTransitionRunning = true;
		
		MonsterShowingController monsterShowingController = GameObject.FindObjectOfType<MonsterShowingController>();
		if(monsterShowingController != null)
		{
			yield return monsterShowingController.HideMonster();
		}
		
        if (_prevScene == SceneName.Menu)
        {
            // When leaving the Menu, the menu controller's GetCurrentPage is called before
            // CheckPrevScene notifies the menu.
            MenuController menuController = GameObject.FindObjectOfType<MenuController>();
            menuController.GetCurrentPage();
        }
        
        yield return new WaitForSeconds(this.CheckPrevScene());

        yield return new WaitForSeconds(this.DropDownMenu.Duration);

        Singleton<LoadingManager>.Instance.Show(LoadingMode.Simple);
        yield return new WaitForSeconds (0.5f);
        
        this.LoadResources_ToAbout();
       
        MonoSingleton<ObjectsDestroyer>.instance.MoveToDestroy();

        Application.LoadLevelAdditive("AboutScene");
        
        while (Application.isLoadingLevel)
            yield return 0;
        
        // The controller is found by the object name "AboutController" and initialized before the
        // loading screen hides.
        GameObject g = GameObject.Find("AboutController");
        AboutController aboutController = g.GetComponent<AboutController>();
        aboutController.Initialize();
        Singleton<LoadingManager>.Instance.Hide();
        yield return new WaitForSeconds (0.5f);
        
        this.RunLogoTransitionAnimation();
        this.PlayTransitionSound();
		Singleton<CamerasController>.Instance.CurrentStop = 2;
        // The normal repaint runs only once the game is completed.
        if (Singleton<MenuData>.Instance.IsGameCompleted)
        {
            RepaintingController repaintingController = GameObject.FindObjectOfType<RepaintingController>();
            if (repaintingController != null)
            {
                repaintingController.RepaintNormal();
            }
        }
        yield return new WaitForSeconds(1.5f);
       
        MonoSingleton<ObjectsDestroyer>.instance.DestroyAllObjects();
       
        Singleton<CurrentUnityScene>.Instance.SceneName = "AboutScene";
        Singleton<CharmedAnalytics>.Instance.EnteredScene(Singleton<CurrentUnityScene>.Instance.SceneName);
        
        _isTransitionRunning = false;
        EasyTouch.SetEnabled(true);
		
		CheckCurrentScene();
    } 
    #endregion

    #region Transition to Gallery Scene

    /// <summary>
    /// Same as TransitionToGalleryScene except the repaint flag is set, which selects the
    /// congratulation loading screen, extra atlases and the evil sequence.
    /// </summary>
    public void TransitionToGallerySceneForRepainting()
    {
        if (this._currentScene != SceneName.Gallery)
        {
            this.IsGalleryRepaintingNeeded = true;
            this._prevScene = this._currentScene;
            this._currentScene = SceneName.Gallery;
            this.LogoLoadingComponent.DoNotShowAgain = false;
            this.StartCoroutine("RunTransitionToGalleryScene");
        }
    }

    public void TransitionToGalleryScene()
    {
        if (_currentScene != SceneName.Gallery)
        {
            this.IsGalleryRepaintingNeeded = false;
            _prevScene = _currentScene;
            _currentScene = SceneName.Gallery;
            LogoLoadingComponent.DoNotShowAgain = false;
            StartCoroutine("RunTransitionToGalleryScene");
        }
    }
    
    IEnumerator RunTransitionToGalleryScene()
    {
        EasyTouch.SetEnabled(false);
        _isTransitionRunning = true;
		
		MonsterShowingController monsterShowingController = GameObject.FindObjectOfType<MonsterShowingController>();
		if(monsterShowingController != null)
		{
			yield return monsterShowingController.HideMonster();
		}
		
        if (_prevScene == SceneName.Menu)
        {
            MenuController menuController = GameObject.FindObjectOfType<MenuController>();
            menuController.GetCurrentPage();
        }
        
        yield return new WaitForSeconds(this.CheckPrevScene());

        yield return new WaitForSeconds(this.DropDownMenu.Duration);

        // A repaint shows the Congrat loading mode for 2.5 s. A plain visit shows the Simple one
        // for 0.5 s.
        if (IsGalleryRepaintingNeeded)
        {
            Singleton<LoadingManager>.Instance.Show(LoadingMode.Congrat);
            yield return new WaitForSeconds (2.5f);
        }
        else
        {
            Singleton<LoadingManager>.Instance.Show(LoadingMode.Simple);
            yield return new WaitForSeconds (0.5f);
        }
        
        this.LoadResources_ToGallery();
        
        MonoSingleton<ObjectsDestroyer>.instance.MoveToDestroy();
        
        Application.LoadLevelAdditive("GalleryScene");
        
        while (Application.isLoadingLevel)
            yield return 0;

        GameObject g = GameObject.Find("GalleryController");
        GalleryController galleryController = g.GetComponent<GalleryController>();
        // The repaint flag must be set before Initialize so the gallery can set itself up for it.
        galleryController.IsRepaintingNeeded = this.IsGalleryRepaintingNeeded;
        galleryController.Initialize();
        Singleton<LoadingManager>.Instance.Hide();
        yield return new WaitForSeconds (0.5f);
        
        // A repaint first plays GameController.ShowEvil, waits 3 s and plays the gallery's own
        // sound, before the logo and the usual transition sound. A GameController must exist at
        // this point.
        if (IsGalleryRepaintingNeeded)
        {
            GameController gameController = GameObject.FindObjectOfType<GameController>();
            gameController.ShowEvil();
            yield return new WaitForSeconds(3);
            galleryController.PlayTransitionSound();
        }

        this.RunLogoTransitionAnimation();
        this.PlayTransitionSound();
		Singleton<CamerasController>.Instance.CurrentStop = 3;
        // The light repaint runs for a completed game on a plain visit.
        if (Singleton<MenuData>.Instance.IsGameCompleted && !IsGalleryRepaintingNeeded)
        {
            RepaintingController repaintingController = GameObject.FindObjectOfType<RepaintingController>();
            if (repaintingController != null)
            {
            repaintingController.RepaintLight();
            }
        }
		// Old objects are kept 3 s after leaving Menu, MonsterShow or Game, and 1.5 s otherwise,
		// which here means leaving About.
		yield return new WaitForSeconds(_prevScene == SceneName.Menu || _prevScene == SceneName.MonsterShow || _prevScene == SceneName.Game ? 3.0f : 1.5f);
        
        MonoSingleton<ObjectsDestroyer>.instance.DestroyAllObjects();
       
        Singleton<CurrentUnityScene>.Instance.SceneName = "GalleryScene";
        Singleton<CharmedAnalytics>.Instance.EnteredScene(Singleton<CurrentUnityScene>.Instance.SceneName);

        _isTransitionRunning = false;
        EasyTouch.SetEnabled(true);
		
		CheckCurrentScene();
    }
    #endregion

    #region Transition to MonsterShowController Scene
    /// <summary>
    /// Does nothing when already in MonsterShow. The index is saved so Escape can return to the
    /// same monster.
    /// </summary>
    public void TransitionToMonsterShowAnimation(int monsterIndex)
    {
        if (this._currentScene != SceneName.MonsterShow)
        {
            _prevScene = _currentScene;
            _lastShownMonsterIndex = monsterIndex;
            this._currentScene = SceneName.MonsterShow;
            this.LogoLoadingComponent.DoNotShowAgain = true;
            this.StartCoroutine(RunTransitionToMonsterShowScene(monsterIndex));
        }
    }

    IEnumerator RunTransitionToMonsterShowScene(int monsterIndex)
    {
        EasyTouch.SetEnabled(false);
        _isTransitionRunning = true;

        yield return new WaitForSeconds(this.CheckPrevScene());

        yield return new WaitForSeconds(this.DropDownMenu.Duration);

        // Here GetCurrentPage runs after CheckPrevScene and the drop-down wait, whereas About and
        // Gallery call it before them.
        if (_prevScene == SceneName.Menu)
        {
            MenuController menuController = GameObject.FindObjectOfType<MenuController>();
            menuController.GetCurrentPage();
        }

        Singleton<LoadingManager>.Instance.Show(LoadingMode.Monster);
        yield return new WaitForSeconds(0.5f);

        // isForGame false makes the index go through the gallery-to-game ID mapping.
        this.LoadResources_ToGame(monsterIndex, isForGame: false);

        MonoSingleton<ObjectsDestroyer>.instance.MoveToDestroy();

        Application.LoadLevelAdditive("MonsterShow");

        while (Application.isLoadingLevel)
            yield return 0;

        Singleton<LoadingManager>.Instance.Hide();
        yield return new WaitForSeconds(0.5f);

        RunLogoTransitionAnimation();
        PlayTransitionSound();
        Singleton<CamerasController>.Instance.CurrentStop = 1;
        if (Singleton<MenuData>.Instance.IsGameCompleted)
        {
            RepaintingController repaintingController = GameObject.FindObjectOfType<RepaintingController>();
            if (repaintingController != null)
            {
                repaintingController.RepaintNormal();
            }
        }


        // Old objects are kept 3 s after leaving the Gallery and 1.5 s after leaving any other
        // scene.
        yield return new WaitForSeconds(_prevScene == SceneName.Gallery ? 3.0f : 1.5f);

        MonoSingleton<ObjectsDestroyer>.instance.DestroyAllObjects();

        Singleton<CurrentUnityScene>.Instance.SceneName = "MonsterShow";

        _isTransitionRunning = false;
        EasyTouch.SetEnabled(true);

        // The index goes on to CheckCurrentScene for analytics and for the show controller.
        CheckCurrentScene(monsterIndex);
    }
    #endregion

    /// <summary>
    /// Reaches the Menu with isAfterReseting set, so the background music switches once that
    /// transition ends.
    /// </summary>
    public void TransitionToRepaintedWorld()
    {
        this.TransitionToMenuScene(true);
    }
    
    public void QuitApplication()
    {
        Application.Quit();
    }
}
