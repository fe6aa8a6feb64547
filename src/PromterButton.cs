/*
 * Handles a press of one answer button. The press marks the oldest unchecked icon as checked and
 * compares its id with this button's id. A match adds one itemUnit to the manager's health and
 * happiness, while a miss takes that unit off happiness and floats a fading percentage text. After
 * a half-second highlight, the button ends the set through the manager if every icon is checked.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PromterButton : MonoBehaviour
{

    public Sprite[] bgrSprites;

    public Image insideImage;

    public Text PromterPointTextPrefab;

    public int itemId = -1;

    public void onClick()
    {


        if (MitingManager.instance.promterItemRoot.childCount > 0)
        {
            PromterItem nextItem = null;
            for (int i = 0; i < MitingManager.instance.promterItemRoot.childCount; i++)
            {
                PromterItem item = MitingManager.instance.promterItemRoot.GetChild(i).GetComponent<PromterItem>();

                // Only the first unchecked icon in child order is taken, and it is marked checked
                // even on a wrong answer, so each press uses up one icon.
                if (item.isChecked == false)
                {
                    nextItem = item;
                    nextItem.isChecked = true;
                    break;
                }
            }

            if (nextItem !=null && nextItem.itemId == itemId)
            {
                MitingManager.instance.trueItemCount++;
                MitingManager.instance.trueAnswerSound.playEx();
                nextItem.imageIcon.color = Color.green;
                StartCoroutine(setSprite(true));
                MitingManager.instance.health += MitingManager.instance.itemUnit;
                MitingManager.instance.happiness += MitingManager.instance.itemUnit;
            }
            else
            {
                MitingManager.instance.falseAnswerSound.playEx();
                MitingManager.instance.happiness -= MitingManager.instance.itemUnit;
                Text _pointText = Instantiate<Text>(PromterPointTextPrefab, transform);
                // Moved two levels up and to first sibling, so the text leaves the button and
                // draws behind its new siblings.
                _pointText.transform.SetParent(transform.parent.parent);
                _pointText.transform.SetAsFirstSibling();
                _pointText.text = "%" + MitingManager.instance.itemUnit.ToString("F2");
                _pointText.DOFade(0f, 1f).SetDelay(0.5f);
                _pointText.rectTransform.DOAnchorPosY(300f, 2f).OnComplete(() =>
                {
                    Destroy(_pointText.gameObject);
                });

                if (nextItem != null)
                {
                    nextItem.imageIcon.color = Color.red;
                }
                
                StartCoroutine(setSprite(false));
            }
        }
    }

    IEnumerator setSprite(bool _state)
    {
        // Sprite 1 marks a wrong answer, sprite 2 a right one, and sprite 0 restores the normal
        // look.
        GetComponent<Image>().sprite = bgrSprites[_state == false ? 1 : 2];
        yield return new WaitForSeconds(0.5f);
        GetComponent<Image>().sprite = bgrSprites[0];
        bool _end = true;
        for (int i = 0; i < MitingManager.instance.promterItemRoot.childCount; i++)
        {
            PromterItem item = MitingManager.instance.promterItemRoot.GetChild(i).GetComponent<PromterItem>();

            if (item.isChecked == false)
            {
                _end = false;
            }
        }
        if (_end == true)
        {
            MitingManager.instance.showPromterButtons(false);
        }
    }
}
