/*
 * Plays the election result sequence. showClass sums each party's population-weighted votes over
 * all cities, along with a randomly perturbed survey estimate, and stores the player's party share
 * in ScoreUtils.votesTotal. After the panel scales in, a 30 second tween raises health from 0 to
 * 100. Each step blends the survey totals into the real totals by health/100, re-ranks the parties
 * and redraws the rows. When the tween ends the winner becomes the ruling party, the table gives
 * way to a score panel whose bonus rows and total appear one by one, and the buttons come last.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Result2023Dialog : MonoBehaviour
{
    public delegate void ResultAction();
    private static Result2023Dialog m_instance;

    public ResultAction resultAction;

    public RectTransform insideBgr;

    public PartiItem[] partyStats;

    public RectTransform hudHealth;
    public Text hudHealthText;
    /// <summary>
    /// Sum of all city populations, used to turn weighted vote sums into shares.
    /// </summary>
    private float _totalNufus;
    private int winnerPartyId;

    public RectTransform buttonsRect;
    /// <summary>
    /// panels[0] holds the vote table and panels[1] the score bonus list; they are swapped by
    /// scale.
    /// </summary>
    public Transform[] panels;
    public RectTransform scoreBonusContents;
    public ScoreBonusItem scoreBonusItemPrefab;
    public RectTransform cupRect;
    public Text totalScoreText;
    private List<float> allPartyVotes = new List<float>();
    private List<float> allPartySurveyVotes = new List<float>();

    static Result2023Dialog getInstance()
    {
        if (m_instance == null)
        {
            Result2023Dialog dialog = Instantiate(PrefabsCache.instance.result2023DialogPrefab, GameObject.Find("Canvas").transform);
            dialog.name = "Result2023Dialog";
            m_instance = dialog;
        }

        return m_instance;
    }

    public static Result2023Dialog show(ResultAction _resultAction)
    {
        return getInstance().showClass(_resultAction);
    }

    public float health
    {
        set
        {
            // The text is clamped below at 0 but not above. The bar maps 0..100 onto 0..240
            // pixels, so 50 gives a width of 120, and widths past 240 are cut back.
            hudHealthText.text = "%" + Mathf.Max(value, 0).ToString("F2");
            hudHealth.sizeDelta = new Vector2(value * 240 / 100, hudHealth.sizeDelta.y);
            if (hudHealth.sizeDelta.x > 240f)
            {
                hudHealth.sizeDelta = new Vector2(240f, hudHealth.sizeDelta.y);
            }
        }
        get
        {
            // Read back from the bar width, so a value set above 100 reads as 100 afterwards.
            return hudHealth.sizeDelta.x * 100 / 240;
        }
    }

    public Result2023Dialog showClass(ResultAction _resultAction)
    {
        // hideClass only deactivates the dialog, so a later show reactivates it and starts again
        // from the vote table, without the bonus rows of the show before.
        gameObject.SetActive(true);
        panels[0].localScale = Vector3.one;
        foreach (ScoreBonusItem _oldItem in scoreBonusContents.GetComponentsInChildren<ScoreBonusItem>()) Destroy(_oldItem.gameObject);
        panels[1].localScale = Vector3.zero;

        resultAction = _resultAction;
        var _votesTotal = 0f;
        buttonsRect.localScale = Vector3.zero;
        insideBgr.localScale = Vector3.zero;

        health = 0f;

        // Shows the custom party row only when the player chose the custom party.
        if (Common.selectedBus != Data.NEW_PARTY_BUS)
        {
            partyStats[11].gameObject.SetActive(false);
        }
        else
        {
            partyStats[11].gameObject.SetActive(true);
        }

        // The sums start again from zero, so a second showClass on the same instance counts once.
        allPartyVotes.Clear();
        allPartySurveyVotes.Clear();
        _totalNufus = 0f;
        for (var i = 0; i < Data.parties.Count; i++)
        {
            allPartyVotes.Add(0f);
            allPartySurveyVotes.Add(0f);
        }

        for (var i = 0; i < Common.turkiye.keys.Count; i++)
        {
            var _cityNufus = Common.getCityNufus(Common.turkiye.keys[i]);
            _totalNufus += _cityNufus;
            for(var pid = 0; pid < Data.parties.Count; pid++) {
                var _cityVote = Common.getVotes(Common.turkiye.keys[i], pid);

                if (Common.selectedBus == pid)
                {
                    _votesTotal += _cityVote * _cityNufus;
                }

                allPartyVotes[pid] += _cityVote * _cityNufus;
                // The survey estimate adds a random offset in ±0.3 to the city vote, then clamps
                // it between a random floor of 0.01..0.1 and a random ceiling of 0.7..0.8. A vote
                // of 0.45 with an offset of −0.2 gives 0.25, inside both bounds.
                allPartySurveyVotes[pid] += Mathf.Clamp(_cityVote + Random.Range(-0.3f, 0.3f), Random.Range(0.01f, 0.1f), Random.Range(0.7f, 0.8f)) * _cityNufus;
            }
        }

        // The player's share as a percentage: cities of 100 and 300 people voting 0.5 and 0.1 give
        // (50 + 30) / 400 × 100 = 20.
        ScoreUtils.votesTotal = 100 * _votesTotal / _totalNufus;

        insideBgr.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(delegate
        {
            DOTween.To(()=> health, x=> health = x, 100, 30).OnUpdate(delegate {

                var _blendedVotes = new List<float>();

                for (var i = 0; i < allPartySurveyVotes.Count; i++)
                {
                    // Linear blend: at health 25, a party with survey 200 and real 600 shows 200 +
                    // 400 × 0.25 = 300.
                    _blendedVotes.Add(allPartySurveyVotes[i] + (allPartyVotes[i] - allPartySurveyVotes[i]) * (health / 100));
                }

                var _rankedPartyIds = new List<int>();

                // A repeated max search builds a descending ranking; strict greater-than keeps the
                // lower id first on ties.
                while (_rankedPartyIds.Count != _blendedVotes.Count)
                {
                    var _max = -1f;
                    var _maxIndex = 0;
                    for (var i = 0; i < _blendedVotes.Count; i++)
                    {
                        if (_blendedVotes[i] > _max && !_rankedPartyIds.Contains(i))
                        {
                            _max = _blendedVotes[i];
                            _maxIndex = i;
                        }
                    }

                    _rankedPartyIds.Add(_maxIndex);
                }

                winnerPartyId = _rankedPartyIds[0];

                for (var i = 0; i < Data.parties.Count; i++)
                {
                    // Row i shows the party ranked i, so rows are reordered by rewriting their
                    // contents rather than by moving them.
                    partyStats[i].logoImage.sprite = PrefabsCache.instance.partyLogoSprites[_rankedPartyIds[i]];
                    partyStats[i].setColor(Helpers.HexToColor(Data.parties.list[_rankedPartyIds[i]]["color"].str));
                    partyStats[i].percentage = _blendedVotes[_rankedPartyIds[i]] / _totalNufus;
                }

            }).OnComplete(delegate {

                // The winner comes from the final update, where health is 100 and the blend equals
                // the real votes.
                Common.theRulerPartyId = winnerPartyId;

                // The table stays for two seconds before it shrinks and the score panel grows.
                panels[0].DOScale(0, 0.3f).SetDelay(2).OnComplete(delegate {
                    panels[1].DOScale(1, 0.3f).OnComplete(delegate {
                        
                            ScoreUtils.scoreTotal = 0f;

                            var _delay = 1f;
                            Debug.Log("_votesRatioTotal: " + ScoreUtils.votesTotal);
                            // Each added row raises _delay by one, so rows appear 0.3 s apart and
                            // the buttons follow the last row.
                            addBonusItem("votes", ScoreUtils.votesTotal, _delay * 0.3f);
                            if (ScoreUtils.playerData.HasField("startVotes"))
                            {
                                // The bonus counts only gains over the starting share; a drop
                                // gives 0.
                                var _votesBonus = ScoreUtils.votesTotal - ScoreUtils.playerData["startVotes"].f;
                                _delay++;
                                addBonusItem("votesBonus", _votesBonus > 0 ? _votesBonus : 0, _delay * 0.3f);
                            }

                            // The other rows follow the key order of scoreData and are added only
                            // for keys the player data contains.
                            for (var i = 0; i < Data.json["scoreData"].Count; i++)
                            {
                                var _key = Data.json["scoreData"].keys[i];
                                if (ScoreUtils.playerData.HasField(_key))
                                {
                                    _delay++;
                                    addBonusItem(_key, ScoreUtils.playerData[_key].f, _delay * 0.3f);
                                }
                            }

                            buttonsRect.DOScale(1, 0.3f).SetDelay(_delay * 0.3f).SetEase(Ease.OutBack);
                        });
                    });
            });
        });

        return this;
    }

    private void addBonusItem(string _itemTag, float _value, float _delay)
    {
        var _item = Instantiate(scoreBonusItemPrefab, scoreBonusContents);
        // Every tag passed here needs a scoreData entry with a multiplier and a title; the row
        // shows the already multiplied value.
        var _valueToAdd = _value * Data.json["scoreData"][_itemTag]["multiplier"].f;
        ScoreUtils.scoreTotal += _valueToAdd;
        _item.init(Data.json["scoreData"][_itemTag]["title"].str, _valueToAdd);
        // The running total text scrambles to the new sum at twice the row delay.
        totalScoreText.DOText(ScoreUtils.scoreTotal.ToString("F0"), 0.6f, true, ScrambleMode.Numerals).SetEase(Ease.Linear).SetDelay(_delay*2);
        _item.transform.localScale = Vector3.zero;
        _item.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack).SetDelay(_delay);
    }

    public void onShareClick()
    {

        ShareUtil.shareScreenShot("dontHide");
    }

    public void onToggleTableClick()
    {
        // Swaps the two panels by scale, taking a zero-scaled table to mean the score panel is
        // showing.
        if(panels[0].transform.localScale == Vector3.zero)
        {
            panels[0].transform.localScale = Vector3.one;
            panels[1].transform.localScale = Vector3.zero;
        }
        else {
            panels[0].transform.localScale = Vector3.zero;
            panels[1].transform.localScale = Vector3.one;
        }
    }

    public void oOkClick()
    {
        hideClass();
    }

    public void hideClass()
    {
        // The callback runs at most once per show.
        if (resultAction != null)
        {
            resultAction();
            resultAction = null;
        }
        gameObject.SetActive(false);
    }
}
