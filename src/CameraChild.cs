using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Marks an object drawn by one of the layered perspective cameras. Initialize hands it to the
/// camera numbered CameraIndex, which places it at the camera stop IndexOfCurrentStop (1-based)
/// and shows it while that stop is current and hides it otherwise.
/// </summary>
public class CameraChild : MonoBehaviour
{
    public int IndexOfCurrentStop;
    public int CameraIndex;
    public bool IsMenuObject;
    public bool ShouldCallInit;
    public bool IsHidden;
    public bool IsPositionCorrected;
    public Vector3 StartPosition;

    void Start()
    {
        if (ShouldCallInit)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Does nothing when no camera has the number CameraIndex.
    /// </summary>
    public void Initialize()
    {
        PerspectiveCameraController cameraController = Singleton<CamerasController>.Instance.GetCameraByNumber(CameraIndex);
        if (cameraController != null)
        {
            cameraController.AddToObjectsToDraw(gameObject);
        }
    }

    /// <summary>
    /// Fades the sprites of the object and its children in, also when it was not hidden by Hide:
    /// gallery monsters start transparent and are shown this way when their stop comes.
    /// </summary>
    public void Show(float duration)
    {
        IsHidden = false;
        FadeTo(transform, 1f, duration);
    }

    public void Hide(float duration)
    {
        if (IsHidden)
        {
            return;
        }
        IsHidden = true;
        FadeTo(transform, 0f, duration);
    }

    private static void FadeTo(Transform target, float alpha, float duration)
    {
        SpriteRenderer spriteRenderer = target.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            HOTween.Kill(spriteRenderer);
            Color color = spriteRenderer.color;
            color.a = alpha;
            HOTween.To(spriteRenderer, duration, new TweenParms().Prop("color", color).Ease(EaseType.Linear));
        }

        foreach (Transform child in target)
        {
            FadeTo(child, alpha, duration);
        }
    }
}
