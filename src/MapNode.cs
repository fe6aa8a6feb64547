using UnityEngine;
using DG.Tweening;

/// <summary>
/// Label of one city on the 3D map: its name, the marks for a finished road trip or rally, and the
/// HQ flag sprite, which stays hidden until setHQ is called.
/// </summary>
public class MapNode : MonoBehaviour
{
    public TextMesh nodeText;
    public GameObject roadDone;
    public GameObject mitingDone;
    public SpriteRenderer spriteHQ;

    void Awake()
    {
        spriteHQ.gameObject.SetActive(false);
    }

    /// <summary>
    /// true: the city already has an HQ, shown as it is. false: the HQ was just built; it grows in
    /// to the scale Map.refreshMap gives a plain city HQ.
    /// </summary>
    public void setHQ(bool _hasHQ)
    {
        spriteHQ.gameObject.SetActive(true);
        if (!_hasHQ)
        {
            spriteHQ.transform.localScale = Vector3.zero;
            spriteHQ.transform.DOScale(new Vector3(100, 100, 100), 0.5f).SetEase(Ease.OutBack);
        }
    }
}
