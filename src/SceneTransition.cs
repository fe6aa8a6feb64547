/*
 * Runs one persistent overlay that fades the screen to black, shows a tip image and a progress
 * bar, loads a scene asynchronously, then fades out and destroys itself. The static load call
 * builds the overlay from a cached prefab and starts the coroutine. The coroutine holds scene
 * activation until loading reaches its ready point and any minimum time has passed. It may then
 * wait for a tap, which Update records through the shared waitForTap field.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneTransition : MonoBehaviour {

	/// <summary>
	/// Non-null only while a transition runs; it is cleared at the end of the coroutine, so the
	/// next load builds a fresh overlay.
	/// </summary>
	private static SceneTransition m_instance;
	public Image bgrImage;
	public Image infoImage;
	public Sprite[] infoSprites;
	public RectTransform progressRect;
	public Text tapText;

	/// <summary>
	/// 0 before setup, 1 while a tap is required, 2 once no tap is needed or a tap was seen.
	/// </summary>
	private int waitForTap;

	private static SceneTransition getInstance(){
		if (m_instance == null){
			
			SceneTransition transition = Instantiate (PrefabsCache.instance.sceneTransitionPrefab);
			transition.name = "SceneTransition";
			m_instance = transition;
			DontDestroyOnLoad (m_instance);
		}
		return m_instance;
	}
	
	public static string getCurrentScene(){
		return SceneManager.GetActiveScene ().name;
	}

	/// <summary>
	/// Resets the time scale and kills every tween, then loads synchronously with no overlay.
	/// </summary>
	public static void loadNoEffect(string _sceneName){
		Time.timeScale = 1;
		DOTween.KillAll ();
		SceneManager.LoadScene (_sceneName);
	}

	public static void load(string _sceneName, float _minTime = 3f, bool _showTipImage = true){
		// A second load while a transition is running is ignored, for example a button click
		// racing an automatic start.
		if (m_instance != null)
			return;
		
		getInstance ().loadClass (_sceneName, _minTime, _showTipImage);
	}

	public void loadClass(string _sceneToLoad, float _minTime, bool _showTipImage){
		StartCoroutine (LoadAsyncLevelCoroutine (_sceneToLoad, _minTime, _showTipImage));
	}

	private IEnumerator LoadAsyncLevelCoroutine(string _sceneToLoad, float _minTime, bool _showTipImage){
		tapText.gameObject.SetActive (false);
		waitForTap = 0;
		if (_minTime > 0) {
			// Integer Random.Range excludes the upper bound, so this picks tip 1 or 2; only the
			// Game scene keeps it, and every other scene overrides it.
			int selectedSpriteId = Random.Range (1, 3);
			if (_sceneToLoad == "Game") {
				
			} else if (_sceneToLoad == "Miting") {
				selectedSpriteId = 3;
			} else if (_sceneToLoad == "TVShow") {
				selectedSpriteId = 4;
			} else if (_sceneToLoad == "Board") {
				selectedSpriteId = 5;
			} else if (_sceneToLoad == "Council") {
				selectedSpriteId = 6;
			} else {
				selectedSpriteId = 0;
			}
			infoImage.sprite = infoSprites [selectedSpriteId];
			// Per-tip counter: the first three showings (stored counts 0, 1, 2) require a tap and
			// bump the count, and from count 3 on no tap is asked.
			int showCount = SecuredPlayerPrefs.GetInt ("sceneCacheCount_" + selectedSpriteId);
			if (showCount > 2) {
				waitForTap = 2;
			} else {
				waitForTap = 1;
				showCount++;
				SecuredPlayerPrefs.SetInt ("sceneCacheCount_" + selectedSpriteId, showCount);
			}
		} else {
			waitForTap = 2;
			infoImage.gameObject.SetActive (false);
		}
		bgrImage.color = new Color (1f, 1f, 1f, 0f);
		bgrImage.DOColor (Color.black, 0.3f);
		infoImage.color = new Color (1f, 1f, 1f, 0f);
		if (_showTipImage) {
			infoImage.DOColor (Color.white, 0.5f);
		}
		progressRect.parent.localScale = Vector3.zero;
		progressRect.parent.DOScale (1f, 0.2f).SetDelay (0.3f).SetEase (Ease.OutBack);
		// Realtime waits are used from here on because the time scale drops to 0.01 below.
		yield return new WaitForSecondsRealtime (0.5f);
		float timeDiff = Time.realtimeSinceStartup;
		Time.timeScale = 0.01f;
		DOTween.KillAll ();
		AsyncOperation _asyncOp = SceneManager.LoadSceneAsync (_sceneToLoad);
		// While activation is held, async progress stops at 0.9, which ends this loop; with a
		// minimum time the bar reaches 270 of 600, without one 540.
		_asyncOp.allowSceneActivation = false;
		while (_asyncOp.progress < 0.9f) {
			yield return _asyncOp.isDone;
			progressRect.sizeDelta = new Vector2 (_asyncOp.progress * ((_minTime == 0) ? 600 : 300), 60);
		}
		timeDiff = Time.realtimeSinceStartup - timeDiff;
		// Pads the remaining minimum time in ten equal steps, e.g. a 3 s minimum after a 1 s load
		// waits 0.2 s per step while the bar grows from 300 to 570.
		if (timeDiff < _minTime) {
			for (int i = 0; i < 10; i++) {
				yield return new WaitForSecondsRealtime ((_minTime - timeDiff) / 10f);
				progressRect.sizeDelta = new Vector2 (300 + i * 30, 60);
			}
		}
		yield return new WaitForEndOfFrame ();
		_asyncOp.allowSceneActivation = true;
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		progressRect.sizeDelta = new Vector2 (600, 60);
		yield return new WaitForEndOfFrame ();
		// Update may already have set this to 2 if the player clicked during loading, which skips
		// the prompt.
		if (waitForTap == 1) {
			progressRect.parent.DOScale (0f, 0.2f);
			tapText.gameObject.SetActive (true);
			tapText.transform.localScale = Vector3.zero;
			tapText.transform.DOScale (1f, 0.2f);
			yield return new WaitUntil (() => waitForTap == 2);
			tapText.gameObject.SetActive (false);
			bgrImage.DOFade (0, 0.3f);
			infoImage.DOFade (0, 0.2f);
			yield return new WaitForSecondsRealtime (0.3f);
		} else {
			bgrImage.DOFade (0f, 0.3f);
			infoImage.DOFade (0, 0.2f);
			progressRect.parent.DOScale (0f, 0.2f);
			yield return new WaitForSecondsRealtime (0.3f);
		}
		// Restores normal speed only if the value set above is still in place, leaving a time
		// scale set by the new scene alone.
		if (Time.timeScale == 0.01f) {
			Time.timeScale = 1f;
		}
		m_instance = null;
		Destroy (gameObject);
	}

	void Update(){
		if (waitForTap == 1 && Input.GetMouseButtonDown (0)) {
			waitForTap = 2;
		}
	}
}
