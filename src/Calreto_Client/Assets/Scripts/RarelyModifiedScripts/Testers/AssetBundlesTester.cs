/*
 * Refreshes the music DLC store and checks every 0.5 s until all downloads finish. It then logs
 * the real time since startup and quits.
 */
using System.Collections;
using UnityEngine;

public class AssetBundlesTester : MonoBehaviour
{
    IEnumerator Start()
    {
        MusicDlcManager.UpdateStore();
        while (!MusicDlcManager.HasFinishedAllDownloads()) yield return new WaitForSeconds(0.5f);
        
        Debug.Log(Time.realtimeSinceStartup);
        Application.Quit();
    }
}
