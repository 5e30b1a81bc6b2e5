using UnityEngine;

/// <summary>
/// The rune shown over a level change. It shows from the moment it is made until it is removed.
/// </summary>
public class TransitionRune : MonoBehaviour
{
    public bool IsRuneShowed = true;

    public void RemoveTransitionRune()
    {
        IsRuneShowed = false;
        gameObject.SetActive(false);
    }
}
