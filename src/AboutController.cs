/*
 * Runs the About screen: on entering it fades in and raises the More Games button, plays sounds
 * and music, opens external pages from its two buttons, and moves its elements aside while a
 * DropDownMenu is open. Initialize wires the clicks and drop-down events and records the More
 * Games rest position, so it has to run before the transition and drop-down callbacks that tween
 * relative to that position. The seq field holds the running rise; every new rise or drop first
 * kills it and resets through OnBtnShowingComplete. The other rest positions are captured lazily
 * by CheckStartPositions.
 */
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Класс управления экраном "About"
/// </summary>
public class AboutController : MonoBehaviour
{
    /// <summary>
    /// Звук музыки на экране "About"
    /// </summary>
    public AudioClip AboutBackSound;
    /// <summary>
    /// Played instead of AboutBackSound once the game has been completed.
    /// </summary>
    public AudioClip AboutBackSoundHappy;

    /// <summary>
    /// Registered with the AudioController in Start, played at each rise of the More Games button,
    /// and removed again in OnDestroy.
    /// </summary>
    public AudioClip MoreGamesSound;
    public AudioClip ButtonClickSound;

    /// <summary>
    /// Объект с кнопкой "More Games"
    /// </summary>
    public GameObject ButtonMoreGames;
    public GameObject Solmerex;
    public GameObject WaterForButton;

    public GameObject CreditsTitle;
    public GameObject CreditsText;

    public GameObject Title;

    /// <summary>
    /// These rest positions stay at Vector3.zero until CheckStartPositions fills them on the first
    /// drop-down event.
    /// </summary>
    private Vector3 _startSolmerexBtnPos = Vector3.zero;
    private Vector3 _startMoreGamesBtnPos;

    private Vector3 _startCreditsTitlePos = Vector3.zero;
    private Vector3 _startTextPos = Vector3.zero;

    private Vector3 _startTitilePos = Vector3.zero;

    /// <summary>
    /// Found in the scene by Initialize; when none exists it stays null and no drop-down handlers
    /// are attached.
    /// </summary>
    private DropDownMenu _dropDownMenu;
    public System.EventHandler Event_InitializingFinished;

    private void Start()
    {
        // Registered here so PlayAudioClip can play it later; OnDestroy removes it again.
        AudioController.Instance.AddAudioClip(MoreGamesSound, string.Empty);
    }

    public void Initialize()
    {
        // Only direct children are checked; each one with a CameraChild gets its Initialize call,
        // deeper descendants are not visited.
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            CameraChild cameraChild = child.GetComponent<CameraChild>();
            if (cameraChild != null)
                cameraChild.Initialize();
        }
        // Listeners hear about completion before the button and drop-down handlers below are
        // attached.
        if (Event_InitializingFinished != null)
            Event_InitializingFinished(this, null);


        ButtonMoreGames.GetComponent<Button>().OnButtonClicked += OnMoreGamesButtonClicked;
        // The button rises from here when the screen shows and sinks back here when the drop-down
        // opens.
        _startMoreGamesBtnPos = ButtonMoreGames.transform.localPosition;
        Solmerex.GetComponent<Button>().OnButtonClicked += OnDratelioButtonClicked;

        // Takes the first DropDownMenu in the scene; its Duration times every drop-down tween in
        // this class.
        _dropDownMenu = FindObjectOfType(typeof(DropDownMenu)) as DropDownMenu;

        if (_dropDownMenu != null)
        {
            _dropDownMenu.OnDropDownShowing += OnDropDownShowingEvent;
            _dropDownMenu.OnDropDownHiding += OnDropDownHididngEvent;
        }

        // On iPhone the title and credits get fixed positions; CheckStartPositions later records
        // these overridden values, so drop-down moves return here.
        if (QualitySetter.Is_iPhone())
        {
            Title.transform.localPosition = new Vector3(0f, 0.815f, 0f);

            CreditsTitle.transform.localPosition = new Vector3(0f, -0.340f, 0f);
            CreditsText.transform.localPosition = new Vector3(0f, -1.11f, 0f);
        }

