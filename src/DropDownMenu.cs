using System.Collections;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The drop-down menu: a button that opens and closes a panel of items under it, for the menu,
/// the gallery and the about screen, and a sound switch. The item of the current screen is
/// highlighted with its active sprite. Opening raises OnDropDownShowing and closing
/// OnDropDownHiding, so that each screen can put its own controls out of the way; both take
/// Duration seconds.
/// </summary>
public class DropDownMenu : MonoBehaviour
{
    public delegate void OnDropDownDelegate();
    public event OnDropDownDelegate OnDropDownShowing;
    public event OnDropDownDelegate OnDropDownHiding;

    public float Duration = 0.3f;

    /// <summary>
    /// The click of the game's buttons, registered once here, where it outlasts the screens that
    /// play it by its name.
    /// </summary>
    public AudioClip ButtonClickSound;

    /// <summary>
    /// Distance between the items, downwards from the button, in quality units.
    /// </summary>
    private const float ItemSpacing = 1.2f;

    private KitsuneButton _menuButton;
    private KitsuneButton _menuItem;
    private KitsuneButton _galleryItem;
    private KitsuneButton _aboutItem;
    private KitsuneButton _soundItem;
    private KitsuneButton[] _items;
    private KitsuneButton _highlightedItem;

    private bool _isShowing;
    private bool _isHiding;

    public Bounds MenuButtonBounds
    {
        get { return _menuButton.GetComponent<SpriteRenderer>().bounds; }
    }

    /// <summary>
    /// True from the moment the panel starts to open until it has closed.
    /// </summary>
    public bool IsInteracting()
    {
        return _isShowing || _isHiding;
    }

    /// <summary>
    /// The button starts hidden and the items closed. The items' object names are their sprite
    /// names; each has an active sprite for its highlight.
    /// </summary>
    void Start()
    {
        Singleton<AudioController>.Instance.AddAudioClip(ButtonClickSound);
        _menuButton = CreateButton("dropdown_button");
        _menuButton.NormalSprite = _menuButton.ActiveSprite = Singleton<TPSpritePool>.Instance["dropdown_button.png"];
        _menuButton.OnClick += OnMenuButtonClick;
        SetAlpha(_menuButton, 0f, 0f);

        _menuItem = CreateButton("dropdown_menu");
        _galleryItem = CreateButton("dropdown_gallery");
        _aboutItem = CreateButton("dropdown_about");
        _soundItem = CreateButton("dropdown_sound");
        _items = new KitsuneButton[] { _menuItem, _galleryItem, _aboutItem, _soundItem };
        foreach (KitsuneButton item in _items)
        {
            if (item != _soundItem)
            {
                item.NormalSprite = Singleton<TPSpritePool>.Instance[item.name + ".png"];
                item.ActiveSprite = Singleton<TPSpritePool>.Instance[item.name + "_active.png"];
            }
            item.OnClick += OnItemClick;
            item.gameObject.SetActive(false);
        }
        SetSoundSprite();
    }

    public void ShowButton(float duration)
    {
        SetAlpha(_menuButton, 1f, duration);
    }

    public void HideButton(float duration)
    {
        SetAlpha(_menuButton, 0f, duration);
    }

    /// <summary>
    /// Opens the panel with the gallery item highlighted, as a hint.
    /// </summary>
    public void ShowDropDownForGallery()
    {
        Show();
        Highlight(_galleryItem);
    }

    public void HideAfterShowingForGallery()
    {
        Hide();
    }

    public void DisablePreviousHighlightedButton()
    {
        if (_highlightedItem != null)
        {
            _highlightedItem.NormalSprite = Singleton<TPSpritePool>.Instance[_highlightedItem.name + ".png"];
            _highlightedItem = null;
        }
    }

    private void Show()
    {
        if (_isShowing)
        {
            return;
        }
        _isShowing = true;
        _isHiding = false;
        StopAllCoroutines();

        SceneName scene = Singleton<TransitionController>.Instance.CurrentScene;
        Highlight(scene == SceneName.Menu ? _menuItem : scene == SceneName.Gallery ? _galleryItem : scene == SceneName.About ? _aboutItem : null);

        for (int i = 0; i < _items.Length; i++)
        {
            _items[i].gameObject.SetActive(true);
            MoveItem(_items[i], QualitySetter.ApplyQuality(new Vector3(0f, -(i + 1) * ItemSpacing, 0f)), 1f);
        }

        if (OnDropDownShowing != null)
        {
            OnDropDownShowing();
        }
    }

    private void Hide()
    {
        if (!_isShowing)
        {
            return;
        }
        _isShowing = false;
        _isHiding = true;

        foreach (KitsuneButton item in _items)
        {
            MoveItem(item, Vector3.zero, 0f);
        }
        StartCoroutine(CloseItemsAfter(Duration));

        if (OnDropDownHiding != null)
        {
            OnDropDownHiding();
        }
    }

    private IEnumerator CloseItemsAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        foreach (KitsuneButton item in _items)
        {
            item.gameObject.SetActive(false);
        }
        _isHiding = false;
    }

    private void MoveItem(KitsuneButton item, Vector3 localPosition, float alpha)
    {
        HOTween.Kill(item.transform);
        HOTween.To(item.transform, Duration, new TweenParms().Prop("localPosition", localPosition).Ease(EaseType.EaseInOutQuad));
        SetAlpha(item, alpha, Duration);
    }

    private void Highlight(KitsuneButton item)
    {
        DisablePreviousHighlightedButton();
        if (item != null)
        {
            _highlightedItem = item;
            item.NormalSprite = item.ActiveSprite;
        }
    }

    private void OnMenuButtonClick(KitsuneButton button)
    {
        if (_isShowing)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    /// <summary>
    /// A screen item closes the panel, and the transition waits Duration for it to close.
    /// </summary>
    private void OnItemClick(KitsuneButton item)
    {
        if (item == _soundItem)
        {
            Singleton<AudioController>.Instance.SetMute(!Singleton<AudioController>.Instance.IsMuted());
            SetSoundSprite();
            return;
        }

        Hide();
        if (item == _menuItem)
        {
            Singleton<TransitionController>.Instance.TransitionToMenuScene();
        }
        else if (item == _galleryItem)
        {
            Singleton<TransitionController>.Instance.TransitionToGalleryScene();
        }
        else
        {
            Singleton<TransitionController>.Instance.TransitionToAboutScene();
        }
    }

    private void SetSoundSprite()
    {
        _soundItem.NormalSprite = _soundItem.ActiveSprite = Singleton<TPSpritePool>.Instance[Singleton<AudioController>.Instance.IsMuted() ? "dropdown_soundOff.png" : "dropdown_soundOn.png"];
    }

    /// <summary>
    /// A child at the menu's own position.
    /// </summary>
    private KitsuneButton CreateButton(string name)
    {
        GameObject buttonObject = new GameObject(name);
        buttonObject.layer = gameObject.layer;
        buttonObject.transform.parent = transform;
        buttonObject.transform.localPosition = Vector3.zero;
        buttonObject.AddComponent<SpriteRenderer>();
        return buttonObject.AddComponent<KitsuneButton>();
    }

    private static void SetAlpha(KitsuneButton button, float alpha, float duration)
    {
        MenuController.Fade(button.GetComponent<SpriteRenderer>(), alpha, duration);
    }
}
