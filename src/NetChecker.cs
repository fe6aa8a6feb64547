/*
 * Creates one NetChecker object that persists across scenes and, two seconds after init, checks
 * internet reachability as long as ads have not been removed. When offline, it shows a dialog
 * whose callback checks again right away and requests an interstitial. When online, it schedules
 * another delayed check, so polling repeats every two seconds until the connection drops or
 * removeAdsPurchased becomes true.
 */
using System.Collections;
using UnityEngine;

public class NetChecker : MonoBehaviour
{
    static NetChecker m_instance;

    Coroutine checkReachCorountine;

    static NetChecker getInstance()
    {
        if (!m_instance)
        {
            GameObject g = new GameObject();
            g.name = "NetChecker";
            m_instance = g.AddComponent<NetChecker>();
            DontDestroyOnLoad(g);
        }
        return m_instance;
    }

    public static void init()
    {
        getInstance().initClass();
    }

    public void initClass()
    {

        // Repeated init calls start no second chain while the stored handle is non-null.
        if (checkReachCorountine == null)
        {
            checkReachCorountine = StartCoroutine(checkReachEnum());
        }


    }



    IEnumerator checkReachEnum()
    {

        yield return new WaitForSeconds(2);

        checkNet();

    }



    void checkNet()
    {

        if (!AdManager.removeAdsPurchased)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                MessageDialog.show(Data.getMsg("CHECK_CONNECTIVITY"), delegate (bool _result)
                {


                    checkNet();
                    AdManager.requestInterstitial();

                }, "UYARI");
            }
            else
            {
                StartCoroutine(checkReachEnum());
            }
        }



    }

}
