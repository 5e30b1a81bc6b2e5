/*
 * Sets up the main menu scene once the transition into it ends. It looks up the grid scroller,
 * menu controller and drop-down menu, wires scroll gestures to the menu, picks the starting page
 * and starts background music. The grid scroller's scroll queries are answered through the menu
 * controller. A level button click hides the buttons, stores the level and starts the game scene
 * transition.
 */
using UnityEngine;

public class MainSceneController : Singleton<MainSceneController>, IGridScrollContrtoller 
{
    public GameObject GridScrollObject;
    public GameObject MenuControllerObject;
    public GameObject DropDownMenuObject;

    public AudioClip MainDark;
    public AudioClip MainHappy;
    
    private GridScroll _gridScroll;
    private MenuController _menuController;
    private DropDownMenu _dropDownMenu;

    /// <summary>
    /// Set when the splash transition has started the music, so OnTransitionToMenuSceneEnded does
    /// not start it again.
    /// </summary>
    private bool _isSplash = false;

    protected MainSceneController() {}

    /// <summary>
    /// When false, Start sets up the menu itself instead of waiting for
    /// OnTransitionToMenuSceneEnded to be called.
    /// </summary>
    public bool RemoteLoad = true;

    void Start()
    {         
        CurrentUnityScene.Instance.SceneName = "MainScene";        
        DropDownMenuObject = GameObject.Find("Dropdown menu");

        if (!RemoteLoad) 
        {
            this.OnTransitionToMenuSceneEnded(true);
        }
    }

    void OnEnable()
    {
        AddDelegates();        
    }

    void OnDisable()
    {
        RemoveDelegates();
    }

    void OnDestroy()
    {
        RemoveDelegates();
    }     

    public void OnTransitionFromSplashScreen() 
    {
        _isSplash = true;
        if (MenuData.Instance.IsGameCompleted)
        {
            AudioController.Instance.PlayBackgroundMusic(MainHappy, 10, 0.35f, 2.5f);
        }
        else
        {
            AudioController.Instance.PlayBackgroundMusic(MainDark, 10, 0.35f, 2.5f);
        }
    }

    public void OnTransitionFromMenuStarted()
    {
        AudioController.Instance.StopBackgroundMusic();    
    }

    private void AddDelegates()
    {
        // _gridScroll and _menuController are both assigned in OnTransitionToMenuSceneEnded, so
        // this guard covers both before that call.
        if (_gridScroll == null) return;

        _gridScroll.OnScrollLeft += _menuController.ScrollLeft;
        _gridScroll.OnScrollRight += _menuController.ScrollRight;
        _gridScroll.OnScrollBack += _menuController.ScrollBack;
        _gridScroll.ApplyDelta += _menuController.ApplyDelta;        
        _menuController.OnMenuButtonClicked += OnMenuButtonClicked;
    }

    private void RemoveDelegates()
    {
        if (_gridScroll == null) return;

        _gridScroll.OnScrollLeft -= _menuController.ScrollLeft;
        _gridScroll.OnScrollRight -= _menuController.ScrollRight;
        _gridScroll.OnScrollBack -= _menuController.ScrollBack;
        _gridScroll.ApplyDelta -= _menuController.ApplyDelta;        
        _menuController.OnMenuButtonClicked -= OnMenuButtonClicked;
    }

    public void OnTransitionToMenuSceneEnded(bool shouldPlayBackgroundMusic = true, bool setPageToCurrentLevel = false) 
    {
        _gridScroll = GridScrollObject.GetComponent<GridScroll>();
        _gridScroll.GridScrollController = this;
        _gridScroll.BlockDrag = false;

        _menuController = MenuControllerObject.GetComponent<MenuController>();
        _menuController.UpdateData();
        // With setPageToCurrentLevel the page follows MenuData's current level; otherwise it uses
        // the level ID stored by OnMenuButtonClicked.
        int id = setPageToCurrentLevel ? MenuData.Instance.CurrentLevelID(0) : CurrentLevelNumber.Instance.levelID;

        if (TransitionController.Instance.PreviousScene == SceneName.Game)
        {
            // The page is set by level only on return from the game scene, clamped to 1..31: id 40
            // shows level 31's page, and id 0 shows level 1's.
            _menuController.SetPageByLevel(Mathf.Clamp(id, 1, 31));
        }
        else 
        {
            _menuController.SetPageByLevel(1);
        }

        _menuController.ShowButtons(0.25f);
        _menuController.DropDownMenuObject = DropDownMenuObject;
        _menuController.SetUpDroDownMenu();

        _dropDownMenu = DropDownMenuObject.GetComponent<DropDownMenu>();
        _dropDownMenu.ShowButton(0.25f);

        // Wiring is done here because OnEnable may have run while both references were still null.
        AddDelegates();

        // After the splash transition the music is already playing, so it is not restarted here.
        if (!_isSplash)
        {
            if (MenuData.Instance.IsGameCompleted)
            {
                AudioController.Instance.PlayBackgroundMusic(MainHappy, 1f, 0.35f, 0f);
            }
            else
            {
                AudioController.Instance.PlayBackgroundMusic(MainDark, 1f, 0.35f, 0f);
            }
        }
    }

    #region IGridScrollContrtoller
    public bool CanScrollLeft()
    {
        return _menuController.CanScrollLeft();
    }

    public bool CanScrollRight()
    {
        return _menuController.CanScrollRight();
    }

    /// <summary>
    /// Scrolling is blocked while the menu reports a block or the drop-down menu is in use; the
    /// gesture itself is not inspected.
    /// </summary>
    public bool IsScrollBlocked(Gesture gesture)
    {
        return _menuController.IsScrollBlocked() || _dropDownMenu.IsInteracting();
    }
    #endregion

    public void OnMenuButtonClicked(int levelID)
    {
        // The level ID is stored before the transition so that a later
        // OnTransitionToMenuSceneEnded can return to its page.
        HideMenuButtons(0.5f);
        CurrentLevelNumber.Instance.levelID = levelID;
        TransitionController.Instance.TransitionToGameScene(levelID);
    }

    public void HideMenuButtons(float t = 0.5f)
    {
        _menuController.HideButtons(t, true);
    }

    public void BlockDrag()
    {
        _gridScroll.BlockDrag = true;
    }

    public void UnblockDrag()
    {
        _gridScroll.BlockDrag = false;
    }

    public void SwitchBackgroundMusic()
    { 
        AudioController.Instance.StopBackgroundMusic();
        AudioController.Instance.PlayBackgroundMusic(MainDark);
    }
}
