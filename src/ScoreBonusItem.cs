/*
 * Fills one score row with a title and a value rounded to a whole number.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreBonusItem : MonoBehaviour
{
    public Text titleText;
    public Text valueText;

    public void init(string _title, float _value)
    {
        titleText.text = _title;
        valueText.text = _value.ToString("F0");
    }
}
