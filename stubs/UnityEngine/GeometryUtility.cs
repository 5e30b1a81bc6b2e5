// Stand-in for Unity's UnityEngine.GeometryUtility: camera frustum planes and the box-against-planes test.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        // The engine's default clip distances (the camera stand-in has none of its own).
        private const float Near = 0.3f;
        private const float Far = 1000f;

        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float halfH = camera.orthographic ? camera.orthographicSize : Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfW = halfH * camera.aspect;
            Vector3[] normals;
            Vector3[] points;
            if (camera.orthographic)
            {
                normals = new[] { new Vector3(1f, 0f, 0f), new Vector3(-1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0f, -1f, 0f) };
                points = new[] { new Vector3(-halfW, 0f, 0f), new Vector3(halfW, 0f, 0f), new Vector3(0f, -halfH, 0f), new Vector3(0f, halfH, 0f) };
            }
            else
            {
                normals = new[] { new Vector3(1f, 0f, halfW), new Vector3(-1f, 0f, halfW), new Vector3(0f, 1f, halfH), new Vector3(0f, -1f, halfH) };
                points = new[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
            }
            Transform t = camera.transform;
            Plane[] planes = new Plane[6];
            for (int i = 0; i < 4; i++)
            {
                planes[i] = new Plane(t.rotation * normals[i], t.position + t.rotation * points[i]);
            }
            planes[4] = new Plane(t.rotation * Vector3.forward, t.position + t.rotation * new Vector3(0f, 0f, Near));
            planes[5] = new Plane(t.rotation * -Vector3.forward, t.position + t.rotation * new Vector3(0f, 0f, Far));
            return planes;
        }

        // False as soon as the whole box lies behind one plane.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 e = bounds.extents;
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal;
                float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
                if (p.GetDistanceToPoint(bounds.center) + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
