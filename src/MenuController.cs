using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The level menu. Levels are laid out LevelsPerPage to a page, in rows of ButtonsPerRow, with the
/// boss on the last page once it is open and a row of page dots below. A level's button shows its
/// icon by state: the contour while Disabled, the contour with its glow while Current, the fill
/// with its glow while Just_completed, the fill alone once Finished. Pages follow GridScroll's page
/// turns; a tap on the button of an open level raises OnMenuButtonClicked with the level's id.
/// </summary>
public class MenuController : MonoBehaviour
{
    public delegate void OnMenuButtonClickedDelegate(int levelID);
    public event OnMenuButtonClickedDelegate OnMenuButtonClicked;

    public List<Sprite> Sprites = new List<Sprite>();
    public Sprite DotSprite;
    public GameObject DropDownMenuObject;

    private const int LevelsPerPage = 10;
    private const int ButtonsPerRow = 5;
    private const int BossLevelID = 31;
    /// <summary>
    /// Alpha of the dots of the pages that are not shown.
    /// </summary>
    private const float OtherPageDotAlpha = 0.3f;

    private readonly List<int> _levelIDs = new List<int>();
    private readonly Dictionary<int, SpriteRenderer> _icons = new Dictionary<int, SpriteRenderer>();
    private readonly Dictionary<int, SpriteRenderer> _glows = new Dictionary<int, SpriteRenderer>();
    private readonly List<SpriteRenderer> _dots = new List<SpriteRenderer>();
    private Dictionary<int, MenuElement> _elements = new Dictionary<int, MenuElement>();
    private bool _isBossOpen;

    private int _page;
    private bool _isInitialized;
    private bool _areButtonsShown;
    private bool _isScrollBlocked;
    private bool _isDropDownShowing;
    private int _touchedLevelID;
    private DropDownMenu _dropDownMenu;

    private int CountOfPages
    {
        get { return (_elements.Count + LevelsPerPage - 1) / LevelsPerPage; }
    }

    void OnEnable()
    {
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchUp += On_TouchUp;
    }

    void OnDisable()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    void OnDestroy()
    {
        // The drop-down menu outlives the menu scene.
        if (_dropDownMenu != null)
        {
            _dropDownMenu.OnDropDownShowing -= OnDropDownShowing;
            _dropDownMenu.OnDropDownHiding -= OnDropDownHiding;
        }
    }

    /// <summary>
    /// Builds the buttons and the dots once Sprites and DotSprite are filled. They stay transparent
    /// until ShowButtons.
    /// </summary>
    public void Initialize()
    {
        ReadData();
        foreach (int levelID in _elements.Keys)
        {
            CreateButton(levelID);
        }
        CreateButton(BossLevelID);

        for (int i = 0; i < CountOfPages; i++)
        {
            GameObject dot = new GameObject("Dot" + (i + 1));
            dot.layer = gameObject.layer;
            dot.transform.parent = transform;
            dot.transform.localPosition = QualitySetter.ApplyQuality(new Vector3((i - (CountOfPages - 1) / 2f) * 0.6f, -6.4f, 0f));
            SpriteRenderer dotRenderer = dot.AddComponent<SpriteRenderer>();
            dotRenderer.sprite = DotSprite;
            _dots.Add(dotRenderer);
        }

        _isInitialized = true;
        UpdateButtons();
        ShowPage(0f);
    }

    /// <summary>
    /// Reads the levels' states again and redraws the buttons.
    /// </summary>
    public void UpdateData()
    {
        ReadData();
        if (_isInitialized)
        {
            UpdateButtons();
        }
    }

    public void SetPageByLevel(int levelID)
    {
        SetPage(PageOfLevel(levelID), 0f);
    }

    public int GetCurrentPage()
    {
        return _page + 1;
    }

    public void ShowButtons(float duration)
    {
        _areButtonsShown = true;
        _isScrollBlocked = false;
        FadeTo(1f, duration, true);
    }

    /// <summary>
    /// With isBlocked the pages stay where they are until ShowButtons.
    /// </summary>
    public void HideButtons(float duration, bool isBlocked)
    {
        Hide(duration, isBlocked, false);
    }

    /// <summary>
    /// Hides the page dots as well as the buttons.
    /// </summary>
    public void HideMenu(float duration, bool isBlocked)
    {
        Hide(duration, isBlocked, true);
    }

