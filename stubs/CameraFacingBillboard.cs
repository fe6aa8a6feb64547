// Stand-in for the CameraFacingBillboard helper script (a common Unity community script, not part of
// the game's sources). Written for this project: each frame, after the cameras moved, it turns its
// object to face the same way as m_Camera (Camera.main when none is set).
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    public Camera m_Camera;

    void LateUpdate()
    {
        Camera cam = m_Camera != null ? m_Camera : Camera.main;
        if (cam == null) return;
        Quaternion r = cam.transform.rotation;
        transform.LookAt(transform.position + r * Vector3.forward, r * Vector3.up);
    }
}
