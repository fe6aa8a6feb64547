/*
 * Shows one practice dialog, created on demand under the scene's Canvas. In it the player picks a
 * difficulty, which is kept in secured prefs and drawn as coloured stars, and then a scene to load
 * in test mode. The dialog scales in on show and destroys itself after scaling out. A destroyed
 * Unity object compares equal to null, so the next show builds a new one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PracticeDialog : MonoBehaviour
{
	private static PracticeDialog m_instance;

	public RectTransform insideBgr;
    public Image[] starImages;
    public Color[] starColors;

    static PracticeDialog getInstance()
	{
		if (m_instance == null)
		{
			PracticeDialog dialog = Instantiate(PrefabsCache.instance.practiceDialogPrefab, GameObject.Find("Canvas").transform);
			dialog.name = "PracticeDialog";
			m_instance = dialog;
		}

		return m_instance;
	}

	public static void show(bool _showHome = false)
	{
		getInstance().showClass(_showHome);
	}

    public static int difficulty
    {
        set
        {
            SecuredPlayerPrefs.SetInt("practiceDifficulty", value);
            setDifficultyColors(value);
        }
        get
        {
            // The first read stores 0, so difficulty starts at the lowest level.
            if (!SecuredPlayerPrefs.HasKey("practiceDifficulty"))
            {
                SecuredPlayerPrefs.SetInt("practiceDifficulty", 0);
                setDifficultyColors(0);
            }

            return SecuredPlayerPrefs.GetInt("practiceDifficulty");
        }
    }

    private static void setDifficultyColors(int _difficulty)
    {
        if (m_instance)
        {
            for (var i = 0; i < m_instance.starImages.Length; i++)
            {
                // Stars up to and including the difficulty index take the first colour. With
                // difficulty 1 and three stars, stars 0 and 1 get starColors[0] and star 2 gets
                // starColors[1].
                if (i <= _difficulty)
                {
                    m_instance.starImages[i].color = m_instance.starColors[0];
                }
                else
                {
                    m_instance.starImages[i].color = m_instance.starColors[1];
                }
            }
        }
    }

    public void showClass(bool _showHome)
	{
        // Reading and writing back recolours the stars now that the instance exists, since
        // setDifficultyColors does nothing without one.
        difficulty = difficulty;

        insideBgr.localScale = Vector3.zero;
		insideBgr.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
    }

    public void onDifficultyClick(int _difficulty)
    {
        difficulty = _difficulty;
    }

    public void onGameSelectClick(string _scene)
	{
		Common.selectedGameMode = GameMode.TEST;
        Common.selectedLevel = difficulty;
        
		SceneTransition.load(_scene, 3f);
	}

	public void onBackClick()
	{
		hideClass();
    }

	public void hideClass()
	{
		insideBgr.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(delegate
		{
            Destroy(gameObject);
		});
	}
}
