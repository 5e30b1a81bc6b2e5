/*
 * Holds the Animator flag NeedDelay true for a wait and then clears it, taking the wait from
 * SwimingAnimationDelay when AnimationType is 4 or 5 and from BreathingDelay otherwise.
 */
using UnityEngine;
using System.Collections;


public class BodyEventHandler : MonoBehaviour
{

    void Start()
    {
        _animator = GetComponent<Animator>();
    }

    void OnDefaultActionWithDelayStarted()
    {
        // Integer overload: max is exclusive, so the delay is a whole 1 to 4 seconds.
        _animator.SetFloat("BreathingDelay", Random.Range(1, 5));
    }
    
    void OnDefaultActionEnded()
    {
        _animator.SetBool("NeedDelay", true);

        OnDelayDefaultActionStarted();
    }

    void OnDelayDefaultActionStarted()
    {
        if (_animator.GetInteger("AnimationType") == 4 || _animator.GetInteger("AnimationType") == 5)
        {
            StartCoroutine(DelayBreathingActionStarted(_animator.GetFloat("SwimingAnimationDelay")));
        }
        else
        {
            StartCoroutine(DelayBreathingActionStarted(_animator.GetFloat("BreathingDelay")));
        }
    }

    IEnumerator DelayBreathingActionStarted(float delay)
    {
        yield return new WaitForSeconds(delay);
        _animator.SetBool("NeedDelay", false);
    }


    /// <summary>
    /// Null until Start assigns it.
    /// </summary>
    private Animator _animator;
}
