// Stand-in for the Unity engine (UnityEngine): Camera (a plain holder with the projection maths the scripts call).
// Not the engine; written for this project's scripts. Render() draws nothing: it clears its target
// texture to the background colour (no sky is drawn either).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;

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

        public void Render()
        {
            if (targetTexture != null) targetTexture.Fill(new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f));
        }

        // Half-sizes of the view at distance 1.
        Vector2 HalfView() => new Vector2((float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * aspect, (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f));
        Vector2 Ndc(Vector3 p) => new Vector2(pixelWidth > 0 ? p.x / pixelWidth * 2f - 1f : 0f, pixelHeight > 0 ? p.y / pixelHeight * 2f - 1f : 0f);

        /// <summary>The ray from the camera through a screen point (pixels, origin bottom-left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector2 n = Ndc(position), hv = HalfView();
            Quaternion rot = transform.rotation;
            Vector3 local = new Vector3(n.x * hv.x, n.y * hv.y, 1f);
            return new Ray(transform.position + rot * (local * 0.3f), rot * local);   // from the near plane (0.3)
        }
    }
}
