/*
 * Captures the screen as a PNG and opens the native share sheet with the game link from Data.json.
 * A scene object registers itself in Awake as the single persistent instance. The static
 * shareScreenShot forwards to that instance, which starts a coroutine. When a tag is given, the
 * coroutine hides every Canvas descendant without that tag before the capture and reactivates them
 * afterward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;


public class ShareUtil : MonoBehaviour
{

    public static ShareUtil instance;
   

    /// <summary>
    /// This call requires a ShareUtil to have run Awake already, since instance is set only there.
    /// </summary>
    public static void shareScreenShot( string _hideTag = "")
    {
        instance.shareScreenShotClass(_hideTag);
    }


    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }


    public void shareScreenShotClass(string _hideTag)
    {
        
        StartCoroutine(TakeSSAndShare(_hideTag));
    }

    IEnumerator TakeSSAndShare(string _hideTag)
    {

        GameObject _canvasObject = GameObject.Find("Canvas");

        // The list is taken before anything is hidden, because the false argument skips inactive
        // objects. The same list is used later to restore the hidden objects.
        Transform[] _allTransforms = _canvasObject.GetComponentsInChildren<Transform>(false);


        if (_hideTag != string.Empty)
        {
            // Hiding waits for one frame end, and the capture waits for another, so the frame with
            // the objects hidden is finished before ReadPixels copies it.
            yield return new WaitForEndOfFrame();

            if (_canvasObject != null)
            {

                foreach (Transform _tr in _allTransforms)
                {

                    if (_canvasObject != _tr.gameObject && _tr.tag != _hideTag)
                    {
                        _tr.gameObject.SetActive(false);
                    }

                }

            }
        }




        yield return new WaitForEndOfFrame();
        // RGB24 drops alpha, and ReadPixels reads the frame that was just finished.
        Texture2D ss = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        ss.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        ss.Apply();

        // The fixed file name means each share overwrites the previous image.
        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.WriteAllBytes(filePath, ss.EncodeToPNG());
        Destroy(ss);
        
        string _gameLink = Data.json["gameLinks"]["google"].str;
        new NativeShare().AddFile(filePath).SetSubject("Seçim Yarışı").SetText(_gameLink).Share();

        yield return new WaitForEndOfFrame();


        if (_hideTag != string.Empty && _canvasObject != null)
        {
            foreach (Transform _tr in _allTransforms)
            {

              

                if (_tr.tag != _hideTag)
                {
                    _tr.gameObject.SetActive(true);
                }

            }
        }
    }





}
