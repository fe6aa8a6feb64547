using UnityEngine;

/// <summary>
/// What a vehicle's driver asks for: speed 1 is cruising (more is faster, less brakes) and slide is
/// the sideways push (Bus and Police move by slide * deltaTime * 20 along x).
/// </summary>
public class Controller : MonoBehaviour
{
    public float speed = 1;
    public float slide = 0;

    /// <summary>
    /// Shows or hides the driver's on-screen controls (hidden during the rival duel).
    /// </summary>
    public virtual void show(bool _state)
    {
    }
}
