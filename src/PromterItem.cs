/*
 * Moves the icon up each frame at ten times the manager's promterSpeed until its y reaches 400.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromterItem : MonoBehaviour
{

    public RectTransform rect;
    public Image imageIcon;

    public bool isChecked;
    public int itemId = -1;

    void Update()
    {
        if (rect.anchoredPosition.y < 400f)
        {
            rect.anchoredPosition += new Vector2(0f, 10f * MitingManager.instance.promterSpeed * Time.deltaTime);
        }
    }

}