    public void SetUpDroDownMenu()
    {
        if (_dropDownMenu != null)
        {
            _dropDownMenu.OnDropDownShowing -= OnDropDownShowing;
            _dropDownMenu.OnDropDownHiding -= OnDropDownHiding;
        }
        _dropDownMenu = DropDownMenuObject.GetComponent<DropDownMenu>();
        _dropDownMenu.OnDropDownShowing += OnDropDownShowing;
        _dropDownMenu.OnDropDownHiding += OnDropDownHiding;
    }

    /// <summary>
    /// GridScroll has just gone back to its first page, so the menu does too.
    /// </summary>
    public void AfterGalleryAndAbout()
    {
        SetPage(0, 0f);
    }

    /// <summary>
    /// Nothing is reset here: the menu opens on the page of the level just played, which
    /// MainSceneController sets with SetPageByLevel.
    /// </summary>
    public void AfterGameScene()
    {
    }

    #region Paging, in step with GridScroll
    /// <summary>
    /// Dragging to the left turns to the next page.
    /// </summary>
    public bool CanScrollLeft()
    {
        return _page < CountOfPages - 1;
    }

    public bool CanScrollRight()
    {
        return _page > 0;
    }

    public bool IsScrollBlocked()
    {
        return _isScrollBlocked;
    }

    public void ScrollLeft(float t)
    {
        SetPage(_page + 1, t);
    }

    public void ScrollRight(float t)
    {
        SetPage(_page - 1, t);
    }

    public void ScrollBack(float t)
    {
        FadeTo(_areButtonsShown ? 1f : 0f, t, false);
    }

    /// <summary>
    /// delta is the drag as a fraction of a page: the buttons fade as the page is pulled away, and
    /// a tap under way is no longer a tap.
    /// </summary>
    public void ApplyDelta(float delta)
    {
        _touchedLevelID = 0;
        if (_areButtonsShown)
        {
            FadeTo(1f - Mathf.Clamp01(Mathf.Abs(delta)), 0f, false);
        }
    }
    #endregion

    private void Hide(float duration, bool isBlocked, bool withDots)
    {
        _areButtonsShown = false;
        _isScrollBlocked = isBlocked;
        FadeTo(0f, duration, withDots);
    }

    /// <summary>
    /// Paging stops at the first and the last page.
    /// </summary>
    private void SetPage(int page, float duration)
    {
        _page = Mathf.Clamp(page, 0, CountOfPages - 1);
        if (_isInitialized)
        {
            ShowPage(duration);
        }
    }

    /// <summary>
    /// Shows the buttons of the current page only; they fade in over duration when the menu is
    /// shown.
    /// </summary>
    private void ShowPage(float duration)
    {
        foreach (int levelID in _levelIDs)
        {
            _icons[levelID].gameObject.SetActive(PageOfLevel(levelID) == _page);
        }
        FadeTo(0f, 0f, false);
        FadeTo(_areButtonsShown ? 1f : 0f, duration, true);
    }

    private int PageOfLevel(int levelID)
    {
        return Mathf.Clamp((levelID - 1) / LevelsPerPage, 0, CountOfPages - 1);
    }

    private void ReadData()
    {
        _elements = new Dictionary<int, MenuElement>(MenuData.Instance.MenuElements);
        _isBossOpen = MenuData.Instance.IsBossLevelAvaliable();
    }

    private void CreateButton(int levelID)
    {
        int slot = (levelID - 1) % LevelsPerPage;
        Vector3 position = new Vector3((slot % ButtonsPerRow - (ButtonsPerRow - 1) / 2f) * 3.2f, 1.5f - slot / ButtonsPerRow * 3.3f, 0f);
        if (levelID == BossLevelID)
        {
            position = new Vector3(0f, -4.6f, 0f);
        }

        GameObject button = new GameObject("Level" + levelID);
        button.layer = gameObject.layer;
        button.transform.parent = transform;
        button.transform.localPosition = QualitySetter.ApplyQuality(position);
        SpriteRenderer icon = button.AddComponent<SpriteRenderer>();
        icon.sortingOrder = 1;

        GameObject glow = new GameObject("Glow");
        glow.layer = gameObject.layer;
        glow.transform.parent = button.transform;
        glow.transform.localPosition = Vector3.zero;

        _levelIDs.Add(levelID);
        _icons.Add(levelID, icon);
        _glows.Add(levelID, glow.AddComponent<SpriteRenderer>());
    }

