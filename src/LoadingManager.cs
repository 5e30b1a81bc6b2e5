using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Shows a loading label over dimmed screen content and hides or removes the registered children,
/// then restores them in Hide. Each mode has its own label object, created lazily on first use and
/// reused after that.
/// </summary>
public class LoadingManager : Singleton<LoadingManager> 
{    
    public TiledSprite BackgroundDarkner;
    public DropDownMenu DropDownMenu;

    private const float kAnimationDuration = 0.15f;

    private GameObject _labelLoading0;
    private GameObject _labelLoading1;
    private GameObject _labelLoading2;

    private List<LoadingManagerChild> ObjectsToHide = new List<LoadingManagerChild>();

    protected LoadingManager() { }

    /// <summary>
    /// The label fades in from alpha 0 to 1, starting only after one animation duration. With 0.15
    /// s, the darkener fades over 0–0.15 s and the label over 0.15–0.30 s.
    /// </summary>
    public void Show(LoadingMode mode)
    {                
        SpriteRenderer renderer = null;

        switch(mode)
        {               
            case LoadingMode.Simple:
                // Each case must create its label before using it, because CreateLabel is the only
                // place the label fields are assigned.
                if (_labelLoading1 == null) 
                {
                    CreateLabel(mode);
                }
                _labelLoading1.SetActive(true);
                renderer = _labelLoading1.GetComponent<SpriteRenderer>();
                break;
            case LoadingMode.Monster:
                if (_labelLoading0 == null) 
                {
                    CreateLabel(mode);
                }
                _labelLoading0.SetActive(true);
                renderer = _labelLoading0.GetComponent<SpriteRenderer>();
                break;
            case LoadingMode.Congrat:
                if (_labelLoading2 == null) 
                {
                    CreateLabel(mode);
                }
                _labelLoading2.SetActive(true);
                renderer = _labelLoading2.GetComponent<SpriteRenderer>();
                break;
        }

        // Två + olika alfa är nödvädigt för att HOTween skall funka korrekt.
        Color color = renderer.color;
        color.a = 0.0f;
        renderer.color = color;
        color.a = 1.0f;

        HOTween.To(renderer, kAnimationDuration, new TweenParms()
            .Prop("color", color)
            .Ease(EaseType.Linear)
            .Delay(kAnimationDuration));

        DropDownMenu.HideButton(kAnimationDuration);

        // This dims to half opacity. Hide tweens the same property back to 0.
        Color c = BackgroundDarkner.SpriteColor;
        c.a = 0.5f;
        HOTween.To(BackgroundDarkner, kAnimationDuration, new TweenParms().Prop("SpriteColor", c).Ease(EaseType.Linear));
        
        // The count is captured before the loop, and every removal shifts later entries down by
        // one. Reading at i - removedCount makes up for that, so no child is skipped. Each removal also
        // shrinks the list by one, so the last iterations can read past its end.
        int count = ObjectsToHide.Count;
        int removedCount = 0;
        for (int i = 0; i < count; i++)
        {
            LoadingManagerChild o = ObjectsToHide[i - removedCount];
            if (o.DestroyMeOnHide) 
            {
                // Children that carry a MenuController are only told to hide and stay registered.
                // Only the others are unregistered and destroyed.
                MenuController script = o.gameObject.GetComponent<MenuController>();
                if (script != null)
                {
                    script.HideMenu(kAnimationDuration, true);
                }
                else 
                {
                    // The child is unregistered right away, so the index shift is known within
                    // this loop. Its own OnDestroy removal then finds nothing left to remove.
                    RemoveFromObjectsToHide(o);
                    MonoBehaviour.Destroy(o.gameObject);
                    removedCount++;
                }
            }
            else 
            {
                o.Hide();
            }            
        }
    }

