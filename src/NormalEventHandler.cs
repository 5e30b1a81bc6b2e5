/*
 * Notifies subscribers of Event_NormalAnimationEnded, with itself as sender and null args, then
 * clears NeedNormalScaringAnimation.
 */
using UnityEngine;
using System;

public class NormalEventHandler : MonoBehaviour
{
    void Start()
    {
        _animator = GetComponent<Animator>();
    }
 
    void OnNormalAnimationEnded()
    {
        if(Event_NormalAnimationEnded != null)
        {
            Event_NormalAnimationEnded(this, null);
        }

        // Cleared only after handlers return, so they still read its earlier value.
        _animator.SetBool("NeedNormalScaringAnimation", false);
    }



    private Animator _animator;
    public EventHandler Event_NormalAnimationEnded;
}
