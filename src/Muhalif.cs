/*
 * A figure on a board stands up at random as a supporter or an opponent and changes the board's
 * score while it talks. Update adds points for a supporter until its three-second timer ends, and
 * subtracts points for an opponent in proportion to its unlem objects. sit applies a final score
 * and, after a cooldown, returns the object to the board through addMuhalif.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;

public class Muhalif : MonoBehaviour {
    public Animator anim;
    public Board owner;
    public bool isSupporter;
    private float supporterTimer;
    private float unlemTimer;
    public GameObject unlemPrefab;
    public List<GameObject> unlems = new List<GameObject>();
    public AudioSource hammeredSound;

    /// <summary>
    /// Enabled only while standing; preSit disables it again.
    /// </summary>
    private BoxCollider boxCollider;
    private bool isTalking;
    private Coroutine talkingCoroutine;

    private void Start() {
        boxCollider = GetComponent<BoxCollider>();
        boxCollider.enabled = false;
    }

    public void stand() {
        // The integer overload excludes the upper bound, so this gives 0 or 1, an even chance of
        // each role.
        isSupporter = (Random.Range(0, 2) != 0);
        boxCollider.enabled = true;

        if (isSupporter) {
            supporterTimer = 3f;
            anim.SetTrigger("support");
        } else {
            unlemTimer = 0f;
            anim.SetTrigger("stand");
            addUnlem(.3f);
        }

        // Timers and scoring wait one second after standing; the handle lets sit stop this if it
        // runs first.
        talkingCoroutine = StartCoroutine(startTalking(1f));
    }

    private IEnumerator startTalking(float _time) {
        yield return new WaitForSeconds(_time);

        isTalking = true;
    }

    public void addUnlem(float _delay) {
        GameObject unlem = Instantiate(unlemPrefab, transform);
        unlems.Add(unlem);
        // Spreads them by count: first at x 0, second at +0.15, third at -0.15.
        unlem.transform.localPosition += new Vector3((unlems.Count == 1) ? 0f : (unlems.Count == 2) ? .15f : -.15f, 0, 0);
        unlem.transform.localScale = Vector3.zero;
        unlem.transform.DOScale(.5f, .3f).SetDelay(_delay).SetEase(Ease.OutBack);
    }

    private void Update() {
        if (isTalking) {
            if (isSupporter) {
                supporterTimer -= Time.deltaTime;
                if (supporterTimer <= 0f) {
                    preSit();
                    sit();
                }
                owner.addPoints(Time.deltaTime * owner.levelData["muhalifPoint"].f);
            } else {
                unlemTimer += Time.deltaTime;
                // The second unlem comes after 1 second and the third after 2; at three neither
                // branch matches, so there are at most three.
                if (unlemTimer > 2f && unlems.Count == 2) {
                    addUnlem(.3f);
                } else if (unlemTimer > 1f && unlems.Count == 1) {
                    addUnlem(.3f);
                }
                // With three unlems and muhalifPoint 2, this takes 6 points per second.
                owner.addPoints(-Time.deltaTime * owner.levelData["muhalifPoint"].f * unlems.Count);
            }

            // A supporter whose time ran out has already sat above.
            if (isTalking && owner.isGameEnd) {
                preSit();
                sit();
            }
        }
    }

    public void preSit() {
        for (int i = 0; i < unlems.Count; i++) {
            // Each closure destroys its own object; the list is cleared at once while the shrink
            // tweens keep running.
            GameObject _goToDestroy = unlems[i];
            _goToDestroy.transform.DOScale(0f, .3f).SetDelay(.3f).SetEase(Ease.InBack).OnComplete(() => {
                Destroy(_goToDestroy);
            });
        }
        unlems.Clear();
        boxCollider.enabled = false;
    }

    public void sit() {
        if (talkingCoroutine != null) StopCoroutine(talkingCoroutine);
        talkingCoroutine = null;
        isTalking = false;

        if (isSupporter) {
            owner.addPoints(-owner.levelData["missPoint"].f);
        } else {
            owner.addPoints(owner.levelData["tokmakPoint"].f);
        }

        anim.SetTrigger("sit");
        StartCoroutine(cooldown(owner.levelData["cooldown"].f));
    }

    private IEnumerator cooldown(float _time) {
        yield return new WaitForSeconds(_time);

        owner.addMuhalif(this);
    }
}
