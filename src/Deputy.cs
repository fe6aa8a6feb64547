using UnityEngine;
using DG.Tweening;

/// <summary>
/// A deputy of the council mini-game. It walks from its spawn point along local +z to the leader
/// (reachZ), punches once (Council.onPuched) and walks back out; knocked out by the leader
/// (defeated) it falls back and goes away. While its z is above Council's range it can be hit
/// (Council.checkDeputies); above 3.5 it is close (Council.hasShortRangeDeputy).
/// </summary>
public class Deputy : MonoBehaviour
{
    public int side;
    public Animator animator;
    public float walkSpeed = 1.5f;
    public float reachZ = 4.5f;

    private Tweener walkTween;
    private bool isDefeated;

    /// <summary>
    /// Each side has nine slots (0-8) that spread the deputies sideways.
    /// </summary>
    public void init(int _slot)
    {
        transform.localPosition = new Vector3((_slot - 4) * 0.15f, 0, 0);
        transform.localEulerAngles = Vector3.zero;
        setWalking(true);
        walkTween = transform.DOLocalMoveZ(reachZ, reachZ / walkSpeed).SetEase(Ease.Linear).OnComplete(punchLeader);
    }

    private void punchLeader()
    {
        if (animator != null)
        {
            animator.SetTrigger("punch");
        }
        Council.instance.onPuched(side, false);

        // Turns round and walks back out of the hall.
        transform.DOLocalRotate(new Vector3(0, 180, 0), 0.3f).SetDelay(0.5f);
        walkTween = transform.DOLocalMoveZ(0, reachZ / walkSpeed).SetDelay(0.8f).SetEase(Ease.Linear).OnComplete(goAway);
    }

    /// <summary>
    /// Knocked out by the leader, or the round is over: falls back and goes away. It stays in
    /// Council's list until then, because Council loops over that list while calling this.
    /// </summary>
    public void defeated()
    {
        if (isDefeated)
        {
            return;
        }
        isDefeated = true;
        if (walkTween != null)
        {
            walkTween.Kill();
        }
        setWalking(false);
        if (animator != null)
        {
            animator.SetTrigger("defeated");
        }
        transform.DOLocalRotate(new Vector3(-90, transform.localEulerAngles.y, 0), 0.4f);
        walkTween = transform.DOLocalMoveZ(transform.localPosition.z - 1.5f, 0.4f).SetEase(Ease.OutQuad).OnComplete(goAway);
    }

    private void goAway()
    {
        Council.instance.removeFromDeputies(this);
        Destroy(gameObject);
    }

    private void setWalking(bool _walking)
    {
        if (animator != null)
        {
            animator.SetBool("walk", _walking);
        }
    }

    void OnDestroy()
    {
        if (walkTween != null)
        {
            walkTween.Kill();
        }
    }
}