    /// <summary>
    /// This fades out the label that is visible, restores the darkener and the drop-down button,
    /// and shows every registered child again.
    /// </summary>
    public void Hide()
    {
        SpriteRenderer renderer = null;
        if (_labelLoading0 != null) 
        {
            _labelLoading0.SetActive(true);// Fixar ett fel som annars uppstår (Trying to play a tween on a null object).
            renderer = _labelLoading0.GetComponent<SpriteRenderer>();
            // A Monster label at alpha 0 is not the one on screen, so the Congrat label and then
            // the Simple label are tried next.
            if (renderer.color.a == 0.0f) 
            {
                renderer = null;
            }
        }

        if ((_labelLoading2 != null) && (renderer == null)) 
        {
            _labelLoading2.SetActive(true);
            renderer = _labelLoading2.GetComponent<SpriteRenderer>();
            if (renderer.color.a == 0.0f) 
            {
                renderer = null;
            }
        }

        if ((_labelLoading1 != null) && (renderer == null)) 
        {
            _labelLoading1.SetActive(true);// Fixar ett fel som annars uppstår (Trying to play a tween on a null object).
            renderer = _labelLoading1.GetComponent<SpriteRenderer>();
        }
        
        // If no label exists, renderer is still null here and this line throws.
        Color color = renderer.color;
        color.a = 1.0f;
        renderer.color = color;
        color.a = 0.0f;

        // Deactivating the labels has to wait for the fade to finish. Otherwise they would
        // disappear before the alpha tween has run.
        HOTween.To(renderer, kAnimationDuration, new TweenParms()
            .Prop("color", color)
            .Ease(EaseType.Linear)
            .OnComplete(HideLabels)) ; // Måste göras av en händelse ifall objektet i sig inte hinner interpoleras innan det försvinner

        DropDownMenu.ShowButton(kAnimationDuration);

        Color c = BackgroundDarkner.SpriteColor;
        c.a = 0.0f;
        HOTween.To(BackgroundDarkner, kAnimationDuration, new TweenParms().Prop("SpriteColor", c).Ease(EaseType.Linear));

        ObjectsToHide.ForEach(o => o.Show());       
    }

    public void AddToObjectsToHide(LoadingManagerChild o)
    {
        ObjectsToHide.Add(o);
    }

    public void RemoveFromObjectsToHide(LoadingManagerChild o)
    {
        ObjectsToHide.Remove(o);
    }

    /// <summary>
    /// New labels go on the "Controlls" layer, in the "Dropdown menu" sorting layer at order 5, so
    /// they draw above the dimmed content. Their sprites come from TPSpritePool by name.
    /// </summary>
    private void CreateLabel(LoadingMode labelMode)
    {
        switch(labelMode)
        {
            case LoadingMode.Simple:
                _labelLoading1 = new GameObject("LabelLoading1");
                _labelLoading1.layer = LayerMask.NameToLayer("Controlls");
                SpriteRenderer renderer1 = _labelLoading1.AddComponent<SpriteRenderer>();
                renderer1.sortingLayerName = "Dropdown menu";
                renderer1.sortingOrder = 5;
                renderer1.sprite = Singleton<TPSpritePool>.Instance["loadingLabel_1.png"];
                break;
            case LoadingMode.Monster:
                _labelLoading0 = new GameObject("LabelLoading0");
                _labelLoading0.layer = LayerMask.NameToLayer("Controlls");
                SpriteRenderer renderer0 = _labelLoading0.AddComponent<SpriteRenderer>();
                renderer0.sortingLayerName = "Dropdown menu";
                renderer0.sortingOrder = 5;
                renderer0.sprite = Singleton<TPSpritePool>.Instance["loadingLabel_0.png"];
                break;
            case LoadingMode.Congrat:
                _labelLoading2 = new GameObject("LabelLoading2");
                _labelLoading2.layer = LayerMask.NameToLayer("Controlls");
                SpriteRenderer renderer2 = _labelLoading2.AddComponent<SpriteRenderer>();
                renderer2.sortingLayerName = "Dropdown menu";
                renderer2.sortingOrder = 5;
                renderer2.sprite = Singleton<TPSpritePool>.Instance["loadingLabel_2.png"];
                break;
        }
    }

    /// <summary>
    /// All labels are switched off here, not only the one that was faded, so none stays active for
    /// the next Show.
    /// </summary>
    private void HideLabels()
    {
        
        if (_labelLoading0) 
        {
            _labelLoading0.SetActive(false);
        }
        if (_labelLoading1) 
        {
            _labelLoading1.SetActive(false);
        }
        if (_labelLoading2) 
        {
            _labelLoading2.SetActive(false);
        }
    }
}
