/*
 * Drives one animated monster built from sprite parts that a per-monster JSON file describes. Init
 * reads that file in a coroutine and splits its parts into per-frame parts and eight-frame cycled
 * parts. Sprites from the shared sprite pool are then attached to them before
 * Event_OnMonsterLoaded is raised. ShowMonster starts a timed chain: dust effects, a fade-in
 * showing only gray parts, a one-second tint from start colors to white, then an endless frame
 * loop stepped by HOTween callbacks every ANIMATION_FRAME_DURATION. The flags
 * _isBlackShowingAnimation and _isPaintingAnimation pick how the AnimationFrame setter draws each
 * GameMonsterPart, which applies position, visibility and opacity keyed by frame number.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
 
using Holoville.HOTween;
 
public class GameMonster : MonoBehaviour
{
    /// <summary>
    /// Serves both as the fade-in duration in seconds in show() and as the opacity that fade ends
    /// at.
    /// </summary>
    private const float ANIMATION_IN_OPACITY = 1f;
    private const float ANIMATION_SHOW_BLACK_MONSTER = 1f;
    /// <summary>
    /// Serves both as the wait after the fade-in and as the length of the tint from start colors to
    /// white.
    /// </summary>
    private const float ANIMATION_REPAINTING = 1f;
    /// <summary>
    /// Length in seconds of one animation step, so the loop runs about nine steps a second; it also
    /// scales the delay before the tap sound starts.
    /// </summary>
    private const float ANIMATION_FRAME_DURATION = 0.11f;

    /// <summary>
    /// When set, painting draws frame 0 and the normal loop shows the scenario frame one below
    /// AnimationFrame.
    /// </summary>
    public bool IsAdultVersion;
    /// <summary>
    /// When set, Start registers no clips and OnDestroy removes none.
    /// </summary>
    public bool IsForTesting;

    public GameObject Dust1;
    public GameObject Dust2;
    public GameObject Dust3;
    public AudioClip DustSound;
    public AudioClip MonsterReleasingSound;

    public AudioClip OnTap_Cat;
    public AudioClip OnTap_MiniU;
    public AudioClip OnTap_Nut;
    public AudioClip OnTap_OctopusFrog;
    public AudioClip OnTap_OvalFormed;
    public AudioClip OnTap_Sun;
    public AudioClip OnTap_Bird;
    public AudioClip OnTap_Dolphin;
    public AudioClip OnTap_Rabbit;
    public AudioClip OnTap_SpheresFromed;

    private GameObject _dust1;
    private GameObject _dust2;
    private GameObject _dust3;

    private float _opacity = ANIMATION_IN_OPACITY;
    private float _maxOpacity = ANIMATION_IN_OPACITY;

    /// <summary>
    /// Pushes the value to the per-frame parts only; cycled parts keep their own alpha, and each
    /// part clamps the value to its own MaxOpacity.
    /// </summary>
    public float Opacity
    {
        get
        {
            return _opacity;
        }

        set
        {
            _opacity = value;
            _parts.ForEach(p =>
                {
                    p.Opacity = _opacity;
                }
            );
        }
    }

    public float MaxOpacity
    {
        get
        {
            return _maxOpacity;
        }

        set
        {
            // Body parts take the new cap directly, while every other part lowers its own cap by
            // five times the change. Example: HideAnimated tweens 1 to 0 over 0.7 s; once the cap
            // has fallen by 0.2, a non-body cap has fallen by 1.0 and is clamped to 0 after about
            // 0.14 s, while body parts fade for the full 0.7 s.
            var diff = Mathf.Abs(value - _maxOpacity);
            _maxOpacity = value;
            _parts.ForEach(p =>
                {
                    p.MaxOpacity = p.IsBody ? _maxOpacity : p.MaxOpacity - diff * 5;
                }
            );
        }
    }

    /// <summary>
    /// Read from the JSON; the loop counts up to _totalFramesCount - 1 and then jumps back to
    /// _repeatingToEndStartFrameIndex.
    /// </summary>
    private int _totalFramesCount;
    private int _repeatingToEndStartFrameIndex;
    private int _monsterType;

    /// <summary>
    /// Starts at -1 so the first updateCycledAnimation step gives 0 and is drawn, because the
    /// setter ignores a value equal to the current one.
    /// </summary>
    private int _cycledAnimationFrame = -1;
    private int _animationFrame = -1;

    /// <summary>
    /// Both stay true until runRepaintingAnimation clears the black flag; the painting flag is
    /// cleared only when the tint tween completes.
    /// </summary>
    private bool _isBlackShowingAnimation = true;
    private bool _isPaintingAnimation = true;

    private List<GameMonsterPart> _parts = new List<GameMonsterPart>();
    private List<GameMonsterPart> _cycledParts = new List<GameMonsterPart>();

    private GameObject _monster;
    /// <summary>
    /// First frame of the mouth movement and its length in frames; the tap sound is delayed to the
    /// first and stopped after the second.
    /// </summary>
    private int _startCadrMouthAnimation;
    private int _lenthOfMouthAnimation;

    public int CycledAnimationFrame
    {
        get
        {
            return _cycledAnimationFrame;
        }

        set
        {
            // Redraws cycled parts only on a real change, so repeated assignments cost nothing.
            if (value != _cycledAnimationFrame)
            {
                _cycledAnimationFrame = value;
                _cycledParts.ForEach(p => p.ShowPart(_cycledAnimationFrame));
            }
        }
    }

    public int AnimationFrame
    {
        get
        {
            return _animationFrame;
        }

        set
        {
            _animationFrame = value;
            // The black phase shows only gray parts, the painting phase tints colored parts by
            // _fakeRepainingValue, and otherwise each part shows its scenario frame.
            if (_isBlackShowingAnimation)
            {
                _parts.ForEach(p => p.ShowBlackMonster());
            }
            else if (_isPaintingAnimation) 
            {
                // During painting updateAnimation always assigns 0, so frame 0 is drawn in both
                // versions.
                _parts.ForEach(p => p.ShowPartForPaintingAnimation(IsAdultVersion ? 0 : value, _fakeRepainingValue));    
            }
            else
            {
                _parts.ForEach(p => p.ShowPart(value - (IsAdultVersion ? 1 : 0)));
            }
        }
    }
 
    public System.EventHandler Event_OnMonsterLoaded;

    void Start()
    {
        if (!IsForTesting)
        {
            // Each clip has to be registered with the controller before the Play, SetVolume and
            // fade calls made on it later.
            Singleton<AudioController>.Instance.AddAudioClip(DustSound, string.Empty);
            Singleton<AudioController>.Instance.AddToMuted(DustSound);
            Singleton<AudioController>.Instance.AddAudioClip(MonsterReleasingSound, string.Empty);
            Singleton<AudioController>.Instance.AddToMuted(MonsterReleasingSound);
            Singleton<AudioController>.Instance.AddAudioClip(OnTap_Cat, string.Empty);
            Singleton<AudioController>.Instance.AddAudioClip(OnTap_MiniU, string.Empty);
            Singleton<AudioController>.Instance.AddAudioClip(OnTap_Nut, string.Empty);
            Singleton<AudioController>.Instance.AddAudioClip(OnTap_OctopusFrog, string.Empty);
            Singleton<AudioController>.Instance.AddAudioClip(OnTap_OvalFormed, string.Empty);
            Singleton<AudioController>.Instance.AddAudioClip(OnTap_Sun, string.Empty);
            Singleton<AudioController>.Instance.AddAudioClip(OnTap_Bird, string.Empty);
            Singleton<AudioController>.Instance.AddAudioClip(OnTap_Dolphin, string.Empty);
            Singleton<AudioController>.Instance.AddAudioClip(OnTap_Rabbit, string.Empty);
            Singleton<AudioController>.Instance.AddAudioClip(OnTap_SpheresFromed, string.Empty);

            // Every tap sound is registered at 0.1; PlayMonsterSound sets the same level again
            // before each play.
            var volume = 0.1f;
            Singleton<AudioController>.Instance.SetVolume(OnTap_Cat, volume);
            Singleton<AudioController>.Instance.SetVolume(OnTap_MiniU, volume);
            Singleton<AudioController>.Instance.SetVolume(OnTap_Nut, volume);
            Singleton<AudioController>.Instance.SetVolume(OnTap_OctopusFrog, volume);
            Singleton<AudioController>.Instance.SetVolume(OnTap_OvalFormed, volume);
            Singleton<AudioController>.Instance.SetVolume(OnTap_Sun, volume);
            Singleton<AudioController>.Instance.SetVolume(OnTap_Bird, volume);
            Singleton<AudioController>.Instance.SetVolume(OnTap_Dolphin, volume);
            Singleton<AudioController>.Instance.SetVolume(OnTap_Rabbit, volume);
            Singleton<AudioController>.Instance.SetVolume(OnTap_SpheresFromed, volume);
        }
    }

    /// <summary>
    /// True from creation until the repainting phase starts, including the whole fade-in.
    /// </summary>
    public bool IsBlack()
    {
        return _isBlackShowingAnimation;
    }

    public void ShowDarkDust()
    {
        _dust2 = (GameObject)Instantiate(Dust2);
    }

    /// <summary>
    /// The monster id chosen here selects the JSON file, the atlas path in PreloadMonster and the
    /// tap sound in GetMonsterAudioClip.
    /// </summary>
    public void Init(int monsterID)
    {    
        _monster 		= gameObject;
        _monsterType 	= monsterID;
         
        string monstersFolder 	= "monsters";
        string fileName 		= Path.Combine(Application.streamingAssetsPath, monstersFolder + "/m" + _monsterType + "_Animation.json");
        StartCoroutine("downloadFile", fileName);
    }

    public void StopSounds()
    {
        Singleton<AudioController>.Instance.StopAudioClip(DustSound);
        Singleton<AudioController>.Instance.VolumeStopFade(GetMonsterAudioClip());
        Singleton<AudioController>.Instance.StopAudioClip(GetMonsterAudioClip()); 
    }
   
    IEnumerator downloadFile(string url)
    {
        // Absolute paths without a scheme get a file prefix so WWW reads the local
        // streaming-assets file; paths that already carry a scheme are left unchanged.
        if (!url.Contains("://"))
        {
            url = "File://" + url;
        }

        WWW myW = new WWW(url); 
        yield return myW;

        string jsonString = myW.text;
        var jsonData = new JSONObject(jsonString);
        // Every read expects a top-level key of "m" followed by the monster id. TotalFramesCount and
        // RepeatingToEndStartFrameIndex are required, while the mouth fields fall back to 2 and
        // 12.
        _totalFramesCount = (int)jsonData["m" + _monsterType]["TotalFramesCount"].n;
        _repeatingToEndStartFrameIndex = (int)jsonData["m" + _monsterType]["RepeatingToEndStartFrameIndex"].n;
        
        if (jsonData["m" + _monsterType].HasField("StartCadrOfMouthAnimation"))
        {
            _startCadrMouthAnimation = (int)jsonData["m" + _monsterType]["StartCadrOfMouthAnimation"].n;
        }
        else
        {
            _startCadrMouthAnimation = 2;
        }

        if (jsonData["m" + _monsterType].HasField("CountOfCadrsInMouthAnimation"))
        {
            _lenthOfMouthAnimation = (int)jsonData["m" + _monsterType]["CountOfCadrsInMouthAnimation"].n;
        }
        else
        {
            _lenthOfMouthAnimation = 12;
        }

        // The first key in Frames gets the highest sorting order and is drawn on top. Example:
        // three parts get 3, 2 and 1 in key order.
        var sortingOrder = jsonData["m" + _monsterType]["Frames"].Count;
        foreach (var partName in jsonData["m" + _monsterType]["Frames"].keys)
        {
            var part = new GameMonsterPart(partName, jsonData["m" + _monsterType]["Frames"][partName], sortingOrder, _monster.transform);
            // Cycled parts go only to _cycledParts, so Opacity, MaxOpacity and AnimationFrame
            // never reach them.
            if (part.IsCycled)
            {
                _cycledParts.Add(part);
            }
            else
            {
                _parts.Add(part);
            }

            sortingOrder--;
        }

        // Parts are complete at this point; sprites are attached and the loaded event is raised
        // synchronously.
        Load();
        yield return 0;
    }

    public void PreloadMonster()
    {
        // Builds the atlas path from the same m<id> naming used for the JSON file.
        string pathToAtlasFiles = "monsters/m" + _monsterType + "_info";
        Singleton<TPSpritePool>.Instance.LoadAtlas(pathToAtlasFiles, Vector2.zero, true);
    }
    public void UnloadMonster()
    {
        string pathToAtlasFiles = "monsters/m" + _monsterType + "_info";
        Singleton<TPSpritePool>.Instance.UnloadAtlas(pathToAtlasFiles, true);
    }

    public void Load()
    {
        OnAllSpritesLoaded();
    }

    /// <summary>
    /// Looks up each part's sprite in the pool by its JSON key plus ".png", adds a disabled
    /// SpriteRenderer, then notifies Event_OnMonsterLoaded.
    /// </summary>
    public void OnAllSpritesLoaded()
    {
        _parts.ForEach(p =>
        {
            p.AddSprite(Singleton<TPSpritePool>.Instance[p.SpriteName + ".png"]);
        });

        _cycledParts.ForEach(p =>
        {
            p.AddSprite(Singleton<TPSpritePool>.Instance[p.SpriteName + ".png"]);
        });

        if (Event_OnMonsterLoaded != null)
        {
            Event_OnMonsterLoaded(this, new System.EventArgs());
        }
    }
	
    void OnDestroy()
    {
        // The instance check keeps teardown from calling into an audio controller that is already
        // gone.
        if (!IsForTesting && Singleton<AudioController>.Instance != null)
        {
            Singleton<AudioController>.Instance.RemoveClip(DustSound);
            Singleton<AudioController>.Instance.RemoveClip(MonsterReleasingSound);
            Singleton<AudioController>.Instance.RemoveClip(OnTap_Cat);
            Singleton<AudioController>.Instance.RemoveClip(OnTap_MiniU);
            Singleton<AudioController>.Instance.RemoveClip(OnTap_Nut);
            Singleton<AudioController>.Instance.RemoveClip(OnTap_OctopusFrog);
            Singleton<AudioController>.Instance.RemoveClip(OnTap_OvalFormed);
            Singleton<AudioController>.Instance.RemoveClip(OnTap_Sun);
            Singleton<AudioController>.Instance.RemoveClip(OnTap_Bird);
            Singleton<AudioController>.Instance.RemoveClip(OnTap_Dolphin);
            Singleton<AudioController>.Instance.RemoveClip(OnTap_Rabbit);
            Singleton<AudioController>.Instance.RemoveClip(OnTap_SpheresFromed);
        }

        // Removing the handler here and in HideAnimated stops taps from reaching a monster that is
        // hidden or destroyed.
        EasyTouch.On_TouchStart -= On_TouchStart;
        
        _parts.Clear();
        Destroy(_dust1);
        Destroy(_dust2);
        Destroy(_dust3);
        StopAllCoroutines();
        // _monster is this component's own game object, set in Init.
        Destroy(_monster);

    }

    /// <summary>
    /// Stops sounds, touch handling, pending delays and every running tween, then fades the monster
    /// out in 0.7 s, with the release sound fading to silence over the same 0.7 s.
    /// </summary>
    public bool HideAnimated()
    {
        StopSounds();

        EasyTouch.On_TouchStart -= On_TouchStart;
        StopAllCoroutines();

        // The frame loops are chains of tweens that each start the next one in OnComplete, so
        // killing this object's tweens ends the repaint and normal loops.
        HOTween.Kill(this);

        _cycledParts.ForEach(p =>
            {
                // Cycled parts are not reached by MaxOpacity, so they are hidden at once instead
                // of fading.
                p.HidePart();
            }
        );

        HOTween.To(
            this,
            0.7f,
            new TweenParms()
                .Prop("MaxOpacity", 0f)
                .Ease(EaseType.Linear)
        );

        if (!Singleton<AudioController>.Instance.IsMuted())
        {
            Singleton<AudioController>.Instance.StopAudioClip(MonsterReleasingSound);
            // Any fade still running on the clip is cancelled and its volume restored to full
            // before the new play and fade-out.
            Singleton<AudioController>.Instance.VolumeStopFade(MonsterReleasingSound);
            Singleton<AudioController>.Instance.SetVolume(MonsterReleasingSound, 1f);

            Singleton<AudioController>.Instance.PlayAudioClip(MonsterReleasingSound);

            Singleton<AudioController>.Instance.VolumeFadeTo(MonsterReleasingSound, 0f, 0.7f, false);
        }

        // Tells the caller whether ShowMonster had been called before this hide.
        return IsMonsterShowed;
    }

    public bool IsMonsterShowed = false;
    public System.EventHandler Event_MonsterShowed;
    /// <summary>
    /// Timeline from this call: Dust3 at 0 s, Dust1, Dust2 and the dust sound at 0.4 s, and show()
    /// at 0.9 s.
    /// </summary>
    public void ShowMonster()
    {
        IsMonsterShowed = true;
        _dust3 = (GameObject)Instantiate(Dust3);
        StartCoroutine(ShowDustInATime());
    }

    IEnumerator ShowDustInATime()
    {
        yield return new WaitForSeconds(0.4f);
        ShowDust();
    }

    void ShowDust()
    {
        _dust1 = (GameObject)Instantiate(Dust1);
        _dust2 = (GameObject)Instantiate(Dust2);
        StartCoroutine(MonsterShowing());

        if (!Singleton<AudioController>.Instance.IsMuted())
        {
            Singleton<AudioController>.Instance.PlayAudioClip(DustSound);
        }
    }

    IEnumerator MonsterShowing() 
    {
        yield return new WaitForSeconds(0.5f);
        show();
    }

    /// <summary>
    /// Raises Event_MonsterShowed, then fades the parts in over 1 s; one more second later the
    /// repainting phase begins.
    /// </summary>
    public void show() 
    {
        if (Event_MonsterShowed != null)
        {
            Event_MonsterShowed(this, new System.EventArgs());
        }

        // With the black flag still set, this draws only the gray parts.
        AnimationFrame = 0;
        // Parts start fully transparent so the tween below fades them from 0 to 1.
        Opacity = 0f;

        HOTween.To(
            this, 
            ANIMATION_IN_OPACITY, 
            new TweenParms()
                .Prop("Opacity", ANIMATION_IN_OPACITY)
                .Ease(EaseType.Linear)
                .OnComplete(runRepaintingAnimationAfterDelay)
        );
    }

    private void runRepaintingAnimationAfterDelay() 
    {
        StartCoroutine("runRepaintingAnimationAfterDelayCoroutine");   
    }
 
    IEnumerator runRepaintingAnimationAfterDelayCoroutine() 
    {
        yield return new WaitForSeconds(ANIMATION_REPAINTING);
        runRepaintingAnimation();      
    }

    /// <summary>
    /// Resets tint progress to 0 and leaves the black phase, then starts the 0.11 s repaint steps
    /// alongside a 1 s tween of _fakeRepainingValue from 0 to 1.
    /// </summary>
    private void runRepaintingAnimation()
    {
	_fakeRepainingValue = 0f;
        _isBlackShowingAnimation = false;
        _isPaintingAnimation = true;

	if (!Singleton<AudioController>.Instance.IsMuted())
        {
            Singleton<AudioController>.Instance.PlayAudioClip(MonsterReleasingSound);
        }
        
        repaint();
        HOTween.To(
            this, 
            ANIMATION_REPAINTING, 
            new TweenParms()
                .Prop("_fakeRepainingValue", 1f)
                .Ease(EaseType.Linear)
                .OnComplete(endRepaintingAnimation)
        );
    }

	private void repaint() 
	{
		// Each step reschedules itself while painting lasts; the first step after painting ends
		// hands over to the normal loop and starts the tap sound.
		if (_isPaintingAnimation) {
			HOTween.To (this, ANIMATION_FRAME_DURATION, new TweenParms ()
				.Prop ("fakeVariable", fakeVariable + 1)
				.Ease (EaseType.Linear)
				.OnComplete (onRepaintStep)
			);			
		} else {
			runNormalAnimation();
            StartNormalAnimation();
		}
	}

	private void onRepaintStep()
	{
		// Redraws the tint with the current _fakeRepainingValue before the next step is scheduled.
		updateAnimation ();
		repaint ();
	}

	/// <summary>
	/// Tint progress k given to each part during painting; HOTween moves it from 0 to 1 by name.
	/// </summary>
	public float _fakeRepainingValue = 0;

	/// <summary>
	/// The getter always returns 0 and the setter does nothing, so tweening this to 1 only works as
	/// a timer whose OnComplete fires after the given duration.
	/// </summary>
	public int fakeVariable
	{
		get { return 0; }
		set { }
	}


    /// <summary>
    /// Once this is cleared, the next updateAnimation steps frames instead of repainting, and the
    /// next repaint starts the normal loop.
    /// </summary>
    private void endRepaintingAnimation()
    {
        _isPaintingAnimation = false;
    }
    
    /// <summary>
    /// Schedules one normal step; onNormalStep calls this again, so the loop runs until
    /// HOTween.Kill.
    /// </summary>
    private void runNormalAnimation()
    {
        HOTween.To(
            this, 
            ANIMATION_FRAME_DURATION, 
            new TweenParms()
                .Prop("fakeVariable", fakeVariable + 1)
                .Ease(EaseType.Linear)
                .OnComplete(onNormalStep)
        );
    }
 
    private void StartNormalAnimation()
    {
        // Delays the tap sound until the mouth frame; with the default start of 2 the delay is
        // 0.22 s.
        PlayMonsterSound(_startCadrMouthAnimation * ANIMATION_FRAME_DURATION);
    }
 
    /// <summary>
    /// Cancels any fade on the clip, then after the delay plays it at 0.1 and fades it to 0 over
    /// the clip's whole length.
    /// </summary>
    private void PlayMonsterSound(float delay)
    {
        AudioClip clip = GetMonsterAudioClip();
            Singleton<AudioController>.Instance.VolumeStopFade(clip);
            Singleton<AudioController>.Instance.RunLambdaAfterDelay(delay, 
                () => {

                    Singleton<AudioController>.Instance.SetVolume(clip, 0.1f);
                    Singleton<AudioController>.Instance.PlayAudioClip(clip);
                    Singleton<AudioController>.Instance.VolumeFadeTo(clip, 0f, clip.length, false);
                });
    }

    private void onNormalStep()
    {
        updateAnimation();
        updateCycledAnimation();

        runNormalAnimation();
        // Stops the sound once the mouth movement is over; with defaults 2 and 12 that is when
        // AnimationFrame reaches 14.
        if (AnimationFrame == _startCadrMouthAnimation + _lenthOfMouthAnimation)
        {
            Singleton<AudioController>.Instance.StopAudioClip(GetMonsterAudioClip());
            Singleton<AudioController>.Instance.VolumeStopFade(GetMonsterAudioClip());
        }
    }

    /// <summary>
    /// While black or painting, this keeps drawing frame 0. After that, the first call enables
    /// touch and raises the full-animation event, then frames advance with a loop back. Example:
    /// with 40 frames and index 20, frames run 0 to 39 and then 20 to 39 forever.
    /// </summary>
    private void updateAnimation()
    {
        if (_isBlackShowingAnimation || _isPaintingAnimation)
        {
            AnimationFrame = 0;
        }
        else
        {
            if (!isMessageSended)
            {
                isMessageSended = true;
                OnMonsterFullAnimationShowed();
            }

            if (AnimationFrame == _totalFramesCount - 1)
            {
                AnimationFrame = _repeatingToEndStartFrameIndex;
            }
            else
            {
                AnimationFrame++;
            }
        }
    }

    /// <summary>
    /// Cycled parts loop through frames 0 to 7, whatever the frame count in the JSON.
    /// </summary>
    private void updateCycledAnimation()
    {
        if (CycledAnimationFrame == 7)
        {
            CycledAnimationFrame = 0;
        }
        else
        {
            CycledAnimationFrame++;
        }
    }
    
    /// <summary>
    /// Wraps to 0 instead of to the repeating index. Example: with 40 frames, 39 is followed by 0.
    /// </summary>
    private void ChangeFrame()
    {
        int frame = AnimationFrame;

        frame++;
        if (frame >= _totalFramesCount)
        {
            frame = 0;
        }

        AnimationFrame = frame;
    }

    public System.EventHandler Event_MonsterFullAnimationShowed;
    void OnMonsterFullAnimationShowed()
    {
        // Touch is subscribed only here, so taps are ignored until the normal loop has started.
        EasyTouch.On_TouchStart += On_TouchStart;
        if (Event_MonsterFullAnimationShowed != null)
        {
            Event_MonsterFullAnimationShowed(this, new System.EventArgs());
        }
    }

    /// <summary>
    /// Only gray parts are hit-tested; the first gray sprite whose bounds contain the touch plays
    /// the tap sound at once, restarts the frame loop at 0 and is reported to analytics.
    /// </summary>
    public void On_TouchStart(Gesture gesture)
    {
        bool fingerEvent = false;
        foreach (var part in _parts) 
        {
            if (part.IsGray)
            {
                // Converts the touch from pixels to world units and moves it into the centered
                // coordinate system before the sprite bounds are tested.
                Vector2 pos = MathHelpers.ToCenterCoordinateSystem(MathHelpers.Vector2PixelsToUnits(gesture.position));

                if (part.PartObject.GetComponent<SpriteRenderer>().bounds.Contains(pos)) 
                {
                    fingerEvent = true;
                    PlayMonsterSound(0f);
                    break;
                }
            }
        }

        if (fingerEvent == true)
        {
            // Restarting at 0 also replays the mouth frames, so onNormalStep stops the tap sound
            // again at the end of the mouth animation.
            AnimationFrame = 0;
            
            Singleton<CharmedAnalytics>.Instance.MonsterPressed(_monsterType);
        }
    }
 
    private AudioClip GetMonsterAudioClip()
    {
        // Maps the monster id to a tap sound. Ids not listed here return null, and the audio calls
        // then receive a null clip.
        if (_monsterType == 6 || _monsterType == 7 || _monsterType == 8 || _monsterType == 14 || _monsterType == 28 || _monsterType == 29)
        {
            return OnTap_Cat;
        }
        else if (_monsterType == 18)
        {
            return OnTap_MiniU;
        }
        else if (_monsterType == 23)
        {
            return OnTap_Nut;
        }
        else if (_monsterType == 25)
        {
            return OnTap_OctopusFrog;
        }
        else if (_monsterType == 1 || _monsterType == 3 || _monsterType == 4 || _monsterType == 5 || _monsterType == 9 
            || _monsterType == 13 || _monsterType == 19 || _monsterType == 20 || _monsterType == 21 || _monsterType == 22)
        {
            return OnTap_OvalFormed;
        }
        else if (_monsterType == 2)
        {
            return OnTap_Sun;
        }
        else if (_monsterType == 24 || _monsterType == 26 || _monsterType == 27)
        {
            return OnTap_Bird;
        }
        else if (_monsterType == 30)
        {
            return OnTap_Dolphin;
        }
        else if(_monsterType == 15)
        {
            return OnTap_Rabbit;
        }
        else if(_monsterType == 10 || _monsterType == 11 || _monsterType == 12 || _monsterType == 16 || _monsterType == 17)
        {
            return OnTap_SpheresFromed;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Makes OnMonsterFullAnimationShowed run once per monster, so the touch handler is not
    /// subscribed twice.
    /// </summary>
    bool isMessageSended = false;
}

/// <summary>
/// One sprite object of a monster, whose per-frame position, visibility and opacity are read from
/// its JSON scenario.
/// </summary>
public class GameMonsterPart
{
    public bool IsBody;
    /// <summary>
    /// Colored parts start at one of these colors and are tinted toward white as painting
    /// progresses.
    /// </summary>
    public Color START_COLOR_BLUE = new Color(58f / 255, 67f / 255, 124f / 255);
    public Color START_COLOR_YELLOW = new Color(248f / 255, 252f / 255, 149f / 255);
    public bool IsLoadingComplete = false;

    private float _maxOpacity = 1f;
    private float _opacity = 1f;

    public float MaxOpacity
    {
        get 
        {
            return _maxOpacity;
        }

        set
        {
            // Clamps the cap to 0..1 and the current opacity to the new cap, then writes that
            // opacity as the renderer's alpha.
            _maxOpacity = Mathf.Clamp(value, 0f, 1f);
            _opacity = Mathf.Clamp(_opacity, 0f, _maxOpacity);
            var oldColor = _partObject.GetComponent<SpriteRenderer>().color;
            _partObject.GetComponent<SpriteRenderer>().color = new Color(oldColor.r, oldColor.g, oldColor.b, _opacity);
        }
    }

    public float Opacity 
    {
        get
        {
            return _opacity;
        }

        set 
        {
            // Clamps to 0..MaxOpacity, so a part whose cap reached 0 stays invisible whatever
            // value is set.
            _opacity= Mathf.Clamp(value, 0f, _maxOpacity);
            var oldColor = _partObject.GetComponent<SpriteRenderer>().color;
            _partObject.GetComponent<SpriteRenderer>().color = new Color(oldColor.r, oldColor.g, oldColor.b, _opacity);
        }
    }

    private int _curFrm;

    public int currentFrame 
    {
        get 
        { 
            return _curFrm;
        }

        set 
        {
            // Assigning a frame number draws that frame at once.
            _curFrm = value;
            ShowPart(_curFrm);
        }
    }

    public bool IsGray
    {
        get { return _isGray; }
    }

    public GameObject PartObject
    {
        get { return _partObject; }
    }

    public bool IsCycled
    {
        get { return _isCycled;  }
    }

    public string SpriteName;
    private GameObject _partObject;
    private Dictionary<int, Vector2> _positionScenario;
    private Dictionary<int, bool> _visibilityScenario;
    private int _sorttingOrder;
    /// <summary>
    /// JSON object keyed by frame numbers as strings; a frame only holds the properties that change
    /// in it.
    /// </summary>
    private JSONObject _scenario;

    private bool _isBlue;
    private bool _isYellow;
    private bool _isCycled;
    private bool _isGray;

    /// <summary>
    /// Set for blue, yellow or gray parts; it is cleared once a tint reaches white, so the color is
    /// not set again.
    /// </summary>
    private bool _shouldSetColor;

    public GameMonsterPart(string fileName, JSONObject info, int sorttingOrder, Transform parent)
    {
        _scenario = info;

        SpriteName = fileName;
        // Names containing body, leg or hand count as body parts and fade at the parent's own rate
        // in MaxOpacity.
        IsBody = fileName.Contains("body") || fileName.Contains("leg") || fileName.Contains("hand");
        _partObject = new GameObject("Part: " + SpriteName);
        _partObject.transform.position = Vector2.zero;
        _partObject.transform.parent = parent;
        // The part lives on its parent's layer, under the parent's transform.
        _partObject.layer = parent.gameObject.layer;

        _sorttingOrder = sorttingOrder;

        if (info["blue"] != null) 
        {
            _isBlue = (bool)info["blue"];
        }

        if (info["yellow"] != null)
        {
            _isYellow = (bool)info["yellow"];
        }

        if (info["cycled"] != null)
        {
            _isCycled = (bool)info["cycled"];
        }

        if (info["gray"] != null) 
        {
			_isGray = (bool)info["gray"];	
        }

        _shouldSetColor = _isYellow || _isBlue || _isGray;

        // There is no SpriteRenderer yet at this point, so ShowPart draws nothing until AddSprite
        // has run.
        ShowPart(0);
    }

    public void AddSprite(Sprite sprite)
    {
        var spriteRenderer = _partObject.AddComponent<SpriteRenderer>();
        spriteRenderer.sortingLayerName = "Monster";
        spriteRenderer.sortingOrder = _sorttingOrder;
        spriteRenderer.sprite = sprite;
		// The part stays hidden until a frame's visibility value or a forced visibility enables
		// it.
		spriteRenderer.enabled = false;
    }

    public void ShowPart(int frameNum) 
    {
        if (_partObject.GetComponent<SpriteRenderer>() != null)
        {
			// Each call resets opacity to 1 and color to white, so an earlier Opacity value or
			// tint does not carry into the drawn frame.
			_opacity = 1;
			_partObject.GetComponent<SpriteRenderer>().color = Color.white;
            SetPositionInFrame(frameNum);
            SetVisibilityInFrame(frameNum);
            SetOpacityInFrame(frameNum);            
        }
    }

	public void ShowBlackMonster()
	{
		// Sets the start tint on colored parts, then shows gray parts and hides all others.
		ShowPartForPaintingAnimation(0, 0);
		SetForceVisibility (_isGray);
	}
	 
    public void ShowPartForBlackShowingAnimation(int frameNum)
    {
        if (_isCycled)
        {
            SetPositionInFrame(frameNum);
            SetVisibilityInFrame(frameNum);
            SetOpacityInFrame(frameNum); 
        }
        else if (frameNum == 0)
        {
			// Non-cycled parts react only to frame 0, where they look as in ShowBlackMonster.
			ShowPartForPaintingAnimation(frameNum, 0);
			SetForceVisibility (_isGray);
        }
    }
  
    public void ShowPartForPaintingAnimation(int frameNum, float k)
    {
        if (_partObject.GetComponent<SpriteRenderer>() != null)
        {
            if (_isCycled)
            {
                SetPositionInFrame(frameNum);
                SetVisibilityInFrame(frameNum);
                SetOpacityInFrame(frameNum); 
            }
            else
            {
                // Frame 1 is drawn on top of frame 0, so any property frame 1 lacks keeps its
                // frame 0 value.
                if (frameNum == 1)
                {
                    SetPositionInFrame(0);
                    SetVisibilityInFrame(0);
                    SetOpacityInFrame(0);
                }

                SetPositionInFrame(frameNum);
                SetVisibilityInFrame(frameNum);
                SetOpacityInFrame(frameNum);

                if (_shouldSetColor)
                {
                    if (!_isGray)
                    {
                        // At k of 1 the tint is done: the material goes white and _shouldSetColor
                        // is cleared, so later calls skip coloring.
                        if (k >= 1)
                        {
                            k = 1;
                            _shouldSetColor = false;
                            _partObject.GetComponent<SpriteRenderer>().material.color = Color.white;
                        }
                        else if (_isBlue)
                        {
                            // Each channel moves from the start value toward 1 by k. Example: at k
                            // = 0.5 red is 58/255 + 0.5 × 197/255, about 0.61.
                            _partObject.GetComponent<SpriteRenderer>().color = START_COLOR_BLUE + new Color((1f - START_COLOR_BLUE.r) * k, (1f - START_COLOR_BLUE.g) * k, (1f - START_COLOR_BLUE.b) * k);
                        }
                        else if (_isYellow)
                        {
                            _partObject.GetComponent<SpriteRenderer>().color = START_COLOR_YELLOW + new Color((1f - START_COLOR_YELLOW.r) * k, (1f - START_COLOR_YELLOW.g) * k, (1f - START_COLOR_YELLOW.b) * k);
                        }
                    }
                    else
                    {
						// Gray parts are hidden while colored parts are tinted.
						SetForceVisibility (false);
                    }
                }
            }         
        }
    }
   
    public void HidePart()
    {
        SpriteRenderer part = _partObject.GetComponent<SpriteRenderer>();
        if (part != null)
        {
            _partObject.GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// Does nothing when the frame or its position is missing, so the part keeps its last position;
    /// the value is passed through QualitySetter.ApplyQualityDurty before it is assigned.
    /// </summary>
    private void SetPositionInFrame(int frameNumber)
    {
        if (_scenario[frameNumber.ToString()] != null &&  _scenario[frameNumber.ToString()]["position"] != null)
        {
            var position = new Vector2(_scenario[frameNumber.ToString()]["position"]["x"].n, _scenario[frameNumber.ToString()]["position"]["y"].n);
            _partObject.transform.position = QualitySetter.ApplyQualityDurty(position);
        }
    }

    private void SetVisibilityInFrame(int frameNumber)
    {
        if (_scenario[frameNumber.ToString()] != null && _scenario[frameNumber.ToString()]["visibility"] != null)
        {
            bool visible = _scenario[frameNumber.ToString()]["visibility"].b;
            _partObject.GetComponent<SpriteRenderer>().enabled = visible;
        }
    }

	private void SetForceVisibility(bool visible)
	{
		_partObject.GetComponent<SpriteRenderer>().enabled = visible;
	}

    /// <summary>
    /// The JSON opacity is a percentage of the part's current opacity. Example: 50 with _opacity 1
    /// gives alpha 0.5.
    /// </summary>
    private void SetOpacityInFrame(int frameNumber)
    {
        if (_scenario[frameNumber.ToString()] != null && _scenario[frameNumber.ToString()]["opacity"] != null)
        {
            float opacity = _scenario[frameNumber.ToString()]["opacity"].n;

            var color = _partObject.GetComponent<SpriteRenderer>().color;
            _partObject.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, _opacity * (opacity / 100f));
        }
    }
}
