/*
 * Ends this object's magic animation by clearing NeedMagicAnimation, then hands off to
 * MagicHighlight by setting NeedHighlightAnimation on its Animator.
 */
using UnityEngine;

public class MagicEventHandler : MonoBehaviour
{
    void Start()
    {
        _animator = GetComponent<Animator>();
    }


    void OnMagicAnimationStarted()
    {
    }
    
    void OnMagicAnimationEnded()
    {
        _animator.SetBool("NeedMagicAnimation", false);
        MagicHighlight.GetComponent<Animator>().SetBool("NeedHighlightAnimation", true);
    }
    
    private Animator _animator;
    public ParticleSystem MagicHighlight;
}
