/*
 * Pops up a newspaper panel with a title, detail text and a party flag set on a shared logo
 * material, scaling it in from zero while spinning it. hideClass shrinks it and then destroys it.
 * One instance is created under the scene's Canvas on first use and reused while it exists.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NewsPaperDialog : MonoBehaviour
{

    private static NewsPaperDialog m_instance; // that singleton propperty must be recalled for every scene switches

    public RectTransform insideBgr;
    public Text titleText;
    public Text detailText;

    public Material logoMaterial;

    //

    private static NewsPaperDialog getInstance()
    {
        if (m_instance == null)
        {
            NewsPaperDialog _npd = Instantiate(PrefabsCache.instance.newsPaperDialogPrefab, GameObject.Find("Canvas").transform);
            _npd.name = "NewsPaperDialog";
            m_instance = _npd; // save us:
        }
        return m_instance;
    }

    public static void show(string _title, string _detail, int _partyId=-1)
    {
        getInstance().showClass(_title, _detail, _partyId);
    }

    //

    public void showClass(string _title, string _detail, int _partyId=-1)
    {
        // -1 means no party was given, so the flag of the currently selected bus is used.
        if (_partyId == -1)
        {
            _partyId = Common.selectedBus;
        }

        logoMaterial.mainTexture = PrefabsCache.instance.partyFlags[_partyId];

        titleText.text = _title;
        detailText.text = _detail;

        insideBgr.localScale = Vector3.zero;
        insideBgr.DOScale(1, 1f).SetEase(Ease.Linear);
        // 1800 degrees is five full turns in one second; FastBeyond360 makes the tween spin
        // through every turn instead of taking the shortest path.
        insideBgr.DOLocalRotate(new Vector3(0f, 0f, 1800f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear); // constanta rotating
    }

    //

    public void hideClass()
    {
        insideBgr.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Destroy(gameObject);
        }
        );
    }
}
