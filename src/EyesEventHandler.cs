using UnityEngine;
using System;

/// <summary>
/// Animation events of a gallery monster's eye. The animator is looked up on each call, since the
/// eyes of the repainted layer are still inactive when they are told to scare.
/// </summary>
public class EyesEventHandler : MonoBehaviour
{
    public void SetNewDefaultDelay(float delay)
    {
        GetComponent<Animator>().SetFloat("DelayClippingAnimation", delay);
    }

    public void RunRepaintingAnimation(bool value)
    {
        GetComponent<Animator>().SetBool("NeedScaringAnimation", value);
    }

    /// <summary>
    /// End of a blink cycle: the listener picks the next delay for all the eyes.
    /// </summary>
    void OnDefaultAnimationEnded()
    {
        if(Event_SetNewDefaultDelay != null)
        {
            Event_SetNewDefaultDelay(this, null);
        }
    }

    /// <summary>
    /// End of the scare: listeners run before NeedScaringAnimation is cleared.
    /// </summary>
    void OnScaringAnimationEnded()
    {
        if(Event_ScaringAnimationEnded != null)
        {
            Event_ScaringAnimationEnded(this, null);
        }

        GetComponent<Animator>().SetBool("NeedScaringAnimation", false);
    }



    public EventHandler Event_ScaringAnimationEnded;
    public EventHandler Event_SetNewDefaultDelay;
}