        if (QualitySetter.iPhone5())
        {
            WaterForButton.transform.localPosition = new Vector3(0f, -7.68f, 0f);
        }
    }
    
    public void OnTransitionFromAboutSceneStarted()
    {
        AudioController.Instance.StopBackgroundMusic();
    }

    public void OnTransitionToAboutSceneEnded()
    {
        //отыгрываем анимацию
        ShowBtnMoreGames();
        // Makes the Solmerex button's normal color fully opaque while keeping its RGB.
        Button dratelioBtn = Solmerex.GetComponent<Button>();
        Color color = dratelioBtn.NormalColor;
        color.a = 1f;
        dratelioBtn.NormalColor = color;

        // The track follows MenuData's completion flag as it is at the moment the screen is
        // entered.
        if (MenuData.Instance.IsGameCompleted)
            AudioController.Instance.PlayBackgroundMusic(AboutBackSoundHappy, 2f, 0.35f, 0f);
        else
            AudioController.Instance.PlayBackgroundMusic(AboutBackSound, 2f, 0.35f, 0f);
    }
    
    private void CheckStartPositions()
    {
        // Each position is read only while its field still holds Vector3.zero, so the first call
        // fixes the rest positions that all later drop-down moves are measured from.
        if (_startSolmerexBtnPos == Vector3.zero) _startSolmerexBtnPos = Solmerex.transform.localPosition;

        if (_startCreditsTitlePos == Vector3.zero) _startCreditsTitlePos = CreditsTitle.transform.localPosition;
        if (_startTextPos == Vector3.zero) _startTextPos = CreditsText.transform.localPosition;

        if (_startTitilePos == Vector3.zero) _startTitilePos = Title.transform.localPosition;
    }
    
    private void OnDropDownShowingEvent()
    {
        CheckStartPositions();

        // Stops any running tween and sequence on the button first, so that they do not fight the
        // move below.
        HOTween.Kill(ButtonMoreGames.transform);

        // OnBtnShowingComplete is called directly so seq is cleared and the button made opaque
        // even though the rise was cut short.
        if (seq != null)
        {
            seq.Kill();
            OnBtnShowingComplete();
        }

        // Back down to the position the button rose from, wherever an unfinished rise left it.
        HOTween.To(ButtonMoreGames.transform, _dropDownMenu.Duration, new TweenParms()
                                    .Prop("localPosition", _startMoreGamesBtnPos)
                                    .Ease(EaseType.EaseInOutQuad));

        // On iPhone the title, Solmerex button and credits rise by fixed offsets while the
        // drop-down is open; other devices leave them in place.
        if (QualitySetter.Is_iPhone())
        {
            HOTween.Kill(Solmerex.transform);
            HOTween.Kill(CreditsTitle.transform);
            HOTween.Kill(CreditsText.transform);
            HOTween.Kill(Title.transform);

            HOTween.To(Title.transform, _dropDownMenu.Duration, new TweenParms().Prop("localPosition", _startTitilePos + new Vector3(0f, QualitySetter.ApplyQuality(0.431f), 0f)).Ease(EaseType.EaseInOutQuad));
            HOTween.To(Solmerex.transform, _dropDownMenu.Duration, new TweenParms().Prop("localPosition", _startSolmerexBtnPos + new Vector3(0f, QualitySetter.ApplyQuality(0.451f), 0f)).Ease(EaseType.EaseInOutQuad));
            // Inside this branch Is_iPhone is true, so the credits title rises
            // ApplyQuality(0.4649) plus 0.39, and the credits text below rises ApplyQuality(0.52)
            // plus 0.45.
            HOTween.To(CreditsTitle.transform, _dropDownMenu.Duration, new TweenParms().Prop("localPosition", _startCreditsTitlePos + new Vector3(0f, QualitySetter.ApplyQuality(0.4649f) + (QualitySetter.Is_iPhone() ? 0.39f : 0f), 0f)).Ease(EaseType.EaseInOutQuad));
            HOTween.To(CreditsText.transform, _dropDownMenu.Duration, new TweenParms().Prop("localPosition", _startTextPos + new Vector3(0f, QualitySetter.ApplyQuality(0.52f) + (QualitySetter.Is_iPhone() ? 0.45f : 0f), 0f)).Ease(EaseType.EaseInOutQuad));
        }
    }
    
    private void OnDropDownHididngEvent()
    {
        CheckStartPositions();

        // Replays the full show animation, which rises from the start position again.
        AnimatedShowingMoreGamesBtn();

        // Each element tweens back to its recorded rest position over the same drop-down duration.
        if (QualitySetter.Is_iPhone())
        {
            HOTween.Kill(Solmerex.transform);
            HOTween.Kill(CreditsTitle.transform);
            HOTween.Kill(CreditsText.transform);
            HOTween.Kill(Title.transform);

            HOTween.To(Title.transform, _dropDownMenu.Duration, new TweenParms().Prop("localPosition", _startTitilePos).Ease(EaseType.EaseInOutQuad));
            HOTween.To(Solmerex.transform, _dropDownMenu.Duration, new TweenParms().Prop("localPosition", _startSolmerexBtnPos).Ease(EaseType.EaseInOutQuad));
            HOTween.To(CreditsTitle.transform, _dropDownMenu.Duration, new TweenParms().Prop("localPosition", _startCreditsTitlePos).Ease(EaseType.EaseInOutQuad));
            HOTween.To(CreditsText.transform, _dropDownMenu.Duration, new TweenParms().Prop("localPosition", _startTextPos).Ease(EaseType.EaseInOutQuad));
        }
    }
    
    private void AnimatedShowingMoreGamesBtn()
    {
        HOTween.Kill(ButtonMoreGames.transform);

        if (seq != null)
        {
            seq.Kill();
            OnBtnShowingComplete();
        }

        // Device factor: 1 by default, 0.5 on iPhone, 0.82 on iPhone 5.
        float scale = QualitySetter.Is_iPhone() ? (QualitySetter.iPhone5() ? 0.82f : 0.5f) : 1f;

        AudioController.Instance.PlayAudioClip(MoreGamesSound);

        seq = new Sequence();
        // Two steps: a quick rise to 1.75 above the start position, wherever an unfinished drop
        // left the button, then an elastic 0.25 settle relative to that.
        seq.Append(HOTween.To(ButtonMoreGames.transform, 0.5f,
                   new TweenParms().Prop("localPosition", _startMoreGamesBtnPos + new Vector3(0f, QualitySetter.ApplyQuality(1.75f) * scale, 0f)).Ease(EaseType.Linear)));
        // Example: on a plain iPhone, with scale 0.5, the first step ends ApplyQuality(1.75) × 0.5
        // above the start; this relative step then moves another ApplyQuality(0.25) × 0.5, and its
        // completion clears seq.
        seq.Append(HOTween.To(ButtonMoreGames.transform, 2f,
                   new TweenParms().Prop("localPosition", new Vector3(0f, QualitySetter.ApplyQuality(0.25f) * scale, 0f), true).Ease(EaseType.EaseOutElastic).OnComplete(OnBtnShowingComplete)));
        // Both steps run in order, 2.5 seconds in total.
        seq.Play();
    }

    void OnMoreGamesButtonClicked(Button b)
    {
        string url = "https://play.google.com/store/apps/developer?id=Sample+Game+Studio";
        
        // The link is reported to the analytics singleton before the page is opened, and the click
        // sound plays afterward.
        CharmedAnalytics.Instance.OpenLink(url);
        Application.OpenURL(url);

        AudioController.Instance.PlayAudioClip(ButtonClickSound);
    }

    void OnDratelioButtonClicked(Button b)
    {
        // Same flow as the More Games button, with a different page.
        string url = "http://www.games-publisher.example/games/";

        CharmedAnalytics.Instance.OpenLink(url);
        Application.OpenURL(url);

        AudioController.Instance.PlayAudioClip(ButtonClickSound);
    }

    void Update()
    {
    }

    void ShowBtnMoreGames()
    {
        SpriteRenderer spriteMoreBtn = ButtonMoreGames.GetComponent<SpriteRenderer>();

        // The alpha is zeroed first so the tween below fades the button in from invisible over 1.5
        // seconds, while the rise starts at the same time.
        spriteMoreBtn.color = new Color(spriteMoreBtn.color.r, spriteMoreBtn.color.g, spriteMoreBtn.color.b, 0);

        HOTween.To(spriteMoreBtn, 1.5f, new TweenParms().Prop("color", new Color(spriteMoreBtn.color.r, spriteMoreBtn.color.g, spriteMoreBtn.color.b, 1)).Ease(EaseType.EaseOutElastic));
        AnimatedShowingMoreGamesBtn();
    }

    /// <summary>
    /// Null when no rise is running; set by AnimatedShowingMoreGamesBtn and cleared by
    /// OnBtnShowingComplete.
    /// </summary>
    Holoville.HOTween.Sequence seq;

    private void OnBtnShowingComplete()
    {
        // With seq null, later kill checks find nothing left to stop.
        seq = null;

        Button moreBtn = ButtonMoreGames.GetComponent<Button>();
        Color color = moreBtn.NormalColor;
        color.a = 1f;
        moreBtn.NormalColor = color;
    }
    private void OnDestroy()
    {
        // Checked for null before removing the clip that Start added.
        if (AudioController.Instance != null) AudioController.Instance.RemoveClip(MoreGamesSound);

        // Unsubscribes so the menu no longer calls handlers on this destroyed controller.
        if (_dropDownMenu != null)
        {
            _dropDownMenu.OnDropDownShowing -= OnDropDownShowingEvent;
            _dropDownMenu.OnDropDownHiding -= OnDropDownHididngEvent;
        }
    }
}
