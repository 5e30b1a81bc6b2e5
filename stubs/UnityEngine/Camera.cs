// Stand-in for Unity's UnityEngine.Camera: orthographic or perspective projection over the whole screen, through the
// camera's transform (it looks along its +z); Camera.main is the camera tagged "MainCamera".
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float fieldOfView { get; set; } = 60f;

        public float depth { get; set; }

        public float aspect
        {
            get { return Screen.width / (float)Screen.height; }
        }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Objects)
                {
                    if (go.tag == "MainCamera" && !go.IsDestroyed && go.activeInHierarchy)
                    {
                        Camera camera = go.GetComponent<Camera>();
                        if (camera is not null && camera.enabled)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        // Half the height of the view at distance z in front of the camera.
        private float HalfHeight(float z)
        {
            return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z);
            float x = (position.x / Screen.width * 2f - 1f) * halfHeight * aspect;
            float y = (position.y / Screen.height * 2f - 1f) * halfHeight;
            return transform.position + Transform.Rotate(transform.rotation, new Vector3(x, y, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Transform.Rotate(Transform.Conjugate(transform.rotation), position - transform.position);
            float halfHeight = HalfHeight(local.z);
            return new Vector3((local.x / (halfHeight * aspect) + 1f) / 2f * Screen.width,
                (local.y / halfHeight + 1f) / 2f * Screen.height, local.z);
        }
    }
}
