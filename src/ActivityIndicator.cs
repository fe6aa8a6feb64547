/*
 * Keeps at most one indicator under the scene's "Canvas" object. show instantiates it from the
 * cached prefab only when none exists, and hide destroys it and clears the static reference so a
 * later show builds a fresh one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;

public class ActivityIndicator : MonoBehaviour {
    private static ActivityIndicator m_instance;
    public Image bgrImage;


    private static ActivityIndicator getInstance() {
        if (!m_instance) {
            m_instance = Instantiate(PrefabsCache.instance.activityIndicatorPrefab, GameObject.Find("Canvas").transform);
            m_instance.name = "ActivityIndicator";
            // Making it the last sibling draws it on top of the canvas's other children.
            m_instance.transform.SetAsLastSibling();
        }
        return m_instance;
    }

    public static void show() {
        if (m_instance != null) return;
        getInstance().showClass();
    }

    public static void hide() {
        if (m_instance == null) return;
        getInstance().hideClass();
    }

    public void showClass() {
    }

    void hideClass() {
        m_instance = null;
        Destroy(gameObject);
    }
}
