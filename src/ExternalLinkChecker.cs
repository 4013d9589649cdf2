/*
 * Downloads a JSON list of blocked URL fragments and checks the hosting page's URL against it.
 * DownloadBlackList runs the request as a coroutine on a host MonoBehaviour and must finish before
 * IsBlocked is called. The parsed SiteSettings is cached in a static field, so later download
 * calls complete at once. A download or parse error is remembered in errorDownloading, which makes
 * later IsBlocked calls report true.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

public static class ExternalLinkChecker
{
    [SerializeField]
    public class SiteSettings
    {
        public string[] BlockedURLS = new[] { string.Empty, string.Empty, string.Empty };
    }

    public static SiteSettings Settings;
    /// <summary>
    /// This flag is static and is not reset anywhere here, so one error lasts for the rest of the
    /// run.
    /// </summary>
    public static bool errorDownloading = false;

    public static void DownloadBlackList(MonoBehaviour host,string dataUrl, Action onComplete)
    {
        host.StartCoroutine(CR_DownloadBlacklist(dataUrl, onComplete));
    }
    static IEnumerator CR_DownloadBlacklist(string dataUrl, Action onComplete)
    {
        if (Settings != null)
        {
            D.Log("Using settings already downloaded.");
            onComplete();
            yield break;
        }
        var www = new WWW(dataUrl);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            D.LogError(www.error);
            errorDownloading = true;
            yield break;
        }
        if(string.IsNullOrEmpty(www.text))
            {
                errorDownloading = true;
            D.LogError(www.text);
        }
        try
        {
            D.Log("Downloaded Successfully");
            Settings = JsonConvert.DeserializeObject<SiteSettings>(www.text);

            string blockedSites = "Blocked sites:\n";
            foreach (var site in Settings.BlockedURLS)
            {
                blockedSites += site + "\n";
            }
            D.Log(blockedSites);

        }
        catch(Exception ex)
        {
            errorDownloading = true;
            // The wrapped exception carries the raw response text and is thrown out of the
            // coroutine, so onComplete is not reached on this path.
            throw new Exception("Failed to deserialize: " + www.text, ex);
        }
        onComplete();
    }

    public static bool IsBlocked(string currentHostedSite)
    {
        // The flag is checked before Settings, so a failed download reports blocked instead of
        // throwing.
        if (errorDownloading) return true;

        if (Settings == null)
        {
            throw new InvalidOperationException("ExternalLinkChecker data has not been downloaded yet. Call DownloadBlackList before use.");
        }

        foreach (var site in Settings.BlockedURLS)
        {
            // This is a substring test: a fragment blocks a URL wherever it appears in it,
            // including the path or query.
            if (currentHostedSite.Contains(site))
            {
                D.LogError("Site is blocked: " + currentHostedSite);
                return true;
            }
        }
        D.Log("Site is not blocked: " + currentHostedSite);
        return false;        
    }

    public static bool AbsoluteUrlIsBlocked()
    {
        return IsBlocked(Application.absoluteURL);
    }
}
