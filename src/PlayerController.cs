/// <summary>
/// The player's bus driver that Vehicle.Start adds when the scene assigned none: the touch controls.
/// </summary>
public class PlayerController : TouchController
{
}
