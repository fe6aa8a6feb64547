/*
 * Shows one party's vote share as a text label and as a bar whose width grows with the share, both
 * tinted through setColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartiItem : MonoBehaviour
{
    public Image bgrImage;
    public Image logoImage;
    public Text percentageText;
    public RectTransform percentageRect;

    /// <summary>
    /// Write-only; a value of 0.375 gives "%37.50" and a bar 60 by 30.
    /// </summary>
    public float percentage
    {
        set
        {
            percentageText.text = "%" + (value * 100).ToString("F2");
            percentageRect.sizeDelta = new Vector2(160f * value, 30f);
        }
    }

    public void setColor(Color _color)
    {
        percentageText.color = _color;
        percentageRect.GetComponent<Image>().color = _color;
    }
}
