using UnityEngine;

/// <summary>
/// Marks a child of a BackgroundLayer whose authored x position is scaled to the device quality.
/// BackgroundLayer does the scaling itself when it duplicates its children, before they move, so
/// this component only carries the setting.
/// </summary>
public class ApplyQualityToTransform : MonoBehaviour
{
    public bool ApplyPosition;
}
