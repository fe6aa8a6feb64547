// Stand-in for the Unity engine (UnityEngine): Camera (a plain holder with the projection maths the scripts call).
// Not the engine; written for this project's scripts. Render() draws nothing: it clears its target
// texture to the background colour (no sky is drawn either).
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        int m_renderCount;

        /// <summary>The first enabled, active camera tagged "MainCamera"; null when there is none.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
        /// <summary>Stand-in only: how many times Render() was called.</summary>
        public int renderCount => m_renderCount;

        public void Render()
        {
            m_renderCount++;
            if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox)) targetTexture.Fill(backgroundColor);
        }

        // Half-sizes of the view at distance 1 (perspective) or of the view itself (orthographic).
        Vector2 HalfView() => orthographic
            ? new Vector2(orthographicSize * aspect, orthographicSize)
            : new Vector2((float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * aspect, (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f));
        Vector2 Ndc(Vector3 p) => new Vector2(pixelWidth > 0 ? p.x / pixelWidth * 2f - 1f : 0f, pixelHeight > 0 ? p.y / pixelHeight * 2f - 1f : 0f);

        /// <summary>The ray from the camera through a screen point (pixels, origin bottom-left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector2 n = Ndc(position), hv = HalfView();
            Quaternion rot = transform.rotation;
            if (orthographic)
                return new Ray(transform.position + rot * new Vector3(n.x * hv.x, n.y * hv.y, nearClipPlane), rot * Vector3.forward);
            Vector3 local = new Vector3(n.x * hv.x, n.y * hv.y, 1f);
            return new Ray(transform.position + rot * (local * nearClipPlane), rot * local);
        }

        /// <summary>position.z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 n = Ndc(position), hv = HalfView();
            float scale = orthographic ? 1f : position.z;
            return transform.position + transform.rotation * new Vector3(n.x * hv.x * scale, n.y * hv.y * scale, position.z);
        }

        /// <summary>Pixels from the bottom-left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 hv = HalfView();
            float d = orthographic ? 1f : local.z;
            if (Math.Abs(d) < 1e-6f) d = 1e-6f;
            return new Vector3((local.x / (d * hv.x) + 1f) / 2f * pixelWidth, (local.y / (d * hv.y) + 1f) / 2f * pixelHeight, local.z);
        }
    }
}
