/*
 * Passes an animation-ended signal on to listeners through Event_AnimationEnded, and plays a
 * falling or a running sound on the shared AudioController. Nothing in this code calls
 * AnimationEnded, BlackHoleIsFalling or BlackHoleIsRunning.
 */
using System;
using UnityEngine;

public class BalckHoleEventsHandler : MonoBehaviour {

	public EventHandler Event_AnimationEnded; 
	public AudioClip FallingSound;
	public AudioClip RunningSound;

	public void AnimationEnded()
	{
        // With no subscribers the delegate is null, and invoking it directly would throw. The
        // sender is this component and the event args are null.
        if (Event_AnimationEnded != null)
            Event_AnimationEnded(this, null); 
	}

    private void Start()
    {
        // Both clips are registered and given fixed volumes here, and OnDestroy removes the same
        // two, so their registration lasts as long as this component.
        Singleton<AudioController>.Instance.AddAudioClip(FallingSound, string.Empty, false);
        Singleton<AudioController>.Instance.AddAudioClip(RunningSound, string.Empty, false);

        Singleton<AudioController>.Instance.SetVolume(FallingSound, 0.4f);
        Singleton<AudioController>.Instance.SetVolume(RunningSound, 0.15f);
    }

    private void OnDestroy()
    {
        Singleton<AudioController>.Instance.RemoveClip(FallingSound);
        Singleton<AudioController>.Instance.RemoveClip(RunningSound);
    }

    private void BlackHoleIsFalling()
    {
        Singleton<AudioController>.Instance.PlayAudioClip(FallingSound);
    }

    private void BlackHoleIsRunning()
    {
        Singleton<AudioController>.Instance.PlayAudioClip(RunningSound);
    }
}
