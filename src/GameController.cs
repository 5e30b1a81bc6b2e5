/*
 * Runs one game scene as a small state machine: Start enters Init, which builds particles, the
 * next button, the drop-down menu hooks, the pager, the first graph of the level and a progress
 * indicator, then switches to Gameflow. Each level is a list of graph IDs, and GFController
 * reports graph state changes back through OnGraphStateChange. Each completed graph advances
 * graphIndex until the list runs out, and then the Monster state shows the level's monster or
 * leaves for the gallery. Swipes and the next button both go through OnLevelChange and the
 * OnLevelChanging coroutine, which swap graphIDs and rebuild the scene for the new level. Touch is
 * gated by IsTouchEnabled, which SetIsTouchEnabled mirrors into GFController.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class GameController : Singleton<GameController>
{
	public List<Sprite> SpritesForGame = new List<Sprite>();

	public bool IsTouchEnabled = true;

	/// <summary>
	/// Serialized so it shows in the Inspector, but code assigns it only through currentState so
	/// that StateEnter and StateExit run.
	/// </summary>
	[SerializeField]
	private States 				_currentState;

	/// <summary>
	/// Both OnEnable and InitGameFlow subscribe to GFController, so this flag keeps the handler
	/// from being attached twice.
	/// </summary>
	private bool _isGFSubscribed;

	private GameObject			_particle;
	private GameObject			_particle2;
	/// <summary>
	/// Captured once in InitParticles as the full emission rates; SetEmissionRate scales them by a
	/// 0..1 factor.
	/// </summary>
	private float 				_maxEmissionRate2;
	private float 				_maxEmissionRate;
	private ProgressIndicator 	_progressIndicator;
	private GameMonster 		_monster;
	private GameObject 			_whiteDust1;
	
	private DropDownMenu 		_dropDownMenu;
	
	private bool 				_swiped;
	private Camera 				_mainCamera;
	private GameObject 			_magicStar;
			
	/// <summary>
	/// Set by OnLevelChange and cleared near the end of OnLevelChanging; any level request in
	/// between is dropped.
	/// </summary>
	private bool blockLevelChanging;

	/// <summary>
	/// Index into graphIDs of the graph being played; reset to 0 whenever graphIDs is replaced.
	/// </summary>
	private int 				graphIndex 				= 0;

	public GameflowController 	GFController;
	
	public MyMenuItem 			ButtonNext;
	public GridScroll 			ScrollObject;
	public PageIndicator 		Pager;
	
	/// <summary>
	/// Levels per scroll page of the grid, used by the modulo tests in OnNext and OnPrev.
	/// </summary>
	public int		 			ScrollEvery 			= 10;

	public GameObject 			MonsterPrefab;
	public GameObject 			TransitionRunePrefab;

	public GameObject 			ParticleStars;
	public GameObject 			ParticleBlured;
	
	public GameObject 			DustWhite1;
	
	public AudioClip 			GameBackSound;
	
	public AudioClip 			EvilSound;

	public GameObject			DropDownMenuObject;

	private List<int> 			graphIDs;

	private enum States
	{
		DoNothing,
		Init,
		Gameflow,
		Monster
	}

	/// <summary>
	/// StateExit runs only on a real change, but StateEnter runs on every assignment, so assigning
	/// the same state again enters it again.
	/// </summary>
	private States currentState
	{
		get
		{
			return _currentState;
		}
		set
		{
			if(_currentState != value)
			{
				StateExit(_currentState);
			}
			_currentState = value;
			StateEnter(_currentState);
		}
	}
	
	private void StateEnter(States aState)
	{
		switch (aState)
		{
		case States.Init:
			Init();
			break;
		case States.Monster:
			// Levels up to 30 load a monster in this scene; any higher level disables EasyTouch
			// and transitions to the gallery scene instead.
			if(CurrentLevelID <= 30)
			{
				LoadMonster();
			}
			else
			{
				EasyTouch.SetEnabled(false);
				
				TransitionController.Instance.TransitionToGallerySceneForRepainting();
			}
			break;
		default:
			break;
		}
	}
	
	private void StateUpdate(States aState)
	{
		switch (aState)
		{
		default:
			break;
		}
	}
	
	private void StateExit(States aState)
	{
		switch (aState)
		{
		default:
			break;
		}
	}

	private void SubscribeToGFDelegates()
	{
		if(!_isGFSubscribed && GFController != null)
		{
			GFController.OnGraphStateChange += this.OnGraphStateChange;
			_isGFSubscribed = true;
		}
	} 
	
	private void UnsubscribeFromGFDelegates()
	{
		if(_isGFSubscribed && GFController != null)
		{
			GFController.OnGraphStateChange -= this.OnGraphStateChange;
			_isGFSubscribed = false;
		}
	} 
	
	/// <summary>
	/// Default re-enables touch and FoldingAnimation disables it, so input stays off while a graph
	/// folds; Complete advances to the next graph.
	/// </summary>
	private void OnGraphStateChange(GraphView.States stateFrom, GraphView.States stateTo)
	{
		if(stateTo == GraphView.States.Default)
		{
			EasyTouch.SetEnabled(true);
		}
		
		if(stateTo == GraphView.States.FoldingAnimation)
		{
			EasyTouch.SetEnabled(false);
		}
		
		if(stateTo == GraphView.States.Complete)
		{
			OnGraphCompletion ();
		}
	}

	private void Start()
	{
		currentState = States.Init;	
	}
	
	private void Update()			
	{
		StateUpdate(currentState);
	}
	
	private void OnEnable()
	{
		SubscribeToSwipe();
		SubscribeToDropDownMenuDelegates();
		SubscribeToGFDelegates();
	}
	
	private void OnDisable()
	{
		UnsubscribeFromSwipe();
		UnsubscribeToDropDownMenuDelegates();
		UnsubscribeFromGFDelegates();
	}

	/// <summary>
	/// Unsubscribes from all three event sources before tearing down, and zeroes particle emission
	/// before the monster, magic star and next button are destroyed.
	/// </summary>
	public override void OnDestroy()
	{
		UnsubscribeFromSwipe();
		UnsubscribeToDropDownMenuDelegates();
		UnsubscribeFromGFDelegates();
		
		SetEmissionRate(0.0f);
		//Сюда ничего не добавлять больше
		Destroy(_monster);
		Destroy(_magicStar);
		
		if(ButtonNext != null)
		{
			Destroy(ButtonNext.gameObject);
		}
		
		base.OnDestroy();
	}
	
	/// <summary>
	/// The level's graph ID is passed through GraphPermutation.GraphID before loading, and the
	/// previous graph is destroyed first.
	/// </summary>
	private void LoadGraph(int id)
	{
		GFController.DestroyCurrentGraph();	
		GFController.LoadLevel(GraphPermutation.GraphID(id));
	}
	
	private void OnLevelCompletion()
	{
		// Levels up to 30 record completion and drop the progress indicator; higher levels take
		// the boss path and disable touch instead.
		if(CurrentLevelID <= 30)
		{
			//Помечаем уровень, как проходимый если пройден
			Singleton<MenuData>.Instance.MarkLevelCompletion(CurrentLevelID, 30);

			Destroy(_progressIndicator.gameObject);
		}
		else
		{
			Singleton<MenuData>.Instance.SetBossCompleted(true);
			
			EasyTouch.SetEnabled(false);	
		}
	}
	
	/// <summary>
	/// Example with three graphs: completing index 0 sets graphIndex to 1 and loads graphIDs[1];
	/// completing index 2 sets it to 3, which equals Count, so the level completes and the state
	/// becomes Monster.
	/// </summary>
	private void OnGraphCompletion()
	{
		//Помечаем пройденный граф
		if(_progressIndicator != null)
		{
			_progressIndicator.MarkCompleted(graphIndex);
		}
		
		//Переходим к следующему графу
		graphIndex++;
		
		if(graphIndex >= graphIDs.Count)
		{
			OnLevelCompletion();
			
			
			currentState = States.Monster;
		}
		else
		{
		
			// The delegate reads graphIndex when it runs, 0.36 s later on the main thread, not the
			// value it had when it was queued.
			Loom.QueueOnMainThread(delegate
			{
				LoadGraph(graphIDs[graphIndex]);
				if(_progressIndicator != null)
				{
					_progressIndicator.MarkCurrent(graphIndex);
				}
			}, 0.36f);
		}
	}
	
	private int CurrentLevelID
	{
		get
		{
			return CurrentLevelNumber.Instance.levelID;
		}
	}
	
	/// <summary>
	/// InitGameFlow must run before InitProgressIdicator, because the indicator is sized from
	/// graphIDs.Count, which InitGameFlow fills.
	/// </summary>
	private void Init()
	{
		AudioController.Instance.PlayBackgroundMusic(GameBackSound, 2.0f, 0.5f, 0f);	
		
		ScrollObject = FindObjectOfType<GridScroll>();	
		
		if(ScrollObject == null)
		{
			Debug.LogError("Couldn't find GridScroll Object");
		}
		
		// Dragging and automatic swipe handling on the grid are turned off because swipes are
		// handled here in OnSwipeEnd.
		ScrollObject.BlockDrag = true;
		ScrollObject.SwipeAutoHandle = false;
		
		InitParticles();
		InitNextButton();
		InitDropDownMenu();
		InitPager();
		InitGameFlow();
		InitProgressIdicator();
		
		currentState = States.Gameflow;
	}
	
	private void InitParticles()
	{
		_particle = (GameObject)Instantiate(ParticleStars);
		_particle.AddComponent<DestroyerChild>();
		_particle.transform.position = Vector2.zero;
		_particle.renderer.sortingLayerName = "EffectStars";
		
		
		_particle2 = (GameObject)Instantiate(ParticleBlured);
		_particle2.AddComponent<DestroyerChild>();
		_particle2.transform.position = Vector2.zero;
		_particle2.renderer.sortingLayerName = "EffectStars";
		
		// Read right after instantiation, so these are the prefabs' own rates, which serve as the
		// 100% values.
		_maxEmissionRate = _particle.GetComponent<ParticleSystem>().emissionRate;
		_maxEmissionRate2 = _particle2.GetComponent<ParticleSystem>().emissionRate;
	}
	
	private void InitGameFlow()
	{
		graphIDs = LevelGraphMap.GraphsForLevel(CurrentLevelID);
		
		graphIndex = 0;
		LoadGraph(graphIDs[graphIndex]);
		
		SubscribeToGFDelegates();
	}

	private void InitNextButton()
	{

		// The iPhone5 branch is tested first; other devices keep the button's existing
		// RelativePosition.
		if(QualitySetter.iPhone5())
		{
			var newPosition = ButtonNext.GetComponent<RelativePosition>();
			newPosition.GravityX = RelativePosition.XGravity.Right;
			newPosition.GravityY = RelativePosition.YGravity.Top;
			newPosition.Position = new Vector2(-0.25f, 0.13f);

		}
		else if(QualitySetter.Is_iPhone())
		{
			var newPosition = ButtonNext.GetComponent<RelativePosition>();
			newPosition.GravityX = RelativePosition.XGravity.Right;
			newPosition.GravityY = RelativePosition.YGravity.Top;
			newPosition.Position = new Vector2(-1.33f, -1.67f);
		}
		
		ButtonNext.Event_ButtonShowed += (object s, System.EventArgs e) => {
		};
		
		ButtonNext.Event_OnClicked += (object s, System.EventArgs e) => {
			OnNext();
		};
	}

	private void InitProgressIdicator()
	{
		// Any existing indicator is destroyed first so that calling this again does not leave a
		// duplicate behind.
		if(_progressIndicator != null)
		{
			Destroy(_progressIndicator.gameObject);
		}
		//Если уровень босса, тогда ничего не создавать
		if(CurrentLevelID == 31) return;
		
		GameObject _progressIndicatorObj = new GameObject("Progress Indicator");
		_progressIndicatorObj.layer = 27;
		_progressIndicatorObj.AddComponent<DestroyerChild>();
		_progressIndicator = _progressIndicatorObj.AddComponent<ProgressIndicator>();
		
		_progressIndicator.Dot0 = TPSpritePool.Instance["level_progress0.png"];
		_progressIndicator.Dot1 = TPSpritePool.Instance["level_progress1.png"];
		_progressIndicator.Dot2 = TPSpritePool.Instance["level_progress2.png"];
		
		// Creates one mark per graph of the level and highlights the first one.
		_progressIndicator.Init(graphIDs.Count);
		_progressIndicator.MarkCurrent(0);
	}
	
	private void InitPager()
	{
		Pager.gameObject.SetActive(true);
		
		if(QualitySetter.iPhone5())
		{
			Pager.transform.position = new Vector3(0.0f, -4.83f, 0.0f);
		}
		else if(QualitySetter.Is_iPhone())
		{
			Pager.transform.position = new Vector3(0.0f, -4.01f, 0.0f);
		}
		
		// Only level 31 gets a 31-page pager; every other level shows 30 pages.
		if(CurrentLevelID == 31)
		{
			Pager.CountOfPages = 31;
		}
		else
		{
			Pager.CountOfPages = 30;
		}
		Pager.CurrentPage = CurrentLevelID;
	}

	public void OnTransitionToGameSceneEnded()
	{
		
	}
	
	/// <summary>
	/// In Gameflow the graph is hidden only from its Default state; in Monster the monster is
	/// animated away with dust. Music stops and the progress indicator is hidden in either case.
	/// </summary>
	public void OnTransitionFromGameSceneStarted()
	{
		if(currentState == States.Gameflow)
		{			
			if(GFController.state == GraphView.States.Default)
			{
				GFController.HideGraph();
			}else
			{
				Debug.LogError("Define hiding for other states");
			}
		}
		
		if(currentState == States.Monster)
		{
			HideMonster();
		}
		
		Pager.gameObject.GetComponent<LoadingManagerChild>().enabled = true;
		
		AudioController.Instance.StopBackgroundMusic();
		
		if(_progressIndicator != null)
		{
			_progressIndicator.Hide(true);
		}
	}

	public float EndGameOnTransition()
	{
		return 0.0f;
	}

	/// <summary>
	/// Falls back to a tag lookup when nothing is assigned. Subscribing here matters because
	/// OnEnable runs before Start, when _dropDownMenu was still null.
	/// </summary>
	private void InitDropDownMenu()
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

	private void SubscribeToDropDownMenuDelegates()
	{
		if(_dropDownMenu != null)
		{
			_dropDownMenu.OnDropDownShowing += this.OnDropDownShowing;
			_dropDownMenu.OnDropDownHiding += this.OnDropDownHiding;
		}
	}
	
	private void UnsubscribeToDropDownMenuDelegates()
	{
		if(_dropDownMenu != null)
		{
			_dropDownMenu.OnDropDownShowing -= this.OnDropDownShowing;
			_dropDownMenu.OnDropDownHiding -= this.OnDropDownHiding;
		}
	}
	
	private void OnDropDownShowing()
	{
		SetIsTouchEnabled(false);

		if(_monster != null)
		{
			if(QualitySetter.Is_iPhone() && _monster.IsMonsterShowed)
			{
				ButtonNext.gameObject.SetActive(false);
			}
		}
		
		if(_progressIndicator != null)
		{
			_progressIndicator.Hide(false);
		}
	}
	
	/// <summary>
	/// The auto-hide coroutine was started by name in LoadMonster, so stopping it by the same name
	/// cancels a pending hide once the menu closes on its own.
	/// </summary>
	private void OnDropDownHiding()
	{
		StopCoroutine("HideDropDownInDelay");
		SetIsTouchEnabled(true);

		if(_monster != null)
		{
			if(QualitySetter.Is_iPhone() && _monster.IsMonsterShowed)
			{
				ButtonNext.gameObject.SetActive(true);
			}
			
			// On level 1, if the monster is already showing, the next button is shown if it isn't
			// visible yet.
			if(CurrentLevelID == 1 && QualitySetter.Is_iPhone() && _monster.IsMonsterShowed && !ButtonNext.IsButtonShowed)
			{
				ButtonNext.ShowButton();
			}
		}
		
		if(_progressIndicator != null)
		{
			_progressIndicator.Show();
		}
	}

	private IEnumerator HideDropDownAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		_dropDownMenu.HideAfterShowingForGallery();
	}

	/// <summary>
	/// Keeps the local flag and GFController's flag equal; OnSwipeEnd reads the local one.
	/// </summary>
	private void SetIsTouchEnabled(bool isEnabled)
	{
		IsTouchEnabled = isEnabled;
		GFController.IsTouchEnabled = isEnabled;
	}
	
	private void SubscribeToSwipe()
	{
		EasyTouch.On_SwipeEnd += OnSwipeEnd;	
	}
	
	private void UnsubscribeFromSwipe()
	{
		EasyTouch.On_SwipeEnd -= OnSwipeEnd;	
	}
	
	/// <summary>
	/// Multi-touch gestures and swipes made while touch is disabled are ignored. Screen positions
	/// are converted to world space so that distances are in world units.
	/// </summary>
	private void OnSwipeEnd(Gesture g)
	{
		if(IsTouchEnabled == false || g.touchCount > 1)
		{
			return;
		}
		
		if(_mainCamera == null)
		{
			_mainCamera = Camera.main;
		}

		Vector3 worldStartPosition = _mainCamera.ScreenToWorldPoint(g.startPosition);
		
		Vector3 worldEndPosition = _mainCamera.ScreenToWorldPoint(g.position);
		
		Vector3 direction = worldEndPosition - worldStartPosition;
		
		float swipeTime = g.actionTime;
		
		// && binds tighter than ||: a swipe counts if it lasts under 0.2 s and covers at least
		// ApplyQuality(3.84) horizontally, or covers at least ApplyQuality(10.24) at any speed.
		bool swiped = swipeTime < 0.2f && Mathf.Abs(direction.x) >= QualitySetter.ApplyQuality(3.84f) ||
			Mathf.Abs(direction.x) >= QualitySetter.ApplyQuality(10.24f);

		// A positive x movement (rightward) targets the previous level and a negative one the
		// next, clamped to 1..countOfLevels. For example, from level 5 a leftward swipe checks
		// level 6.
		var nearerLevelID = Mathf.Clamp(CurrentLevelNumber.Instance.levelID + (direction.x > 0 ? -1 : 1), 
		                              1, CurrentLevelNumber.Instance.countOfLevels);
		var nearerLevelState = MenuData.Instance.LevelState(nearerLevelID);
		
		// The swipe is also rejected when the neighbouring level is Disabled, unless the boss is
		// available and the player is on the level just before the last one.
		swiped = swiped && 
			(nearerLevelState != MenuElementState.Disabled || 
			 MenuData.Instance.IsBossLevelAvaliable() && CurrentLevelNumber.Instance.levelID == CurrentLevelNumber.Instance.countOfLevels - 1);

		if(!swiped)
			return;

		// _swiped is raised for 0.45 s by ResetSwiped.
		_swiped = true;
		StartCoroutine(ResetSwiped(0.45f));
		
		if(direction.x > 0)
		{
			OnPrev();
		}
		else
		{
			OnNext();
		}
	}
	
	private IEnumerator ResetSwiped(float t)
	{
		yield return new WaitForSeconds(t);
		_swiped = false;
	}

	/// <summary>
	/// Any previous star is destroyed first, so at most one MagicStar object exists at a time.
	/// </summary>
	public void ShowMagicStar()
	{
		Destroy(_magicStar);
		_magicStar = new GameObject("MagicStar");
		_magicStar.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
		SpriteRenderer renderer =  _magicStar.AddComponent<SpriteRenderer>();
		renderer.sortingLayerName = "Magic";
		renderer.sprite = TPSprite.SpriteByName(SpritesForGame, "game_magicDot");
	}
	
	public void SetProcentOfRuneCompletion(object objK) 
	{
		// The unboxing cast needs a boxed float; a boxed int or double throws
		// InvalidCastException.
		float k = (float)objK;
		k = Mathf.Clamp(k, 0.0f, 1.0f);		
		
		SetEmissionRate(k);
	}
	
	/// <summary>
	/// The clip is registered before it plays, and the shake coroutine removes it again after the
	/// clip's length.
	/// </summary>
	public void ShowEvil()
	{
		AudioController.Instance.AddAudioClip(EvilSound, string.Empty, false);	
		
		StartCoroutine(PlayEvilShakeAnimation(EvilSound.length));
		
		AudioController.Instance.PlayAudioClip(EvilSound);
	}

	private IEnumerator PlayEvilShakeAnimation(float duration)
	{
		var cc = FindObjectOfType<CamerasController>();

		cc.PlayShakeAnimation(duration);

		_dropDownMenu.HideButton(0.5f);

		yield return new WaitForSeconds(duration);

		AudioController.Instance.RemoveClip(EvilSound);
	}
	
	/// <summary>
	/// k scales both emission rates, while alpha is kept at 0.3 or more. For example, k = 0.1 gives
	/// 10% of the maximum rate at alpha 0.3; k = 0 stops emission.
	/// </summary>
	private void SetEmissionRate(float k)
	{
		if(_particle != null)
		{
			_particle.GetComponent<ParticleSystem>().emissionRate = _maxEmissionRate * k;	
			
			var particleColor = _particle.GetComponent<ParticleSystem>().startColor;
			
			particleColor.a = Mathf.Clamp(k, 0.3f, 1.0f);
			
			_particle.GetComponent<ParticleSystem>().startColor = particleColor;
		}
		
		if(_particle2 != null)
		{		
			_particle2.GetComponent<ParticleSystem>().emissionRate = _maxEmissionRate2 * k;	
			
			var particleColor2 = _particle2.GetComponent<ParticleSystem>().startColor;
			
			particleColor2.a = Mathf.Clamp(k, 0.3f, 1.0f);
			
			_particle2.GetComponent<ParticleSystem>().startColor = particleColor2;
		}
		
	}
	
	private bool IsNextLevelAvaliable()
	{
		return CurrentLevelID < 31;
	}
	
	private bool IsPreviousLevelAvaliable()
	{
		return CurrentLevelID > 1;
	}
	
	/// <summary>
	/// Guards run in order: graph completion in progress, a change already running, level
	/// unavailable, same level. levelID is updated synchronously, so CurrentLevelID reports the new
	/// level from here on.
	/// </summary>
	private void OnLevelChange(int levelID)
	{
		if(GFController.IsCompletingStarted)
			return;
		
		
		if(blockLevelChanging == true)
			return;
				
		if(!MenuData.Instance.IsLevelAwailable(levelID))
		{
			return;
		}
		
		if(CurrentLevelID == levelID)
		{
			return;
		}
		
		ButtonNext.Disabled = true;
		ButtonNext.HideButton();
		blockLevelChanging = true;
		
		SetIsTouchEnabled(false);
		
		CurrentLevelNumber.Instance.levelID = levelID;
		
		graphIDs = LevelGraphMap.GraphsForLevel(CurrentLevelID);
		graphIndex = 0;
		
		GraphTransition();
		
		StartCoroutine(OnLevelChanging());
	}
	
	/// <summary>
	/// Timeline: if a monster exists, it is hidden, and after 1 s it and its dust and star are
	/// destroyed. The level transition then starts, and after another 1 s the first graph loads.
	/// Touch returns 0.2 s later, so the whole change takes up to 2.2 s.
	/// </summary>
	private IEnumerator OnLevelChanging()
	{
		if(_monster != null)
		{
			HideMonster();
			yield return new WaitForSeconds(1f);		
			Destroy(_monster);
			Destroy(_whiteDust1);
			Destroy(_magicStar);
		}
		
		TransitionController.Instance.TransitionToNextLevel(CurrentLevelID);
		
		yield return new WaitForSeconds(1f);
		
		LoadGraph(graphIDs[graphIndex]);

		if(_progressIndicator != null)
		{
			// Level 31 gets no indicator; any other level reuses the indicator, resized to the new
			// graph count.
			if(CurrentLevelID == 31)
			{
				Destroy(_progressIndicator.gameObject);
			}
			else
			{
				_progressIndicator.Reinit(graphIDs.Count);
				
				_progressIndicator.MarkCurrent(0);		
			}
		}
		else
		{
			InitProgressIdicator();
		}
		
		yield return new WaitForSeconds(0.2f);
		
		SetIsTouchEnabled(true);
		
		blockLevelChanging = false;
		
		if(CurrentLevelID == 31)
		{
			Pager.CountOfPages = 31;
		}
		
		Pager.CurrentPage = CurrentLevelID;
		
		// Leaves Monster if the change started there; entering Gameflow does no work in
		// StateEnter.
		currentState = States.Gameflow;
	}
	
	private void HideMonster()
	{
		if(_monster == null)
			return;
			
		_monster.HideAnimated();
		// The dust object is kept so that OnLevelChanging can destroy it with the monster.
		_whiteDust1 = (GameObject)Instantiate(DustWhite1);	
	}
	
	/// <summary>
	/// When OnLevelChange accepts the move, CurrentLevelID is already the new level here. With
	/// ScrollEvery 10, moving from 10 to 11 gives (11-1)%10 == 0, so the grid scrolls left.
	/// </summary>
	private void OnNext()
	{	
		OnLevelChange(Mathf.Clamp(CurrentLevelID + 1, 1, 31));
		
		if((CurrentLevelID - 1) % ScrollEvery == 0 && 
		   CurrentLevelID != 31)
		{
			ScrollObject.ScrollLeft(0.45f);
		}
	}
	
	/// <summary>
	/// With ScrollEvery 10, moving from 11 to 10 gives (10+1)%10 == 1, so the grid scrolls right;
	/// level 30, reached from 31, is excluded.
	/// </summary>
	private void OnPrev()
	{
		OnLevelChange(Mathf.Clamp(CurrentLevelID - 1, 1, 31));

		if((CurrentLevelID + 1) % ScrollEvery == 1 && 
		   CurrentLevelID != 30)
		{
			ScrollObject.ScrollRight(0.45f);
		}
	}
	
	private void GraphTransition()
	{	
		AudioController.Instance.SetBackgroundMusicVolume(0.35f);
	}
	
	/// <summary>
	/// Event chain: once the monster is loaded it is shown; when shown, touch returns, particles
	/// stop, the star goes and the next button appears. After the full animation, and only the
	/// first time ever, level 1 opens the drop-down menu.
	/// </summary>
	private void LoadMonster()
	{
		if(_monster != null)
		{
			_monster.UnloadMonster();
			Destroy(_monster.gameObject);
		}
		
		int monsterID = MonstersLevelsInfo.GameMonsterID(CurrentLevelID);
		
		GameObject monsterObj = (GameObject)Instantiate(MonsterPrefab);
		
		_monster = monsterObj.GetComponent<GameMonster>();
		
		_monster.Init(monsterID);
		
		_monster.Event_OnMonsterLoaded += (object s, System.EventArgs e) =>
		{
			_monster.ShowMonster();
		};
		
		_monster.Event_MonsterShowed += (object s, System.EventArgs e) =>
		{
			EasyTouch.SetEnabled(true);			
			SetEmissionRate(0.0f);
			Destroy(_magicStar);
			ButtonNext.ShowButton();			
		};	
		
		_monster.Event_MonsterFullAnimationShowed += (object s, System.EventArgs e) =>
		{	
			// The PlayerPrefs flag is set before the check on level 1, so the first full animation
			// on any level uses up the one-time drop-down.
			if(PlayerPrefsBool.GetBool("ShowDropDownForGallery", false) == false)
			{
				PlayerPrefsBool.SetBool("ShowDropDownForGallery", true);
				
				if(CurrentLevelID == 1)
				{			
					_dropDownMenu.ShowDropDownForGallery(); 
					
					// Started by string so that OnDropDownHiding can stop it by the same name.
					StartCoroutine("HideDropDownInDelay", 5.0f);
				}
			}
		};
	}

	private IEnumerator HideDropDownInDelay(float delay)
	{
		yield return new WaitForSeconds(delay);

		_dropDownMenu.HideAfterShowingForGallery();
	}

	private float ApplyScreenSize(float x)
	{
		return ((float)Screen.width) *x / 1536f;
	}
}
