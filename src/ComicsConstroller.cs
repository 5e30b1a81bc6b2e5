/*
 * Plays a four-panel intro comic with narration and background music, then hands over to the main
 * scene. Start builds the panels and lays them out, and a chain of coroutines reveals each panel
 * in turn for its entry in _secondsToWait. After the last panel, or on any touch via SkipComics,
 * ShowMenu reports how far the viewer got, fades the panels out and loads MainScene additively. It
 * then fades the backdrop away and finally destroys the panels and this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class ComicsConstroller : MonoBehaviour
{
    private readonly List<ComicsPart> _comicsParts = new List<ComicsPart>();
    private Transform _transform;
    /// <summary>
    /// Display time per panel, indexed like _comicsParts; their sum (39 s) is the denominator of
    /// the exit fraction reported in ShowMenu.
    /// </summary>
    private float[] _secondsToWait = new float[] { 7f, 11f, 11f, 10f };
    /// <summary>
    /// Set at the end of Start, so the measured time also covers the one-second delay before the
    /// first panel.
    /// </summary>
    private float _timeStamp;

    void Awake()
    {
        TransitionController.Instance.LoadStartResources();
    }

    void Start () {
        AudioController.Instance.LoadSoundSettings();
        CurrentUnityScene.Instance.SceneName = "ComicsScene";

        _transform = transform;

        AudioController.Instance.AddAudioClip(ComicsNarration, string.Empty, false);
        AudioController.Instance.SetVolume(ComicsNarration,1f);
        AudioController.Instance.AddAudioClip(ComicsBack, string.Empty, false);
        // Background music starts silent and is faded up to 0.2 over five seconds once playback
        // begins.
        AudioController.Instance.SetVolume(ComicsBack,0f);
        AudioController.Instance.SetLoop(ComicsBack, true);

        var positions = new[]
        {
            QualitySetter.ApplyQuality(new Vector3(-7.67f, 0.02f, 0f)),
          QualitySetter.ApplyQuality(new Vector3(0.04f, 0.02f, 0f)),
          QualitySetter.ApplyQuality(new Vector3(-7.67f, -10.24f, 0f)),
          QualitySetter.ApplyQuality(new Vector3(0.04f, -10.24f, 0f)),
        };

    float partWidth = 0f;
    // creating parts of comics
    for (int part = 0; part < 4; part++)
    {
      var comics = new ComicsPart(part + 1, TPSpritePool.Instance["comics_" + (part + 1) + "_blured.png"], TPSpritePool.Instance["comics_" + (part + 1) + "_0.png"], TPSpritePool.Instance["comics_" + (part + 1) + "_1.png"],  _transform);
      _comicsParts.Add(comics);

      partWidth = comics.ContentSize.x;
      // Each panel is offset by half its size from its grid point in the list above.
      comics.Position = positions[part] + comics.ContentSize / 2;

    }

      // On desktop the grid is replaced by one centred row, stepped by the last panel's width plus
      // a gap of 1. With width 7 the step is 8, totalWidth is 24, and the x positions come out as
      // -12, -4, 4 and 12.
      if (QualitySetter.Desktop()) {
        float distanceBetweenComicsParts = 1f;
        var totalWidth = (partWidth + distanceBetweenComicsParts) * (_comicsParts.Count -1);
        _comicsParts.ForEach(part => {
          part.Position = new Vector3(- totalWidth / 2 + (partWidth + distanceBetweenComicsParts) * _comicsParts.IndexOf(part), 0f, 0f);
        });
      }

      _timeStamp = Time.time;
    StartCoroutine(ShowFirstPicureWithDelay());
    }

    void OnEnable()
    {
        EasyTouch.On_TouchStart += On_TouchStart;
    }

    void OnDisable()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
    }

    void OnDestroy()
    {
        Destroy(ObjectToShowBack);
        // The music fade is only requested when an audio controller instance still exists at
        // teardown.
        if (AudioController.Instance != null) 
        {
          AudioController.Instance.VolumeFadeTo(ComicsBack, 0f, 0.5f, true);
        }
        EasyTouch.On_TouchStart -= On_TouchStart;
    }

    void On_TouchStart(Gesture gesture)
    {
        SkipComics();
    }

    IEnumerator ShowFirstPicureWithDelay() {
        yield return new WaitForSeconds(1);
        AudioController.Instance.PlayAudioClip(ComicsNarration);
        AudioController.Instance.PlayAudioClip(ComicsBack);
        AudioController.Instance.VolumeFadeTo(ComicsBack, 0.2f, 5f);
        StartCoroutine(ShowPicureWithDelay());
    }

    int currentShowedPicture;

    /// <summary>
    /// Reveals the panel at currentShowedPicture, holds it for its time, stops its animation and
    /// starts itself again for the next panel; after the fourth panel it starts ShowMenu instead.
    /// </summary>
    IEnumerator ShowPicureWithDelay()
    {
      _comicsParts[currentShowedPicture].HideBlured ();
      yield return new WaitForSeconds(_secondsToWait[currentShowedPicture]);

      _comicsParts[currentShowedPicture].StopFramesAnimation();
      currentShowedPicture++;
      if (currentShowedPicture < _comicsParts.Count)
        StartCoroutine(ShowPicureWithDelay());
      else
      {
        StartCoroutine(ShowMenu());
      }
    }
    public GameObject ObjectToShowBack;
    public AudioClip ComicsNarration;
    public AudioClip ComicsBack;
    public GameObject Back;
    public GameObject BackMagic;
    List<AudioSource> _audioSources = new List<AudioSource>();

    IEnumerator ShowMenu()
    {
      // Unsubscribed on the way to the menu, skipped or not, so no later touch restarts ShowMenu.
      EasyTouch.On_TouchStart -= On_TouchStart;

      // Share of the whole sequence the viewer saw, clamped to 0..1: leaving 19.5 s after Start
      // gives 19.5 / 39 = 0.5, and anything past 39 s reports 1.
      var elapsed = Time.time - _timeStamp;
      var totalDuration = 0f;

      foreach (var seconds in _secondsToWait) {
        totalDuration += seconds;
      }

      CharmedAnalytics.Instance.ComicsExitAt(Mathf.Clamp(elapsed / totalDuration, 0f ,1f));



      Back.SetActive(true);

        BackMagic.SetActive(true);
        _comicsParts.ForEach(c => c.HideAnimated());

        // Yielding a plain value resumes the coroutine on the next frame.
        yield return 1f;

        Application.LoadLevelAdditive("MainScene");

        // Waits frame by frame until the additive load finishes, and only then marks MainScene as
        // the current scene.
        while (Application.isLoadingLevel) {
            yield return 0;
        }

        CurrentUnityScene.Instance.SceneName = "MainScene";
        CharmedAnalytics.Instance.EnteredScene (CurrentUnityScene.Instance.SceneName);

    yield return 1f;

        // a little later we have to hide the back object
        var filledRetangle = ObjectToShowBack.GetComponent<TiledSprite>();
        var startingColor = filledRetangle.SpriteColor;
        // Fades the backdrop's alpha to zero over one second; on completion HideObjectForever
        // deactivates it.
        HOTween.To(filledRetangle, 1f, new TweenParms()
                                       .Ease(EaseType.EaseOutQuart)
                .OnComplete(HideObjectForever).Prop("SpriteColor", new Color(startingColor.r, startingColor.g, startingColor.b, 0))
        );

        yield return new WaitForSeconds(2);
        // The splash is initialized only if an object named Splash exists once the main scene has
        // loaded.
        var splashObj = GameObject.Find("Splash");
        if (splashObj != null) {
            var splash = splashObj.GetComponent<SplashController>();
            splash.Initialize();
        }

        // Stops each panel's tweens and destroys its sprite objects before this controller removes
        // itself.
        _comicsParts.ForEach(c => c.Destroy());
        _comicsParts.Clear();
        Destroy(gameObject);
    }

    void HideObjectForever()
    {
        ObjectToShowBack.SetActive(false);
    }

    void SkipComics()
    {
      foreach (var audioSource in _audioSources) {
        audioSource.Stop();  
      }

      // Stopping all coroutines cancels the pending reveal chain, so no panel advances after the
      // skip; ShowMenu is then started anew.
      StopAllCoroutines();
      AudioController.Instance.VolumeFadeTo(ComicsNarration, 0f, 0.2f, true);
      _comicsParts.ForEach(c => c.StopFramesAnimation());

        StartCoroutine(ShowMenu());
    }
}
