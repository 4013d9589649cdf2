/*
 * Opens a link when the attached button is clicked. The url field is converted with
 * AppController.FromHex and used as a format string that takes the page's absoluteURL as {0}, and
 * an analytics event records the link before Application.OpenURL opens it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoToUrlClick:MonoBehaviour
{
    [TextArea]
    public string url;

    private dfButton _button;

    public void Start()
    {
        _button = GetComponent<dfButton>();
    }

    public void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        String link = String.Format(AppController.FromHex(url), Application.absoluteURL);

        UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("GoToURL", new Dictionary<string, object>
            {
                {"URL", Application.absoluteURL },
                {"Version", Version.Instance },
                {"Link", link }
            });

        Application.OpenURL(link);
    }

    private void OpenURLInNewTab(String url)
    {
        // Backslashes are doubled before quotes are escaped so the added backslashes are not
        // doubled again, letting the URL sit inside the single-quoted JavaScript string.
        String escapedUrl = (url ?? String.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
        Application.ExternalEval("window.open('" + escapedUrl + "','_blank')");
    }
}
