/*
 * Reveals a hidden debug panel when the hooked control is clicked while D and left Shift are held,
 * logging an analytics event first. It also offers two debug actions that forward to
 * AppController.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class DebugPanel : MonoBehaviour {

    public dfPanel debugPanel;

    public void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.LeftShift) )
        {
            UnityAnalytics.CustomEvent("DebugEnabled", new Dictionary<string, object>
            {
                { "URL", Application.absoluteURL },
                { "Version", Version.Instance }
            });
            this.debugPanel.Show();
        }
    }

    public void UnlockAllTracks()
    {
        AppController.Instance.UnlockAll();
    }

    public void ResetSaveGameData()
    {
        AppController.Instance.ResetSaveData();
    }
}
