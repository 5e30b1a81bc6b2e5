/*
 * Plays a JSON-described frame animation by keeping one Frame per sprite and stepping all of them
 * together. Init must run first: it parses JSONFile, reads CountOfFrames, builds a Frame for each
 * key under "Frames" whose sprite exists in TPSpritePool, and grows ContentSize to the largest
 * sprite bounds. RunAnimation advances one frame and schedules the next step with a coroutine
 * after DelayBetweenFrames. At the last frame it resets to frame 0 and raises
 * Event_AnimationEnded. Frame number, sorting layer, sorting order and opacity are pushed to every
 * Frame when they change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class FramesAnimation : MonoBehaviour
{
	public Vector3 ContentSize = Vector3.zero;

	public float DelayBetweenFrames = 0.1f;

	public UnityEngine.Object JSONFile;

	private float _opacity = 1.0f;
    /// <summary>
    /// Update polls this public value and pushes it to the frames when it differs from _opacity, so
    /// a write takes effect on the next Update.
    /// </summary>
    public float Opacity = 1.0f;
	
	/// <summary>
	/// -1 means no frame has been shown yet; the first RunAnimation step makes it 0.
	/// </summary>
	private int _currentFrameNumber = -1;
	private int CountOfFrames;

	public AudioClip AnimationSound;

	List<Frame> _frames = new List<Frame>();

	private string _sortingLayerName;

	private int _sortingOrder;
	public EventHandler Event_AnimationEnded;

    public int CurrentFrameNumber
    {
        set
        {
            _currentFrameNumber = value;

			_frames.ForEach(f => f.CurrentFrameNumber = _currentFrameNumber);
        }
        get { return _currentFrameNumber; }
    }

    public string SortingLayerName
    {
        set
        {
            _sortingLayerName = value;
            // Like the other setters, this reaches only frames already in the list, so it must be
            // set after Init.
            _frames.ForEach(f => f.SortingLayerName = _sortingLayerName);
        }
        get { return _sortingLayerName; }
    }

    public int SortingOrder
    {
		set
		{
			_sortingOrder = value;
			_frames.ForEach(f => f.SortingOrder = _sortingOrder);
		}
		get { return _sortingOrder; }
    }

	private void Start()
	{
		if(AnimationSound != null)
		{
			Singleton<AudioController>.Instance.AddAudioClip(AnimationSound, string.Empty, false);

    		Singleton<AudioController>.Instance.PlayAudioClip(AnimationSound);
            // Starts the sound and fades its volume to 0 over the clip length minus one second.
            Singleton<AudioController>.Instance.VolumeFadeTo(AnimationSound, 0, AnimationSound.length - 1, true);
		}
	}

	private void Update()
	{
        if (Opacity != _opacity)
        {
            _opacity = Opacity;
            _frames.ForEach(f => f.Opacity = _opacity);
        }
	}

    public void Init()
    {
        var jsonAnimation = new JSONObject(JSONFile.ToString());

        // The count is stored as a JSON number and truncated to int.
        CountOfFrames = (int) jsonAnimation["CountOfFrames"].n;


        foreach (var e in jsonAnimation["Frames"].keys)
        {

            var frame = jsonAnimation["Frames"][e];

            // The frame key plus ".png" names the sprite; keys with no sprite in the pool are
            // skipped, so those frames never show.
            var sprite = Singleton<TPSpritePool>.Instance[e + ".png"];

            if (sprite != null)
            {
                if (ContentSize.x < sprite.bounds.size.x)
                {
                    ContentSize.x = sprite.bounds.size.x; 
                }

                if (ContentSize.y < sprite.bounds.size.y)
                {
                    ContentSize.y = sprite.bounds.size.y;
                }

                _frames.Add(new Frame(sprite, frame, gameObject.transform));
            }    
        }
    }

    private IEnumerator DelayedRunAnimation()
    {
        yield return new WaitForSeconds(DelayBetweenFrames);
        RunAnimation();
    }
	
	public void StopAnimation()
	{
		// Cancels the pending DelayedRunAnimation step, which leaves the current frame on screen.
		StopAllCoroutines();
	}

    public void RunAnimation()
    {
        // With CountOfFrames 3 and a start at -1, the steps show frames 0, 1 and 2, one per delay;
        // the next call finds 2, which is not below 2, so it shows frame 0 and raises the event.
        if(CurrentFrameNumber < CountOfFrames - 1)
        {
            CurrentFrameNumber++;
            StartCoroutine(DelayedRunAnimation());
        }
        else{
            CurrentFrameNumber = 0;
            if(Event_AnimationEnded != null)
			    Event_AnimationEnded(this, null);
        }
    }
    
    private void OnDestroy()
    {
    	// The AudioController instance is checked for null here, unlike in Start.
    	if(AnimationSound != null && Singleton<AudioController>.Instance != null)
		{
    		Singleton<AudioController>.Instance.RemoveClip(AnimationSound);
		}
    }
}