    private void UpdateButtons()
    {
        foreach (int levelID in _levelIDs)
        {
            SpriteRenderer icon = _icons[levelID];
            SpriteRenderer glow = _glows[levelID];
            if (levelID == BossLevelID)
            {
                icon.sprite = TPSprite.SpriteByName(Sprites, "boss");
                icon.enabled = _isBossOpen;
                continue;
            }

            MenuElement element = _elements[levelID];
            switch (element.State)
            {
                case MenuElementState.Disabled:
                    icon.sprite = TPSprite.SpriteByName(Sprites, element.IconContour);
                    glow.sprite = null;
                    break;
                case MenuElementState.Current:
                    icon.sprite = TPSprite.SpriteByName(Sprites, element.IconContour);
                    glow.sprite = TPSprite.SpriteByName(Sprites, element.IconContourGlow);
                    break;
                case MenuElementState.Just_completed:
                    icon.sprite = TPSprite.SpriteByName(Sprites, element.IconFill);
                    glow.sprite = TPSprite.SpriteByName(Sprites, element.IconFillGlow);
                    break;
                case MenuElementState.Finished:
                    icon.sprite = TPSprite.SpriteByName(Sprites, element.IconFill);
                    glow.sprite = null;
                    break;
            }
        }
    }

    /// <summary>
    /// Fades the buttons of the current page, and with withDots the page dots, whose current page
    /// stands out.
    /// </summary>
    private void FadeTo(float alpha, float duration, bool withDots)
    {
        if (!_isInitialized)
        {
            return;
        }
        foreach (int levelID in _levelIDs)
        {
            if (PageOfLevel(levelID) == _page)
            {
                Fade(_icons[levelID], alpha, duration);
                Fade(_glows[levelID], alpha, duration);
            }
        }
        if (withDots)
        {
            for (int i = 0; i < _dots.Count; i++)
            {
                Fade(_dots[i], i == _page ? alpha : alpha * OtherPageDotAlpha, duration);
            }
        }
    }

    public static void Fade(SpriteRenderer spriteRenderer, float alpha, float duration)
    {
        HOTween.Kill(spriteRenderer);
        Color color = spriteRenderer.color;
        color.a = alpha;
        if (duration > 0f)
        {
            HOTween.To(spriteRenderer, duration, new TweenParms().Prop("color", color).Ease(EaseType.Linear));
        }
        else
        {
            spriteRenderer.color = color;
        }
    }

    #region Taps
    private void On_TouchStart(Gesture gesture)
    {
        _touchedLevelID = OpenLevelAt(gesture);
    }

    /// <summary>
    /// A tap is a touch that starts and ends on the button of the same open level.
    /// </summary>
    private void On_TouchUp(Gesture gesture)
    {
        int levelID = _touchedLevelID;
        _touchedLevelID = 0;
        if (levelID != 0 && OpenLevelAt(gesture) == levelID && OnMenuButtonClicked != null)
        {
            OnMenuButtonClicked(levelID);
        }
    }

    /// <summary>
    /// The id of the open level whose button on the current page is under the finger, or 0. The
    /// buttons take no taps while hidden or while the drop-down menu is open.
    /// </summary>
    private int OpenLevelAt(Gesture gesture)
    {
        if (!_areButtonsShown || _isDropDownShowing)
        {
            return 0;
        }
        Vector3 point = gesture.GetTouchToWordlPoint(0f);
        foreach (int levelID in _levelIDs)
        {
            bool isOpen = levelID == BossLevelID ? _isBossOpen : _elements[levelID].State != MenuElementState.Disabled;
            Bounds bounds = _icons[levelID].bounds;
            if (isOpen && PageOfLevel(levelID) == _page && bounds.Contains(new Vector3(point.x, point.y, bounds.center.z)))
            {
                return levelID;
            }
        }
        return 0;
    }

    private void OnDropDownShowing()
    {
        _isDropDownShowing = true;
    }

    private void OnDropDownHiding()
    {
        _isDropDownShowing = false;
    }
    #endregion
}
