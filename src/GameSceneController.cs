/*
 * Runs the game scene as a state machine over GameStates, with handlers named after each state
 * plus an _EnterState, _ExitState or _Update suffix. Start builds the star particles, transition
 * rune, buttons and drop-down menu hooks, then enters StartState, which loads the monster and
 * falls through to GameFlow. Buttons and fast swipes call OnNext/OnPrev. These write the shared
 * CurrentLevelNumber singleton, tell the GameflowController, and pick a Transition_* state from
 * the current one. Each transition coroutine reloads the monster, scrolls the grid, updates the
 * pager and returns to GameFlow. GameFlow polls for completion and starts the LevelComplete chain
 * that shows the monster. Flags such as _isBtnNextClicked, _isMonsterLoaded and _graphIsCreated
 * carry information between the event handlers and those coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class GameSceneController : StateMachineBehaviourEx, IGridScrollContrtoller
{
	/// <summary>
	/// Normal path: StartState, then CreateLevelAfterTransition_WithCompletedLevel, then GameFlow,
	/// then LevelComplete, then LevelCompleteAnimation_Vertices, then
	/// LevelCompleteAnimation_ShowMonster. A level change jumps into one of the three Transition_*
	/// states, and each of them ends back in GameFlow.
	/// </summary>
	public enum GameStates
	{
		StartState,
		CreateLevelAfterTransition,
		CreateLevelAfterTransition_WithCompletedLevel,
		GameFlow,
		LevelComplete,
		LevelCompleteAnimation_Vertices,
		LevelCompleteAnimation_ShowMonster,
		Transition_OnLevelCompleted,
		Transition_OnGameFlow,
		Transition_OnGameFlowTransitionInNotEnded,
		EndState,
	}
	
	public int CountOfLevels;
	public MyMenuItem ButtonNext;
	public MyMenuItem ButtonPrev;
	public GridScroll ScrollObject;
	public PageIndicator Pager;
	
	public GameObject RunePrefab;
	public GameObject MonsterPrefab;
	public GameObject TransitionRunePrefab;
	public GameObject ParticleStarsPrefab;
	public GameObject ParticleBluredPrefab;
	public List<Sprite> SpritesForGame;
	
	public GameObject DustWhite1;
	public GameObject DustWhite2;
	
	private ParticleSystem _starsParticle1;
	private ParticleSystem _starsParticle2;
	/// <summary>
	/// Baselines read from maxParticles at creation; SetEmissionRate always scales from these, so
	/// repeated calls do not compound.
	/// </summary>
	private int _maxEmissionRate1;
	private int _maxEmissionRate2;
	
	private GameMonster _monster;
	private TransitionRune _transitionRune;
	private GameObject _whiteDust1;
	
	public GameObject GraphObject;
	private GameflowController _gameflowController;
	/// <summary>
	/// Set when OnNext/OnPrev has already switched the gameflow controller's level, so
	/// CreateLevelAfterTransition_WithCompletedLevel skips its own LoadLevel call.
	/// </summary>
	bool _graphIsCreated;
	Camera _mainCamera;
	
	public AudioClip GameBackSound;
	
	/// <summary>
	/// Chooses the scroll direction in every transition: true after a forward move (ScrollLeft),
	/// false after a backward move (ScrollRight).
	/// </summary>
	private bool _isBtnNextClicked;
	private GameObject _magicStar;
	private bool _isLevelInfoLoaded;
	/// <summary>
	/// Raised by the monster's events; coroutines spin on these after LoadingMonsterInfo resets
	/// them to false.
	/// </summary>
	private bool _isMonsterLoaded;
	private bool _isMonsterShowed;
	
	public GameObject DropDownMenuObject;
	private DropDownMenu _dropDownMenu;
	public bool IsTouchEnabled = true;
	
	// Use this for initialization
	void Start ()
	{	

		Singleton<AudioController>.Instance.PlayBackgroundMusic(GameBackSound, 2F, 0.5F, 0.0F);
		
		_mainCamera = Camera.main;
		
		var scrollGo = GameObject.Find("Dynamic");
		if (scrollGo != null)
		{
			ScrollObject = scrollGo.GetComponent<GridScroll>();
		}
		
		if(ScrollObject != null)
		{
			// The grid is set not to drag or handle swipes itself; this controller moves it
			// through ScrollLeft/ScrollRight during transitions.
			ScrollObject.BlockDrag = true;
			ScrollObject.SwipeAutoHandle = false;
		}
		
		CreateStarsParticleSystem();
		
		// Precondition: GraphObject must be assigned and carry a GameflowController, because the
		// lines below use it without further checks.
		if(GraphObject == null)
			Debug.LogError("GameSceneController: GraphObject must be non nil");
		
		_gameflowController = GraphObject.GetComponent<GameflowController>();
		if(_gameflowController == null)
			Debug.LogError("GameSceneController: GraphObject must have GameflowCOntroller component");
		
		_gameflowController.UseRemoteController = true;
		
		// This copied count is the upper bound that OnNext and OnPrev test the level ID against.
		Singleton<CurrentLevelNumber>.Instance.countOfLevels = _gameflowController.CountOfLevels;
		
		var transitionRuneObject = (GameObject)Instantiate(TransitionRunePrefab);
		_transitionRune = transitionRuneObject.GetComponent<TransitionRune>();
		
		SetupButtons();
		SetupDroDownMenu();
		
		// Set last, so the StartState handler finds the particles, rune, buttons and menu already
		// created.
		currentState = GameStates.StartState;
	}
	
	/// <summary>
	/// ButtonPrev is optional, while ButtonNext is required. The ButtonShowed handlers do nothing;
	/// only the click handlers change level.
	/// </summary>
	void SetupButtons()
	{
		ButtonNext.Event_ButtonShowed += (s, e) =>
		{
		};
		
		ButtonNext.Event_OnClicked += (s, e) =>
		{
			OnNext();
		};
		
		if(ButtonPrev != null)
		{
			ButtonPrev.Event_ButtonShowed += (s, e) =>
			{
			};
			
			ButtonPrev.Event_OnClicked += (s, e) =>
			{
				OnPrev();
			};
		}
	}
	
	void CreateStarsParticleSystem()
	{
		var particleStars = (GameObject)Instantiate(ParticleStarsPrefab);
		particleStars.transform.position = Vector2.zero;
		// Both particle systems are drawn on the "EffectStars" sorting layer.
		particleStars.renderer.sortingLayerName = "EffectStars";
		_starsParticle1 = particleStars.GetComponent<ParticleSystem>();
		_maxEmissionRate1 = _starsParticle1.maxParticles;
		_starsParticle1.Play();
		
		var particleBlured = (GameObject)Instantiate(ParticleBluredPrefab);
		particleBlured.transform.position = Vector2.zero;
		particleBlured.renderer.sortingLayerName = "EffectStars";
		_starsParticle2 = particleBlured.GetComponent<ParticleSystem>();
		_maxEmissionRate2 = _starsParticle2.maxParticles;
		_starsParticle2.Play();
	}
	
	void OnEnable()
	{
		// OnEnable subscribes to swipes; OnDisable and OnDestroy both unsubscribe. Removing a
		// handler twice is a no-op for C# events.
		SubscribeToSwipe();
	}
	
	private void OnDisable()
	{
		UnsubscribeFromSwipe();
		UnsubscribeToDropDownMenuDelegates();
	}
	
	public void OnTransitionFromGameSceneStarted()
	{
		Singleton<AudioController>.Instance.StopBackgroundMusic();
	}
	
	public void OnTransitionToGameSceneEnded()
	{
		
	}

	void OnDestroy()
	{
		UnsubscribeFromSwipe();
		UnsubscribeToDropDownMenuDelegates();
		
		if(_starsParticle1 != null)
			Destroy(_starsParticle1.gameObject);
		if(_starsParticle2 != null)
			Destroy(_starsParticle2.gameObject);
		
		Destroy(_monster);
		Destroy(_transitionRune);
		
		Destroy(_magicStar);
		
		if(ButtonNext != null)
			Destroy(ButtonNext.gameObject);
	}
	
	bool IsLevelAvaliable(int id)
	{
		// A level counts as available for any MenuData state other than Disabled.
		return Singleton<MenuData>.Instance.LevelState(id) != MenuElementState.Disabled;
	}
	
	/// <summary>
	/// For example, with levelID 5 and level 6 not Disabled, levelID becomes 6, the gameflow
	/// controller advances, and the scene enters a transition. withRuneTransition is not read.
	/// </summary>
	public void OnNext(bool withRuneTransition = false)
	{
		if (Singleton<CurrentLevelNumber>.Instance.levelID == Singleton<CurrentLevelNumber>.Instance.countOfLevels)
		{
			return;
		}

		// The clamp ceiling is the literal 30, not countOfLevels. At level 30 the next ID clamps
		// back to 30, equals the current ID, and the guard below returns.
		int nextLevelID = Mathf.Clamp(Singleton<CurrentLevelNumber>.Instance.levelID + 1, 1, 30);
		// if next level equals current, then we're on the last opened level and it is wrong to call Next
		if(nextLevelID == Singleton<CurrentLevelNumber>.Instance.levelID || !IsLevelAvaliable(nextLevelID))
			return;
		
		Singleton<CurrentLevelNumber>.Instance.levelID = nextLevelID;
		_gameflowController.OnNext();
		_graphIsCreated = true;
		_isBtnNextClicked = true;

		SetNewStateAfterLevelChanging();
	}
	
	public void OnPrev(bool withRuneTransition = false)
	{
		if (Singleton<CurrentLevelNumber>.Instance.levelID == 1)
		{
			return;
		}
		
		// For example, at level 4 this gives 3. Levels below 2 never reach this line because of
		// the early return above.
		int levelID = Mathf.Clamp(Singleton<CurrentLevelNumber>.Instance.levelID - 1, 1, Singleton<CurrentLevelNumber>.Instance.countOfLevels);
		if(!IsLevelAvaliable(levelID))
			return;
		
		Singleton<CurrentLevelNumber>.Instance.levelID = levelID;
		_gameflowController.OnPrev();
		_graphIsCreated = true;
		_isBtnNextClicked = false;
		
		SetNewStateAfterLevelChanging();
	}
	
	/// <summary>
	/// Buttons are hidden here and shown again only when the new monster raises its full-animation
	/// event. The next state depends on the current one. From LevelComplete or Vertices it goes to
	/// Transition_OnGameFlow. From ShowMonster it goes to Transition_OnLevelCompleted, which first
	/// hides the visible monster. From a running Transition_OnGameFlow it goes to the NotEnded
	/// variant. Any other state goes to Transition_OnGameFlow.
	/// </summary>
	void SetNewStateAfterLevelChanging()
	{
		ButtonNext.HideButton();
		if(ButtonPrev != null)
			ButtonPrev.HideButton();
		
		if (currentState.Equals(GameStates.LevelComplete) || currentState.Equals(GameStates.LevelCompleteAnimation_Vertices))
		{
			currentState = GameStates.Transition_OnGameFlow;
		}
		else if (currentState.Equals(GameStates.LevelCompleteAnimation_ShowMonster))
		{
			currentState = GameStates.Transition_OnLevelCompleted;
		}
		else if (currentState.Equals(GameStates.Transition_OnGameFlow) || currentState.Equals(GameStates.Transition_OnGameFlowTransitionInNotEnded))
		{
			currentState = GameStates.Transition_OnGameFlowTransitionInNotEnded;
		}
		else
		{
			currentState = GameStates.Transition_OnGameFlow;
		}
	}
	
	public bool CanScrollLeft()
	{
		return Singleton<CurrentLevelNumber>.Instance.levelID > 1;
	}
	
	public bool CanScrollRight()
	{
		// True through level 30, which matches the hard clamp in OnNext.
		return Singleton<CurrentLevelNumber>.Instance.levelID < 31;
	}
	
	public bool IsScrollBlocked(Gesture g)
	{
		return false;
	}

	void SubscribeToSwipe()
	{
		EasyTouch.On_SwipeEnd += OnSwipeEnd;
	}

	void UnsubscribeFromSwipe()
	{
		EasyTouch.On_SwipeEnd -= OnSwipeEnd;
	}
	
	void OnSwipeEnd(Gesture g)
	{
		// Swipes are ignored once the gameflow controller reports completion has started, or while
		// the drop-down menu has disabled touch.
		if (_gameflowController.IsCompletingStarted || !IsTouchEnabled)
		{
			return;
		}
		
		var startSwipeVector = _mainCamera.ScreenToWorldPoint(g.startPosition);
		var endSwipeVector = _mainCamera.ScreenToWorldPoint(g.position);
		var deltaVector = endSwipeVector - startSwipeVector;

		var time = g.actionTime;

		// The distance is measured in world units after camera conversion. For example, a 0.15 s
		// swipe with deltaVector.x = -4.0 counts as fast and calls OnNext. A swipe with x = -2.0,
		// or one lasting 0.3 s, does nothing.
		var isGestureFast = time < 0.2f && Mathf.Abs(deltaVector.x) >= 3.84f;
		if(isGestureFast)
		{
			
			// Direction comes from the whole swipe's deltaVector: a positive x moves back a level,
			// anything else moves forward.
			if(deltaVector.x > 0)
			{
				OnPrev();
			}
			else
			{
				OnNext();
			}
		}
	}
	
	public void OnBackgroundSwipeLeft()
	{
		OnNext();
	}
	
	public void OnBackgroundSwipeRight()
	{
		OnPrev();
	}
	
	public void ShowMagicStar()
	{
		// Any previous star is destroyed first, so only one MagicStar object is kept referenced.
		Destroy(_magicStar);
		_magicStar = new GameObject("MagicStar");
		_magicStar.transform.localScale = new Vector3(2,2,2);
		var spriteRenderer = _magicStar.AddComponent<SpriteRenderer>();
		spriteRenderer.sortingLayerName = "Magic";
		spriteRenderer.sprite = TPSprite.SpriteByName(SpritesForGame, "game_magicDot");
	}
	
	public void SetProcentOfRuneCompletion(object objK)
	{
		// The argument must be a boxed float; unboxing any other type throws InvalidCastException.
		float k = (float)objK;
		// Clamping keeps at least 30% of the stars. For example, k = 0.1 becomes 0.3, and a
		// baseline of 1000 particles becomes 300.
		k = Mathf.Clamp(k, 0.3f, 1.0f);
		SetEmissionRate(k);
	}
	
	void SetEmissionRate(float k)
	{
		if (_starsParticle1 != null)
		{
			// The cast truncates: 0.3 × 333 = 99.9 gives 99. The monster-shown handler passes 0,
			// which sets both limits to zero.
			_starsParticle1.maxParticles = (int)(_maxEmissionRate1 * k);
		}
		if (_starsParticle2 != null)
		{
			_starsParticle2.maxParticles = (int)(_maxEmissionRate2 * k);
		}
	}

	private void ClearLevel()
	{

		Destroy(_monster);
	}
	
	/// <summary>
	/// Each entry is a uniform scale with the same value on all three axes, drawn between
	/// GameVertex.MinVertexScale and 1.
	/// </summary>
	static List<Vector3> randomScales(int size)
	{
		var scales = new List<Vector3>();
		for (int i = 0; i < size; i++)
		{
			float scale = Random.Range(GameVertex.MinVertexScale, 1f);
			scales.Add(new Vector3(scale, scale, scale));
		}
		return scales;
	}
	
	private void LoadingLevelInfo()
	{
		// The flag is set synchronously, so the wait loops that follow a call to this method
		// finish at once.
		_isLevelInfoLoaded = true;
	}
	
	/// <summary>
	/// Flags are reset before the old monster is replaced, so callers waiting on _isMonsterLoaded
	/// wait for the new monster's event. The monster ID is looked up from the current level ID.
	/// </summary>
	private void LoadingMonsterInfo()
	{
		_isMonsterShowed = false;
		_isMonsterLoaded = false;
		Destroy(_monster);
		var monsterID = MonstersLevelsInfo.GameMonsterID(Singleton<CurrentLevelNumber>.Instance.levelID);
		
		var monsterObject = (GameObject)Instantiate(MonsterPrefab);
		_monster = monsterObject.GetComponent<GameMonster>();
		_monster.Init(monsterID);
		
		_monster.Event_OnMonsterLoaded += (s, e) =>
		{
			_isMonsterLoaded = true;
		};
		_monster.Event_MonsterShowed += (s, e) =>
		{
			_isMonsterShowed = true;
			SetEmissionRate(0F);
			Destroy(_magicStar);
		};
		// The full-animation event is the only place these buttons are shown again after
		// SetNewStateAfterLevelChanging hides them.
		_monster.Event_MonsterFullAnimationShowed += (s, e) =>
		{
			ButtonNext.ShowButton();
		};
		_monster.Event_MonsterFullAnimationShowed += (s, e) =>
		{
			if(ButtonPrev != null)
				ButtonPrev.ShowButton();
		};
	}
	
	#region Game states

	IEnumerator StartState_EnterState()
	{
		// animation of vanishing logo, when game enters to game scene from menu (if we don't have a transition animation)
		var logo = GameObject.Find("game-logo");
		
		if(logo!=null)
		{
			var logoRenderer = logo.GetComponent<SpriteRenderer>();
			
			HOTween.To(logoRenderer, 0.5F, new TweenParms()
								.Prop("color", new Color(logoRenderer.color.r, logoRenderer.color.g, logoRenderer.color.b, 0.0F))
								.Ease(EaseType.EaseInOutCubic)
								.Delay(0.5F));
			// The 1 s wait covers the tween's 0.5 s delay plus its 0.5 s fade.
			yield return new WaitForSeconds(1F);
		}
		
		LoadingLevelInfo();
		while(!_isLevelInfoLoaded) yield return null;
		
		LoadingMonsterInfo();
		while(!_isMonsterLoaded) yield return null;
		
		// The first level goes through the WithCompletedLevel path, so LoadLevel runs once unless
		// a level change has already set _graphIsCreated.
		currentState = GameStates.CreateLevelAfterTransition_WithCompletedLevel;
		yield return null;
	}
	void StartState_ExitState ()
	{

	}
	
	IEnumerator CreateLevelAfterTransition_EnterState ()
	{
		
		// The rune is removed before play resumes in GameFlow.
		_transitionRune.RemoveTransitionRune();
		currentState = GameStates.GameFlow;
		yield return null;
	}
	
	
	void CreateLevelAfterTransition_ExitState ()
	{

	}
	
	IEnumerator CreateLevelAfterTransition_WithCompletedLevel_EnterState ()
	{
		if (!_graphIsCreated)
		{
			_gameflowController.LoadLevel(Singleton<CurrentLevelNumber>.Instance.levelID);
			_graphIsCreated = true;
		}
		currentState = GameStates.GameFlow;
		yield return null;
	}
	
	
	void CreateLevelAfterTransition_WithCompletedLevel_ExitState ()
	{
	}
	
	IEnumerator GameFlow_EnterState ()
	{
		yield return null;
	}
	
	void GameFlow_Update ()
	{
		// Completion is polled every update; this is the only shown entry into LevelComplete.
		if (_gameflowController.IsCompleted)
		{
			currentState = GameStates.LevelComplete;
		}
	}
	
	void GameFlow_ExitState ()
	{

	}
	
	IEnumerator LevelComplete_EnterState ()
	{
		// The music is dimmed to 0.15 for the completion sequence.
		Singleton<AudioController>.Instance.SetBackgroundMusicVolume(0.15F);
		
		currentState = GameStates.LevelCompleteAnimation_Vertices;
		yield return null;
	}
	
	void LevelComplete_ExitState ()
	{
		
	}
	
	IEnumerator LevelCompleteAnimation_Vertices_EnterState ()
	{
		currentState = GameStates.LevelCompleteAnimation_ShowMonster;
		yield return null;
	}
	
	void LevelCompleteAnimation_Vertices_ExitState ()
	{
		
	}
	
	IEnumerator LevelCompleteAnimation_ShowMonster_EnterState ()
	{
		// The scene stays in this state after showing the monster. Only a level change leaves it,
		// and SetNewStateAfterLevelChanging maps that to Transition_OnLevelCompleted.
		_monster.ShowMonster();
		yield return null;
	}
	
	void LevelCompleteAnimation_ShowMonster_ExitState ()
	{
		Destroy(_magicStar);
	}
	
	
	/// <summary>
	/// Timeline when a monster exists: hide it and spawn dust, wait 0.5 s, scroll, wait 0.5 s, load
	/// the next monster and update the pager. It then waits 1 s, removes the dust, and waits a
	/// final 1 s before the level is created. That totals about 3 s plus loading time.
	/// </summary>
	IEnumerator Transition_OnLevelCompleted_EnterState ()
	{
		LoadingLevelInfo();
		while(!_isLevelInfoLoaded) yield return null;
		
		if (_monster != null)
		{
			_monster.HideAnimated();
			_isMonsterShowed = false;
			_whiteDust1 = (GameObject)Instantiate(DustWhite1);
			// animation of hide monster			
			yield return new WaitForSeconds(0.5F);
			
			if(_isBtnNextClicked)
			{
				// A forward move scrolls the grid left; a backward move scrolls it right.
				if(ScrollObject!=null)
					ScrollObject.ScrollLeft(1F, -0F);
			}
			else
			{
				if(ScrollObject != null)
					ScrollObject.ScrollRight(1F, 0F);
			}
			
			yield return new WaitForSeconds(0.5F);
			LoadingMonsterInfo();
			while(!_isMonsterLoaded) yield return null;
			
			Pager.CurrentPage = Singleton<CurrentLevelNumber>.Instance.levelID;
			
			Destroy(_magicStar);
			
			yield return new WaitForSeconds(1F);
			Destroy(_whiteDust1);
		}
		
		yield return new WaitForSeconds(1);
		currentState = GameStates.CreateLevelAfterTransition_WithCompletedLevel;
		yield return null;
	}
	
	
	void Transition_OnLevelCompleted_ExitState ()
	{
	}
	
	IEnumerator Transition_OnGameFlow_EnterState ()
	{
		LoadingLevelInfo();
		while(!_isLevelInfoLoaded) yield return null;
		
		LoadingMonsterInfo();
		while(!_isMonsterLoaded) yield return null;
		
		// changing numbers after loading new level info (and making sure, that all other animations are completed)
		Pager.CurrentPage = Singleton<CurrentLevelNumber>.Instance.levelID;

		Destroy(_magicStar);
		
		// Unlike Transition_OnLevelCompleted, the scroll here starts only after the new monster
		// has loaded, and no hide animation is played.
		if(_isBtnNextClicked)
		{
			if(ScrollObject != null)
				ScrollObject.ScrollLeft(1F, -0F);
		}
		else
		{
			if(ScrollObject != null)
				ScrollObject.ScrollRight(1F, 0F);
		}
		
		yield return new WaitForSeconds(1F);
		
		currentState = GameStates.CreateLevelAfterTransition;
		yield return null;
	}
	
	
	void Transition_OnGameFlow_ExitState ()
	{
	}
	
	IEnumerator Transition_OnGameFlowTransitionInNotEnded_EnterState ()
	{
		// The pager is updated first here, because this state interrupts a transition that was
		// already running.
		Pager.CurrentPage = Singleton<CurrentLevelNumber>.Instance.levelID;
		
		LoadingLevelInfo();
		while(!_isLevelInfoLoaded) yield return null;
		
		LoadingMonsterInfo();
		while(!_isMonsterLoaded) yield return null;
		
		// The magic star is kept while the transition rune is still shown, and destroyed
		// otherwise.
		if(_transitionRune.IsRuneShowed)
		{
		}
		else
		{
			// remove magic star if the starts were brused
			Destroy(_magicStar);
		}
		if(_isBtnNextClicked)
		{
			if(ScrollObject != null)
				ScrollObject.ScrollLeft(1F, -0F);
		}
		else
		{
			if(ScrollObject != null)
				ScrollObject.ScrollRight(1F, 0F);
		}
		yield return new WaitForSeconds(1F);
		
		currentState = GameStates.CreateLevelAfterTransition;
		yield return null;
	}
	
	
	void Transition_OnGameFlowTransitionInNotEnded_ExitState ()
	{
	}
	
	IEnumerator EndState_EnterState ()
	{
		// ClearLevel destroys the monster reference, and the line below still calls StopSounds on
		// it.
		ClearLevel();
		_monster.StopSounds();
		
		yield return null;
		
	}
	void EndState_ExitState ()
	{
	}
	
	#endregion // game states
	
	/// <summary>
	/// Returns how long the caller should wait: 0.5 when a shown monster starts hiding, otherwise
	/// 0. Any leftover dust is destroyed first, so at most one dust object is referenced at a time.
	/// </summary>
	public float HideMonsterAtTransition()
	{
		if(_whiteDust1 != null)
		{
			Destroy(_whiteDust1);
		}
		if (_monster != null && _isMonsterShowed)
		{
			_monster.HideAnimated();
			_isMonsterShowed = false;
			_whiteDust1 = (GameObject)Instantiate(DustWhite1);
			return 0.5F;
		}
		return 0f;
	}

	public void DestoryDust()
	{
		if(_whiteDust1 != null)
		{
			Destroy(_whiteDust1);
		}
	}
	
	#region Drop down menu
	
	/// <summary>
	/// The menu comes from the inspector field or, failing that, from the object tagged "Drop Down
	/// Menu". Without it, touch is never toggled by the menu.
	/// </summary>
	public void SetupDroDownMenu()
	{
		if(DropDownMenuObject == null)
		{
			DropDownMenuObject = GameObject.FindWithTag("Drop Down Menu");
		}
		
		if(DropDownMenuObject != null)
		{
			_dropDownMenu = DropDownMenuObject.GetComponent<DropDownMenu>();
			SubscribeToDropDownMenuDelegates();
		}
		else
		{
			Debug.LogWarning("MenuController: DropDownMenuObject is null. No DropDownMenu delegates handling will occur");
		}
	}
	
	void SubscribeToDropDownMenuDelegates()
	{
		if(_dropDownMenu != null)
		{
			_dropDownMenu.OnDropDownShowing += OnDropDownShowing;
			_dropDownMenu.OnDropDownHiding += OnDropDownHiding;
		}
	}
	
	void UnsubscribeToDropDownMenuDelegates()
	{
		if(_dropDownMenu != null)
		{
			_dropDownMenu.OnDropDownShowing -= OnDropDownShowing;
			_dropDownMenu.OnDropDownHiding -= OnDropDownHiding;
		}
	}
	
	void OnDropDownShowing()
	{
		SetIsTouchEnabled(false);
	}
	
	void OnDropDownHiding()
	{
		SetIsTouchEnabled(true);
	}
	
	/// <summary>
	/// The swipe guard and the gameflow controller's flag are kept in step, so an open menu blocks
	/// both swipes and game touches.
	/// </summary>
	void SetIsTouchEnabled(bool isEnabled)
	{
		IsTouchEnabled = isEnabled;
		_gameflowController.IsTouchEnabled = isEnabled;
	}
	
	#endregion DropDownMenu
}
