/*
 * Relays two Animator-driven moments to subscribers through public EventHandler fields, passing
 * itself as sender and null args.
 */
using UnityEngine;
using System;

public class DarkEventHandler : MonoBehaviour
{
    
    void Start()
    {
        _animator = GetComponent<Animator>();
    }

    void NeedMagicForRepainting()
    {
        if(Event_ShowMagicForRepainting != null)
        {
            Event_ShowMagicForRepainting(this, null);
        }
    }
    
    void OnDarkAnimationEnded()
    {
        if(Event_RunDefaultAnimation != null)
        {
            Event_RunDefaultAnimation(this, null);
        }

        // Cleared after subscribers run, so any handler reading it still sees its previous value.
        _animator.SetBool("NeedScaringAnimation", false);

    }



    private Animator _animator;
    public EventHandler Event_ShowMagicForRepainting;
    public EventHandler Event_RunDefaultAnimation;
}
