using UnityEngine;

/// <summary>
/// On each leader model of the council (Council.leaderGamobjects), beside its Animator: the leader's
/// animation events, which the clips call at set times. The hit of a left (side 0) or right (side 1)
/// punch and of a kick knocks out a deputy in reach; the end of every move (punch, kick, duck, being
/// punched) lets the leader move again.
/// </summary>
public class CouncilLeader : MonoBehaviour
{
    // A punch is thrown when a deputy on its side is within 3.5 (Council.hasShortRangeDeputy) and reaches that far.
    public void punchHit(int _side)
    {
        Council.instance.checkDeputies(_side, 3.5f);
    }

    // A kick is thrown when no deputy on its side is within 3.5, so it reaches any deputy on that side.
    public void kickHit()
    {
        Council.instance.checkDeputies(Council.instance.kickSide, 0f);
        Council.instance.turnBack();
    }

    public void moveEnd()
    {
        Council.instance.canLeaderPunch = true;
    }
}
