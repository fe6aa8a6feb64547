/// <summary>
/// Game mode values that have a name. Common.selectedGameMode is a plain int: 0 to 3 are the
/// campaign modes, and TEST (-1) is the practice mode that PracticeDialog sets.
/// </summary>
public static class GameMode
{
    public const int TEST = -1;
}
