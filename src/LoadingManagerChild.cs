/*
 * Each instance registers itself with the LoadingManager singleton on Start and unregisters on
 * destroy, so that LoadingManager.Show can hide it and LoadingManager.Hide can show it again.
 * Objects with a SpriteRenderer fade their alpha over 0.15 s, and the rest are deactivated or
 * reactivated.
 */
using UnityEngine;
using Holoville.HOTween;


public class LoadingManagerChild : MonoBehaviour {
    
    /// <summary>
    /// When true, LoadingManager.Show destroys the object, or closes it through its MenuController,
    /// instead of calling Hide.
    /// </summary>
    public bool DestroyMeOnHide;
    public bool DoNotShowAgain = false;
    
    private SpriteRenderer _renderer;

    private const float kAnimationDuration = 0.15f;

    public bool IsActive
    {
        get { return gameObject.activeSelf; }        
    }

	void Start () 
    {
        Singleton<LoadingManager>.Instance.AddToObjectsToHide(this);
	    _renderer = GetComponent<SpriteRenderer>();        
	}

    public void Hide()
    {
        if (_renderer != null)
        {
            Color color = _renderer.color;
            color.a = 0.0f;
            HOTween.To(_renderer, kAnimationDuration, new TweenParms().Prop("color", color).Ease(EaseType.Linear));
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        // Once set, closing the loading screen leaves this object hidden.
        if (DoNotShowAgain) return;
        if (_renderer != null)
        {
            Color color = _renderer.color;
            color.a = 1.0f;
            HOTween.To(_renderer, kAnimationDuration, new TweenParms().Prop("color", color).Ease(EaseType.Linear));                
        }
        else
        {
            gameObject.SetActive(true);
        }
    }    
    
	void OnDestroy () 
    {
        if(Singleton<LoadingManager>.Instance != null)
        {
            Singleton<LoadingManager>.Instance.RemoveFromObjectsToHide(this);
        }
    }
}
