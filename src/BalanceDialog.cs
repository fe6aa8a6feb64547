using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The ruler's daily balance: one row per building type that stands in some city (a copy of
/// rowTemplate, whose children 0-2 hold the Texts for title, count and daily cash) and the total
/// from Common.getDailyIncome. The extra tax can be taken once a day (nextDay clears the flag) and
/// brings one more day's income.
/// </summary>
public class BalanceDialog : MonoBehaviour
{

    private static BalanceDialog m_instance; // that singleton propperty must be recalled for every scene switches

    public RectTransform insideBgr;
    public RectTransform rowTemplate;
    public Text dailyIncomeText;
    public Button extraTaxButton;

    //

    private static BalanceDialog getInstance()
    {
        if (m_instance == null)
        {
            BalanceDialog _bd = Instantiate(PrefabsCache.instance.balanceDialogPrefab, GameObject.Find("Canvas").transform);
            _bd.name = "BalanceDialog";
            m_instance = _bd; // save us:
        }
        return m_instance;
    }

    public static void show()
    {
        getInstance().showClass();
    }

    //

    public void showClass()
    {
        rowTemplate.gameObject.SetActive(false);

        for (int i = 0; i < Data.json["buildings"].Count; i++)
        {
            for (int k = 0; k < Data.json["buildings"].list[i].Count; k++)
            {
                string _building = Data.json["buildings"].list[i].list[k].str;
                int _buildingCount = 0;
                for (int l = 0; l < Common.turkiye.keys.Count; l++)
                {
                    if (Common.checkBuildingForCity(Common.turkiye.keys[l], _building))
                    {
                        _buildingCount++;
                    }
                }
                if (_buildingCount > 0)
                {
                    RectTransform _row = Instantiate(rowTemplate, rowTemplate.parent);
                    _row.gameObject.SetActive(true);
                    _row.GetChild(0).GetComponent<Text>().text = Data.json["defaults"][_building]["title"].str;
                    _row.GetChild(1).GetComponent<Text>().text = _buildingCount.ToString();
                    _row.GetChild(2).GetComponent<Text>().text = (Data.json["defaults"][_building]["cash"].i * _buildingCount).ToString();
                }
            }
        }

        dailyIncomeText.text = Common.getDailyIncome().ToString();
        extraTaxButton.interactable = !Common.isExtraTaxTaken;

        insideBgr.localScale = Vector3.zero;
        insideBgr.DOScale(1, 0.3f).SetEase(Ease.OutBack);
    }

    //

    public void onExtraTaxClick()
    {
        if (Common.isExtraTaxTaken)
        {
            return;
        }
        Common.isExtraTaxTaken = true;
        // One more day's income; a negative balance brings nothing.
        int _income = Common.getDailyIncome();
        if (_income > 0)
        {
            Common.cash += _income;
        }
        extraTaxButton.interactable = false;
    }

    public void onCloseClick()
    {
        hideClass();
    }

    public void hideClass()
    {
        insideBgr.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Destroy(gameObject);
        }
        );
    }
}
