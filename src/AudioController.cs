/*
 * Keeps one AudioSource per registered clip, keyed by clip name and placed on a child GameObject,
 * and sends play, stop, volume and fade requests through that map. Fades are HOTween tweens on the
 * source's volume property, and delayed actions run as coroutines on this component. A mute flag
 * stored in PlayerPrefs skips or silences clips in the muted list, and it scales background music
 * by a multiplier of 0 or 1. Background music is one looping clip. Starting another while one is
 * active stores the request, fades the current track out, and plays the stored track once the old
 * clip has been removed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class AudioController : Singleton<AudioController>
{
	/// <summary>
	/// PlayerPrefs key for the mute flag. IsMuted and MuteMultiplier read it, and SetMute writes
	/// it.
	/// </summary>
	private const string _isApplicationMutedKey = "IsApplicationMuted";
	
	private Transform _transform;
    /// <summary>
    /// Keyed by clip.name, so two different clips that share a name cannot both be registered.
    /// </summary>
    private readonly Dictionary<string, AudioSource> _sources = new Dictionary<string, AudioSource>();
    /// <summary>
    /// Clips here are skipped or silenced only while the mute flag is on. AddToMuted does not check
    /// for duplicates, and RemoveClip removes only the first occurrence.
    /// </summary>
    private List<AudioClip> _mutedSounds = new List<AudioClip>();
    private AudioClip _backgroundMusic;
    private AudioClip _newBackgroundMusic;
    /// <summary>
    /// _backgroundVolume holds the requested level and _realBackgroundVolume holds that level after
    /// the mute multiplier. For example, 0.8 requested while muted stores 0.8 and 0.
    /// </summary>
    public float _backgroundVolume;
    public float _realBackgroundVolume;
    /// <summary>
    /// These fields hold a pending background track request. PlayBackgroundMusic fills them when a
    /// track is already active, and ForceStopBackgroundMusic consumes them.
    /// </summary>
    private float _newFadeInDuration;
    private float _newVolume;
    private float _newDelay;
    private bool _shouldPlayNewBackground;

    protected AudioController() { }
	
	private void Start() 
	{
		_transform = transform;
	}

	public void LoadSoundSettings() 
	{
		SetMute(PlayerPrefsBool.GetBool(_isApplicationMutedKey, false));
	}

    public void AddAudioClip(AudioClip clip, string customName = "", bool autoRemove = false)
    {
        // A duplicate name logs an error and returns without creating a second source.
        if (_sources.ContainsKey(clip.name))
        {
            Debug.LogError("AudioClip with name " + clip.name + " already exists.\nTry to use custom name if you really need two instances of this sound");
            return;
        }

        GameObject go = new GameObject("audio: " + clip.name);
        // Start may not have run yet if a clip is added before the first frame, so the transform
        // is cached here if needed.
        _transform = _transform ?? transform;
        go.transform.parent = _transform;
        AudioSource ats = go.AddComponent<AudioSource>();
        ats.clip = clip;
        _sources.Add(clip.name, ats);
    }

    public void AddToMuted(AudioClip clip)
    {
        _mutedSounds.Add(clip);
    }

    public void PlayBackgroundMusic(AudioClip clip)
    {
        PlayBackgroundMusic(clip, 1, 1, 0);
    }

    public void PlayBackgroundMusic(AudioClip clip, float fadeInDuration, float volume = 1f, float delay = 0f)
    {
        if (clip == null) return;
        
        // With a track already active, the new one is queued and the old one fades out. Any delay
        // is counted from the end of that fade.
        if (_backgroundMusic != null)
        {
            _newBackgroundMusic = clip;
            _newFadeInDuration = fadeInDuration;
            _newVolume = volume;
            _newDelay = delay;
            _shouldPlayNewBackground = true;
            StopBackgroundMusic();
            return;
        }

        _backgroundVolume = volume;
        volume *= MuteMultiplier();
        _realBackgroundVolume = volume;
        if (!_sources.ContainsKey(clip.name))
        {
            AddAudioClip(clip);
        }
        _backgroundMusic = clip;
        SetLoop(_backgroundMusic, true);
        // The source starts at zero so the delayed fade rises from silence to the target volume.
        SetVolume(_backgroundMusic, 0);
        // The lambda plays the clip only if it is still the background music when the delay ends,
        // so a stop or another track in the meantime is kept. It captures the volume after the
        // mute multiplier has been applied.
        RunLambdaAfterDelay(delay, ()=>
        {
            if (_backgroundMusic != clip) return;
            PlayAudioClip(_backgroundMusic);
            VolumeFadeTo(_backgroundMusic, volume, fadeInDuration);
        });
    }

    public void ForceSetBackgroundMusicVolume(float volume)
    {
        if (_backgroundMusic != null)
        {
            _backgroundVolume = volume;
            // This value is not clamped here, but SetVolume clamps it to 0..1 when applying it.
            _realBackgroundVolume = volume * MuteMultiplier();
            VolumeStopFade(_backgroundMusic);
            SetVolume(_backgroundMusic, _realBackgroundVolume);
        }
    }

    public void SetBackgroundMusicVolume(float volume)
    {
        if (_backgroundMusic != null)
        {
            VolumeStopFade(_backgroundMusic);
            volume = Mathf.Clamp(volume, 0, 1);
            _backgroundVolume = volume;
            volume *= MuteMultiplier();
            _realBackgroundVolume = volume;
            const float step = 0.2f;
            // The fade runs at 0.2 volume per second. Going from 0.2 to 0.8 gives 0.6 / 0.2 = 3
            // seconds, and an unchanged volume gives a zero-length fade.
            float fade = Mathf.Abs(volume - GetVolume(_backgroundMusic)) / step;
            VolumeFadeTo(_backgroundMusic, volume, fade);
        }
    }

    public void ForceStopBackgroundMusic()
    {
        if (_backgroundMusic != null)
        {
            VolumeStopFade(_backgroundMusic);
            StopAudioClip(_backgroundMusic);
            // This destroys the source's GameObject, so a later play of the same clip needs
            // AddAudioClip again, which PlayBackgroundMusic does itself.
            RemoveClip(_backgroundMusic);
            _backgroundMusic = null;
            if (_shouldPlayNewBackground)
            {
                _shouldPlayNewBackground = false;
                // _backgroundMusic is already null at this point, so this call starts the pending
                // track instead of queuing it again.
                PlayBackgroundMusic(_newBackgroundMusic, _newFadeInDuration, _newVolume, _newDelay);

                _newBackgroundMusic = null;
            }
        }
    }

    public void StopBackgroundMusic()
    {
        if (_backgroundMusic != null)
        {
            VolumeStopFade(_backgroundMusic);
            // This is a linear half-second fade to zero. On completion, ForceStopBackgroundMusic
            // removes the clip and starts any pending track. Calling this again mid-fade kills the
            // running tween first and restarts the fade from the current volume.
            VolumeFadeTo(_backgroundMusic, 0, 0.5f, removeAfterCompletion: false, ease: EaseType.Linear, onCompletion: ForceStopBackgroundMusic);
        }
    }

    public void PlayAudioClip(AudioClip clip)
    {
        // A clip is skipped only when it is both in the muted list and the mute flag is set. Any
        // other clip plays regardless of mute.
        if (_mutedSounds.Contains(clip) && IsMuted()) return;

        PlayAudioClip(clip.name);
    }

    public void PlayAudioClip(string clipName)
    {
        if (_sources.ContainsKey(clipName))
            _sources[clipName].Play();
        else
            Debug.LogWarning("AudioController: failed to play sound with name <" + clipName + ">.\nReason: no sound file was found with this name.\nTry to use AddAudioClip function before calling PlayAudioClip");
    }

    public void StopAudioClip(AudioClip clip)
    {
        StopAudioClip(clip.name);
    }

    public void StopAudioClip(string clipName)
    {
        if (_sources.ContainsKey(clipName))
            _sources[clipName].Stop();
        else
            Debug.LogWarning("AudioController: failed to stop sound with name <" + clipName + ">.\nReason: no sound file was found with this name.\nTry to use AddAudioClip function before calling PlayAudioClip");
    }

    public void RemoveClip(AudioClip clip)
    {
        if (_mutedSounds.Contains(clip)) _mutedSounds.Remove(clip);
        if (_sources.ContainsKey(clip.name))
        {
            Destroy(_sources[clip.name].gameObject);
            _sources.Remove(clip.name);
        }
    }

    public void SetVolume(AudioClip clip, float volume)
    {
        // A muted clip is forced to 0 whatever volume is passed. Otherwise the volume is clamped
        // to 0..1, and unknown names are ignored.
        if (_mutedSounds.Contains(clip) && IsMuted()) _sources[clip.name].volume = 0;
        else if (_sources.ContainsKey(clip.name))
            _sources[clip.name].volume = Mathf.Clamp(volume, 0, 1);
    }

    public float GetVolume(AudioClip clip)
    {
        return _sources[clip.name].volume;
    }

    public void SetLoop(AudioClip clip, bool loop)
    {
        _sources[clip.name].loop = loop;
    }

    public void VolumeFadeTo(AudioClip clip, float volume, float duration, bool removeAfterCompletion = false, EaseType ease = EaseType.Linear, Action onCompletion = null)
    {
        // For a muted clip, no tween is created, so neither onCompletion nor removeAfterCompletion
        // ever takes effect.
        if (_mutedSounds.Contains(clip) && IsMuted()) return;

        // The target volume is clamped to 0..1. On completion, the caller's callback runs before
        // any removal.
        HOTween.To(_sources[clip.name], duration, new TweenParms()
                .Prop("volume", Mathf.Clamp(volume, 0, 1))
                .Ease(ease)
                .OnComplete(() =>
                        {
                            if (onCompletion != null) onCompletion();
                            if (removeAfterCompletion) RemoveClip(clip);
                        }
                )
        );
    }

    public void VolumeFadeTo(string clipName, float volume, float duration, bool removeAfterCompletion = false, EaseType ease = EaseType.Linear, Action onCompletion = null)
    {
        VolumeFadeTo(_sources[clipName].clip, volume, duration, removeAfterCompletion, ease, onCompletion);
    }

    public void VolumeStopFade(string clipName)
    {
        VolumeStopFade(_sources[clipName].clip);
    }

    public AudioSource SourceForName(AudioClip clip) { return _sources[clip.name]; }
    public AudioSource SourceForName(string clipName) { return _sources[clipName]; }

    public void VolumeStopFade(AudioClip clip)
    {
        // This kills the tweens targeting this clip's source, leaving its volume wherever the fade
        // had reached.
        HOTween.Kill(_sources[clip.name]);
    }

    public void RunLambdaAfterDelay(float delay, Action lambda)
    {
        StartCoroutine(runLambdaAfterDelay(delay, lambda));
    }

    /// <summary>
    /// Uses WaitForSeconds, so the delay follows scaled game time and runs on this component's
    /// coroutine.
    /// </summary>
    private IEnumerator runLambdaAfterDelay(float delay, Action lambda)
    {
        yield return new WaitForSeconds(delay);
        lambda();
    }

    public void PlayClipAfterClip(AudioClip c1, AudioClip c2)
    {
        // If either clip is in the muted list while muted, neither clip is played.
        if (_mutedSounds.Contains(c1) || _mutedSounds.Contains(c2))
            if (IsMuted()) return;

        PlayAudioClip(c1);
        // c2 starts c1.length seconds after c1 starts.
        RunLambdaAfterDelay(c1.length, ()=>{
                PlayAudioClip(c2);
            }
        );
    }

    public void PlayClipAfterClip(string c1, string c2)
    {
        PlayClipAfterClip(_sources[c1].clip, _sources[c2].clip);
    }

    public void PlayClipAfterDelay(AudioClip clip, float delay)
    {
        // Mute is checked here at scheduling time, and PlayAudioClip checks it again when the
        // delay ends.
        if (_mutedSounds.Contains(clip) && IsMuted()) return;

        RunLambdaAfterDelay(delay, ()=>{
            PlayAudioClip(clip);
        });
    }

    public void PlayClipAfterDelay(string clipName, float delay)
    {
        PlayClipAfterDelay(_sources[clipName].clip, delay);
    }

    public void PlayClipFromFade(AudioClip clip, float duration, float volume, EaseType ease = EaseType.Linear, Action onCompletion = null)
    {
        if (_mutedSounds.Contains(clip) && IsMuted()) return;

        // The clip starts at zero and fades up, so the requested volume is reached only after the
        // full duration.
        SetVolume(clip, 0);
        PlayAudioClip(clip);
        VolumeFadeTo(clip, volume, duration, false, ease, onCompletion);
    }

    public void PlayClipFromFade(string clipName, float duration, float volume, EaseType ease = EaseType.Linear, Action onCompletion = null)
    {
        PlayClipFromFade(_sources[clipName].clip, duration, volume, ease, onCompletion);
    }

    public bool IsClipAdded(AudioClip clip)
    {
        return _sources.ContainsKey(clip.name);
    }

    /// <summary>
    /// Reports whether the source is playing right now, not whether it has ever played. The clip
    /// must already be registered.
    /// </summary>
    public bool IsClipAlreadyPlayed(AudioClip clip)
    {
        return _sources[clip.name].isPlaying;
    }

    public bool IsMuted()
    {
        return PlayerPrefsBool.GetBool(_isApplicationMutedKey, false);
    }

    public void SetMute(bool isMute)
    {
        // Muting stops the fades and playback of muted clips. Unmuting does not restart them.
        if (isMute) _mutedSounds.ForEach(s =>{
                                                VolumeStopFade(s);
                                                StopAudioClip(s);
                                            });

        PlayerPrefsBool.SetBool(_isApplicationMutedKey, isMute);
        // Reapplies the stored background level with the new multiplier at once, with no fade.
        UpdateBackgroundVolume();
    }

    private void UpdateBackgroundVolume()
    {
        ForceSetBackgroundMusicVolume(_backgroundVolume);
    }

    private float MuteMultiplier()
    {
        // Returns 0 while muted and 1 otherwise, so background volume is either silenced or passed
        // through unchanged.
        return PlayerPrefsBool.GetBool(_isApplicationMutedKey, false) ? 0f : 1f;
    }
}
