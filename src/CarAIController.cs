/// <summary>
/// Driver of a traffic car. Car sets its own speed and slide, so the values stay at cruising.
/// </summary>
public class CarAIController : Controller
{
}
