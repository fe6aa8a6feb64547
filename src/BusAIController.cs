/// <summary>
/// Driver of a rival bus. RivalBus sets its own speed, so the values stay at cruising.
/// </summary>
public class BusAIController : Controller
{
}
