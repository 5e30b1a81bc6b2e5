using UnityEngine;

public static class RendererExtensions
{
    /// <summary>
    /// Returns whether or not this renderer computes visibility and culling from the specified camera.
    /// </summary>
    public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
    {
        // Tests bounds against the camera frustum, so it can report true for objects hidden behind
        // others.
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
        return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
    }
}
