/*
 * Runs the splash sequence that leads into the menu. Initialize finds the title and the scene
 * controller, tells the controller the splash has started, and calls CreateSplash, which builds a
 * two-vertex rune, fades in the title and spawns the arrow. The rune's VerticesManager events
 * drive the rest. Progress hides or shows the arrow, completion shows the complete state, and a
 * magic star appears. Removing the vertices plays the magic animation; its end fades the star and
 * spawns the black hole. The black hole's end destroys the splash objects, hands over to the menu
 * and destroys this object, whose OnDestroy unloads start resources.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections.Generic;
using Vectrosity;

public class SplashController : MonoBehaviour 
{
	public GameObject RunePrefab;
	public GameObject BlackHolePrefab;
	public GameObject BlackHolePrefab_iPhone;
	public GameObject MagicPrefab;
	public GameObject GameTitle;
	public GameObject MainSceneControllerObject;
	public AudioClip LogoApperance;

	public GameObject SplashArrowPrefab;
	
	private GameObject _rune;

	private VerticesManager _verticesManager;

	private GameObject _blackHole;
	private GameObject _magicStar;

	private SpriteRenderer _mainTitleRenderer;

	Vector3 _center;

	private MainSceneController _sceneController;

	private GameObject _splashArrow;

	private GameObject _magic;

	void Start()
	{
        // Start only registers the logo sound and sets its volume; the sequence itself begins when
        // Initialize is called.
        Singleton<AudioController>.Instance.AddAudioClip(LogoApperance, string.Empty, false);

		Singleton<AudioController>.Instance.AddToMuted(LogoApperance);
		Singleton<AudioController>.Instance.SetVolume(LogoApperance, 0.1f);
	}

	public void Initialize()
	{
		GameTitle = GameObject.Find("game-logo");

		MainSceneControllerObject = GameObject.Find("Main Scene Controller");

		// _center is the shared spot where the completed rune, the magic star and the black hole
		// are placed.
		_center = QualitySetter.ApplyQuality(new Vector3(0, -2.49f, 0));

		_sceneController = MainSceneControllerObject.GetComponent<MainSceneController>();
		_sceneController.OnTransitionFromSplashScreen();

		_sceneController.GridScrollObject = GameObject.Find("Dynamic");

		CreateSplash();
	}

	private void CreateSplash()
	{
		Singleton<CurrentLevelNumber>.Instance.levelID = -1;

		_rune = (GameObject) Instantiate(RunePrefab);
		_verticesManager = _rune.GetComponent<VerticesManager>();
		_verticesManager.IsTouchEnabled = false;

		_verticesManager.Event_RuneComplete += (s,e) =>
		{
			_verticesManager.ShowCompleteState(_center);
		};

		_verticesManager.Event_ShowMagicStar += (s,e) =>
		{
			_magicStar = new GameObject("MagicStar");
			_magicStar.transform.position = _center;

			_magicStar.layer = LayerMask.NameToLayer("Controlls");

			var magicStarRenderer = _magicStar.AddComponent<SpriteRenderer>();
			magicStarRenderer.sortingLayerName = "Magic";
			magicStarRenderer.sprite = Singleton<TPSpritePool>.Instance["splash_magicDot.png"];
		};

		_verticesManager.Event_VerticesRemoved += (s,e) =>
		{
			DestroyRune();
		};

		// At 0% the arrow is shown again; any other value sets ShouldHide to true, and the check
		// first means the Animator parameter is written only when it changes.
		_verticesManager.Event_SetProcentOfRuneCompletion += (s,e) =>
		{
			if(e.ProcentOfRuneCompletion == 0)
			{
				_splashArrow.GetComponent<Animator>().SetBool("ShouldHide", false);
			}
			else if(!_splashArrow.GetComponent<Animator>().GetBool("ShouldHide"))
			{
				_splashArrow.GetComponent<Animator>().SetBool("ShouldHide", true);
			}
		};

		Vector3[] _verticesPositions = new Vector3[2];
		
		// Two vertices share x 0; on iPhone they are 3.89 apart (-0.37 to -4.26), elsewhere 2.8
		// (-1.25 to -4.05), before ApplyQuality scaling.
		if(QualitySetter.Is_iPhone())
		{
			_verticesPositions[0] = QualitySetter.ApplyQuality(new Vector3(0, -0.37f, 0));
			_verticesPositions[1] = QualitySetter.ApplyQuality(new Vector3(0, -4.26f, 0));
		}
		else
		{
			_verticesPositions[0] = QualitySetter.ApplyQuality(new Vector3(0, -1.25f, 0));
			_verticesPositions[1] = QualitySetter.ApplyQuality(new Vector3(0, -4.05f, 0));	
		}

		
		List<VertexInfo> _vertices = new List<VertexInfo>();
		List<int> ids= new List<int>();
		List<Vector3> scales = new List<Vector3>();

		for(int i = 0; i < 2; i++)
		{
			// One random uniform scale between 0.9 and 1 per vertex, the same on all three axes.
			var scale = UnityEngine.Random.Range(0.9f, 1f);
			scales.Add(new Vector3(scale, scale, scale));
			ids.Add(i + 1);
			_vertices.Add(new VertexInfo(){ID = i + 1, position = _verticesPositions[i]});
		}

		ShowTitle();
		// The three lists are parallel: index i holds the scale, ID and vertex info of one vertex,
		// with IDs 1 and 2.
		_verticesManager.ShowVerticesForSplash(scales, ids, _vertices);

        _splashArrow = Instantiate(SplashArrowPrefab) as GameObject;
	}

	private void DestroyRune()
	{
        Destroy(_splashArrow);
        
        // Only the VerticesManager component is destroyed here; the rune object stays until
        // ShowMenuItems destroys it.
        Destroy(_verticesManager);

        _magic = (GameObject) Instantiate(MagicPrefab);

        // iPad scales its position with ApplyQuality; iPhone5 and other devices use fixed unscaled
        // points that differ only in y, by 0.15.
        if (QualitySetter.iPad())
        {
	        _magic.transform.position = QualitySetter.ApplyQuality(new Vector3(-3.9f, -4.7f, 0));		
        }
	    else if(QualitySetter.iPhone5())
	    {
			_magic.transform.position = new Vector3(-2.68f, -2.62f);
	    }
	    else
	    {
			_magic.transform.position = new Vector3(-2.68f, -2.77f);			
	    }

    	var _magicController = _magic.GetComponent<FramesAnimation>();
		// Init has to come before SortingLayerName, because that setter reaches only frames
		// already built.
		_magicController.DelayBetweenFrames = 0.018f;
        _magicController.Init();
        _magicController.SortingLayerName = "Controls";

		_magicController.Event_AnimationEnded += (s,e) =>  
		{
			HideMagicStar();
		};

        // A new FramesAnimation starts at frame -1, so the first step shows frame 0.
        _magicController.RunAnimation();
	}

	private void HideMagicStar()
	{
		var _magicDotRenderer = _magicStar.GetComponent<SpriteRenderer>();
		// Tweens the star material to a fixed opaque colour over 0.25 s, then calls showBlackHole.
		HOTween.To(_magicDotRenderer.material, 0.25f, new TweenParms().Prop("color", new Color(57.0f/255.0f, 65.0f/255.0f, 138.0f/255.0f, 1)).OnComplete(showBlackHole));
	}

	private void showBlackHole()
	{
		var _magicDotRenderer = _magicStar.GetComponent<SpriteRenderer>();

		// Fades the star's alpha to 0 after a 0.2 s delay, keeping its RGB; the black hole below
		// is created at once and does not wait for this fade.
		HOTween.To(_magicDotRenderer.material, 0.25f, new TweenParms().Prop("color", new Color(_magicDotRenderer.material.color.r, _magicDotRenderer.material.color.g, _magicDotRenderer.material.color.b, 0)).Delay(0.2f));

        _blackHole = (GameObject) Instantiate(BlackHolePrefab);

        var _blackHoleController = _blackHole.GetComponent<BlackHoleController>();
        _blackHole.transform.localPosition = _center;

		// The black hole controller raises this when its child animation ends, which ends the
		// splash.
		_blackHoleController.Event_Animationended += (s,e) => 
		{
			ShowMenuItems();
		};

        _blackHoleController.CircleRenderer.sprite = Singleton<TPSpritePool>.Instance["splash_blackCircle.png"];
        _blackHoleController.ShadowRenderer.sprite = Singleton<TPSpritePool>.Instance["splash_blackCircleShadow.png"];
	}

	private void ShowTitle()
	{
		_mainTitleRenderer = GameTitle.GetComponent<SpriteRenderer>();
		
		if(QualitySetter.iPhone5())
		{
			GameTitle.transform.position -= new Vector3(0, 0.12f,0);
		}

		// Fades the title alpha to 1 over 4 s, linearly, after a 0.5 s delay, keeping its RGB; the
		// logo sound is started through OnStart.
		HOTween.To(_mainTitleRenderer, 4f, new TweenParms().Prop("color", new Color(_mainTitleRenderer.color.r, _mainTitleRenderer.color.g, _mainTitleRenderer.color.b, 1.0f)).Ease(EaseType.Linear).OnStart(PlaySound_LogoApperance).Delay(0.5f));
	}

	private void PlaySound_LogoApperance()
	{
		// The logo sound plays only when the AudioController reports it is not muted.
		if(!Singleton<AudioController>.Instance.IsMuted())
			Singleton<AudioController>.Instance.PlayAudioClip(LogoApperance);
	}

	private void ShowMenuItems()
	{
		// All splash objects go first; the scene controller is told the menu transition has ended
		// before this object is destroyed, which runs OnDestroy.
		Destroy(_blackHole);

		Destroy(_rune);
		Destroy(_magicStar);
		Destroy(_magic);

		_sceneController.OnTransitionToMenuSceneEnded(true);
		Destroy(this.gameObject);
	}

	private void OnDestroy()
	{
		// Any destruction of this object, not just the one in ShowMenuItems, unloads the start
		// resources.
		Singleton<TransitionController>.Instance.UnloadStartResources();
	}

}
