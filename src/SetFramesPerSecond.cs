using UnityEngine;

/// <summary>
/// A thing to set a number frames per second.
/// </summary>
public class SetFramesPerSecond : MonoBehaviour
{
    /// <summary>
    /// The frames per second.
    /// </summary>
    public int fps = 60;

    //
    // Unity overrided methods.
    //

    /// <summary>
    /// Init this script.
    /// </summary>
    void Awake()
    {
        // Only 1 to 60 pass; zero, negatives and values above 60 become 60.
        if (fps <= 0 || fps > 60)
        {
            Debug.LogError("fps must be in (0; 60]");
            // The field itself is overwritten, so later reads see 60.
            fps = 60;
        }

        Application.targetFrameRate = fps;
    }
}
