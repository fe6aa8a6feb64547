/*
 * Animates a sprite item in one of two ways. In the first, it rises for 3.5 s, fades over the last
 * 0.5 s, costs the TV 5 health when the fade starts and passes its id to fallItemToLeader at the
 * end. In the second, it does a brief pop-up and vanishes. Its vote shrinks as it rises, fall
 * drops and removes it, and items are destroyed once the game ends.
 */
using Tween = DG.Tweening.Tween;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class TVitem : MonoBehaviour {
    public SpriteRenderer bgrSprite;
    public SpriteRenderer insideSprite;
    private Camera m_Camera;
    public int selectedItemId;
    public int jurnalId;
    private Vector3 startPosition;

    private Tweener mainTween;
    private Tweener fadeTween;
    private Tweener bgrFadeTween;

    public void init(int _jurnalId, Vector3 _position, int _selectedItemId) {
        selectedItemId = _selectedItemId;
        jurnalId = _jurnalId;
        startPosition = _position;
        m_Camera = Camera.main;
        transform.localPosition = _position;
        // Total lifetime; the fades start at 3 s and last lifetime-3 = 0.5 s, so expiry lands at 3.5
        // s.
        float lifetime = 3.5f;
        transform.localScale = Vector3.zero;
        transform.DOScale(0.5f, 0.2f);
        mainTween = transform.DOMoveY(4f, lifetime).SetEase(Ease.Linear);
        fadeTween = insideSprite.DOFade(0f, lifetime-3f).SetDelay(3f);
        bgrFadeTween = bgrSprite.DOFade(0f, lifetime-3f).SetDelay(3f).OnStart(() => {
            TV.instance.health -= 5;
            // Negating the id marks the item as expiring, and OnComplete negates it back, so
            // fallItemToLeader receives the original id.
            selectedItemId = -selectedItemId;
        }).OnComplete(() => {
            if (mainTween != null) mainTween.Kill();
            if (fadeTween != null) fadeTween.Kill();
            TV.instance.fallItemToLeader(-selectedItemId);
            Destroy(gameObject);
        });
    }

    public float getVote() {
        // This gives the full itemVoteInc at the start height and zero at y=4. For example, with a
        // start of 0 and y=3, the vote is (4-3)/(4-0) of itemVoteInc, which is a quarter.
        return (4f-transform.position.y)*Data.json["tvShow"]["itemVoteInc"].f/(4f-startPosition.y);
    }

    public void init(Vector3 _position) {
        m_Camera = Camera.main;
        transform.localPosition = _position;
        transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
        transform.DOMoveY(1.3f, 0.3f).SetEase(Ease.OutSine).OnComplete(() => {
            transform.DOScale(0f, 0.1f).OnComplete(() => {
                Destroy(gameObject);
            });
        });
        
    }

    public void fall() {
        // Killing the expiry fade first keeps its OnComplete from calling fallItemToLeader and
        // from destroying the object a second time.
        if (bgrFadeTween != null) bgrFadeTween.Kill();
        if (fadeTween != null) fadeTween.Kill();
        if (mainTween != null) mainTween.Kill();
        transform.DOMoveY(startPosition.y, 0.1f).OnComplete(() => {
            transform.DOScale(0f, 0.05f).OnComplete(() => {
                Destroy(gameObject);
            });
        });
        
    }

    void Update() {
        if (TV.instance.gameEndState) {
            if (bgrFadeTween != null) bgrFadeTween.Kill();
            if (fadeTween != null) fadeTween.Kill();
            if (mainTween != null) mainTween.Kill();
            Destroy(gameObject);
        } else {
            // Turns the sprite to face the same way as the camera, so it stays flat to the view.
            transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward, m_Camera.transform.rotation * Vector3.up);
        }
    }
}
