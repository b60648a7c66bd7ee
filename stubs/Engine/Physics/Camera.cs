// Stand-in for UnityEngine's Camera, Light and their enums (headless player: state plus plain perspective projection onto the fixed screen; nothing is drawn).
using System;

namespace UnityEngine
{
    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        Forward = 1,
        DeferredShading = 3
    }

    public class Camera : Behaviour
    {
        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = o as Camera;
                    if (c != null && c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public bool hdr { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float[] layerCullDistances { get; set; } = new float[32];

        static float Aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        float TanHalfFov
        {
            get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); }
        }

        // x, y in 0..1 across the view (0,0 bottom left); z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = local.z;
            float tan = TanHalfFov;
            if (Math.Abs(z) < 1e-6f) z = z < 0f ? -1e-6f : 1e-6f;
            float x = 0.5f + local.x / (z * tan * Aspect) * 0.5f;
            float y = 0.5f + local.y / (z * tan) * 0.5f;
            return new Vector3(x, y, local.z);
        }

        // Pixels on the screen (0,0 bottom left); z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // A ray from the near plane through the viewport point.
        public Ray ViewportPointToRay(Vector3 position)
        {
            float tan = TanHalfFov;
            Vector3 dir = new Vector3((position.x - 0.5f) * 2f * tan * Aspect, (position.y - 0.5f) * 2f * tan, 1f);
            Vector3 world = transform.rotation * dir;
            return new Ray(transform.position + world * nearClipPlane, world);
        }
    }

    public enum LightShadows
    {
        None = 0
    }

    public enum LightRenderMode
    {
        Auto = 0,
        ForcePixel = 1
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float bounceIntensity { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
        public LightRenderMode renderMode { get; set; }
        public LightShadows shadows { get; set; }
    }
}
