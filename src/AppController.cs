/*
 * Keeps one persistent AppController that owns the Track list, the saved settings and unlock
 * progress, and level loading. Level n plays tracks[n-1] and level 0 is scene 0. LoadLevel and
 * LoadLevelAsync record the level and hand off to the Track, which loads its scene by asset name
 * once its bundle is ready; otherwise it parks the request in LoadLevelOnStart and loads scene 0.
 * Each Track downloads its bundle through a coroutine run on the AppController, and DownloadTracks
 * fetches all of them one after another. Awake starts a blacklist download whose callback,
 * PirateCheck, either shuts the game down or starts loading through LoadLevelProgress.
 */
#define DEBUG_LOG

using UnityEngine;
using System;
using PreviewLabs;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class AppController : MonoBehaviour 
{
	public static GameObject prefab = null;
	
	// --------------------------------
	// Man Controler singleton
	// --------------------------------
	
	// ------------------------
	// Singleton class, always use this reference
	// ------------------------
	private static AppController _instance;
	/// <summary>
	/// Lazily resolves the singleton, first by searching the loaded scenes and then by
	/// instantiating the AppController prefab from Resources. Either way the object is kept across
	/// scene loads.
	/// </summary>
	public static AppController Instance {
		get {
			// If the _instance variable is not already set..
			if (_instance == null) {
				// Attempt to locate the object in an existing scene
                _instance = GameObject.FindObjectOfType(typeof(AppController)) as AppController;
                
                if (_instance != null)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
                else
                {
                    // FIND SAVED
                    GameObject controllerObject = (GameObject)Instantiate(Resources.Load<GameObject>("AppController"));
                    DontDestroyOnLoad(controllerObject);
                    _instance = controllerObject.GetComponent<AppController>();
                }
			}
			
			return _instance;
		}
	}
	
	// ----------------
	// TRACK LOADING OPTIONS
	// ----------------
	
	public string assetBundleUrl;
	public bool loadAssetBundles = false;
	public bool useHostUrl = false;
    public ThreadPriority backgroundLoadingPriority;
	
	// ----------------
	// Visual & audio settings
	// ----------------
	
	public bool disableSave = false;
	
	public bool runInBackground = false;
	
	private bool highQuality = false;
	private bool soundsEnabled = true;
	private bool fullscreen = false;
    private bool firstRun = true;
	
	private int _loadedLevel;
	public bool FirstRun { get { return firstRun; } }
	public int loadedLevel { get { return _loadedLevel; } }
	/// <summary>
	/// Counts scene 0 as a level, plus one level per track; with 5 tracks this is 6, for levels 0
	/// to 5.
	/// </summary>
	public int levelCount { get { return tracks.Length + 1; } }

    public bool backgroundDownloadRunning = false;

    public bool LoadLevelOnStartAsync = false;
    public int LoadLevelOnStart = -1;

    private int lastPlayedLevel = 0;

	// ------------------
	// Level settings
	// ------------------
    [Header("Levels")]
    public Track[] tracks;
	
	// ------------------
	// Editor settings
	// ------------------
	public string FinalBundleUrl {
		// Picks the base in this order: a local file URL in the editor, the player's data path
		// when useHostUrl is set, else assetBundleUrl. It then appends bundleDir between slashes,
		// so with bundleDir 'tracks' the result ends in '/tracks/', and LoadAssetBundle adds
		// assetName plus '.unity3d'.
		get {
			string url;
			
			if (Application.isEditor) {
				url = "file://" + Instance.editorBundlerUrl; 
			} else if (Instance.useHostUrl) {
				url = Application.dataPath;
			} else {
				url = Instance.assetBundleUrl;
			}
			
			url += "/" + Instance.bundleDir + "/";
			
			return url;
		}
	}

	public bool resetSaveData;
	public string editorBundlerUrl = "D:/Unity/DorrivoDrift/Builds/game";
	public string bundleDir = "tracks";
	
	// ------------------
	// Unity events
	// ------------------
	
	void Awake() 
	{
		D.Log("Caching: enabled = " + Caching.enabled);
		D.Log("Caching: ready = " + Caching.ready);
		D.Log("Caching: space = " + BytesToString(Caching.spaceOccupied) + " / " + BytesToString(Caching.maximumAvailableDiskSpace));
		
		// Building this message reads FinalBundleUrl, which goes through Instance and can set
		// _instance by a scene search before the check below.
		D.Log("AssetBundle: url = " + FinalBundleUrl);
		
		// The first AppController to get here becomes the instance; any other copy destroys its
		// own GameObject.
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad(this);
		} else {
			if (this != _instance) {
				Destroy(gameObject);
			}
		}
		
		Application.backgroundLoadingPriority = backgroundLoadingPriority;
		
		// Missing keys default to true, so a fresh install starts as a first run with high quality
		// and sound on. Assigning through the HighQuality and SoundsEnabled properties, not the
		// fields, applies the settings to the camera and audio, writes them back, flushes and
		// sends an analytics event.
		firstRun = SaveManager.HasKey("FirstRun") ? SaveManager.GetBool("FirstRun") : true;
		HighQuality = SaveManager.HasKey("HighQuality") ? SaveManager.GetBool("HighQuality") : true;
		SoundsEnabled = SaveManager.HasKey("SoundsEnabled") ? SaveManager.GetBool("SoundsEnabled") : true;
        lastPlayedLevel = SaveManager.GetInt("LastPlayedLevel");

        Application.runInBackground = runInBackground;

        // ------------------
        D.Log("Host: " + Application.dataPath);
		// The blacklist address is stored hex-encoded and decoded by FromHex; PirateCheck is
		// handed over as the callback.
		ExternalLinkChecker.DownloadBlackList(this, AppController.FromHex("687474703a2f2f7777772e616c6c336467616d65732e6e65742f67616d657365727665722f546865426c61636b6c6973742e6a736f6e"), PirateCheck);
		// ------------------
    }

    /// <summary>
    /// Formats a byte count with one decimal in the largest fitting 1024-based unit. For 1536, log
    /// base 1024 is about 1.06, so place is 1, and 1536 / 1024 = 1.5 prints '1.5KB'. The sign is
    /// stripped for the logarithm and put back on the number; zero is handled first because its
    /// logarithm is undefined.
    /// </summary>
    private static string BytesToString(long byteCount) {
		string[] suf = new string[] {"B","KB","MB","GB","TB","PB","EB"};
		
		if (byteCount == 0)
		     return "0" + suf[0];
		
        long bytes = Math.Abs(byteCount);
        int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
        double num = Math.Round(bytes / Math.Pow(1024, place), 1);
        return (Math.Sign(byteCount) * num).ToString() + suf[place];
    }

    void OnLevelWasLoaded(int level) {

    }

    /// <summary>
    /// Each blocked entry becomes a script in the hosting page that redirects when the page's
    /// domain contains it. Entries are escaped first so they stay inside the quoted literal.
    /// </summary>
    private void PirateCheck() {
        foreach (string URL in ExternalLinkChecker.Settings.BlockedURLS) {
            Application.ExternalEval("if(document.domain.indexOf('" + JsStringEscape(URL) + "') != -1) { document.location='" + AppController.FromHex("687474703a2f2f7777772e616c6c336467616d65732e6e65742f") + "'; }");
        }



        // If the page URL is blocked or the player reports itself as not genuine, the game sends
        // an analytics event, opens a fixed page, destroys every GameObject and quits. Otherwise
        // this callback starts the game through LoadLevelProgress.LoadGame, so a LoadLevelProgress
        // must exist in the scene.
        if (ExternalLinkChecker.AbsoluteUrlIsBlocked() || (Application.genuineCheckAvailable && !Application.genuine)) {
            UnityAnalytics.CustomEvent("PirateWarning", new Dictionary<string, object>()
	        {
		        { "URL", Application.absoluteURL},
		        { "Version", Version.Instance},
                { "Source", Application.srcValue}
	        });

            D.Log("Game was pirated!");
            UnityEngine.Application.OpenURL(FromHex("687474703a2f2f7777772e616c6c336467616d65732e6e65742f"));
            
            foreach (GameObject obj in FindObjectsOfType<GameObject>()) {
                Destroy(obj);
            }

            UnityEngine.Application.Quit();
        } else {
			LoadLevelProgress loadProgress = FindObjectOfType<LoadLevelProgress>();
			loadProgress.LoadGame();
		}
    }
	
	private static string JsStringEscape(string value) {
		if (value == null) return String.Empty;

		System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
		foreach (char c in value) {
			if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')
			    || c == '.' || c == '-' || c == '_' || c == ':' || c == '/') {
				sb.Append(c);
			} else {
				sb.Append("\\u").Append(((int)c).ToString("x4"));
			}
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Removes dashes, turns each pair of hex digits into one byte and reads the bytes as ASCII.
	/// '41-42' becomes '4142', then bytes 0x41 and 0x42, then the text 'AB'. With an odd digit
	/// count the integer division drops the last digit.
	/// </summary>
	public static string FromHex(string hex) {
    	hex = hex.Replace("-", String.Empty);
		byte[] raw = new byte[hex.Length / 2];
 
	    for (int i = 0; i < raw.Length; i++)
	    {
	        raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
	    }

        return System.Text.Encoding.ASCII.GetString(raw);
	}
	
	public int LastPlayedLevel {
		get { return lastPlayedLevel; }
		// Like LoadLevel, this setter puts the value into the save store; it also writes it to
		// disk at once.
		set {
			lastPlayedLevel = value;
			SaveManager.SetInt("LastPlayedLevel", lastPlayedLevel);
			SaveManager.Flush();
		}
	}

	void Start() 
	{
		// With resetSaveData set, the track flags from the inspector overwrite the stored ones
		// instead of being loaded from them.
		if (resetSaveData) {
			SaveProgress();
		} else {
			LoadProgress();
		}
		
		// First level is always unlocked
		tracks[0].unlocked = true;
		// This goes only into the save store and reaches disk at the next Flush.
		tracks[0].SaveProgress();
	}
	
	public void OnApplicationQuit() {
		// SaveProgress skips the flush to disk when disableSave is set.
		SaveProgress();
	}

	// --------------------
	// Levels
	// --------------------
	
	public Track NextLevel {
		get {
			// Level n plays tracks[n-1], so tracks[loadedLevel] is the next level's track. The
			// check returns null once the last track is loaded.
			if (Instance.loadedLevel + 1 < Instance.levelCount) return tracks[Instance.loadedLevel];
			
			return null;
		}
	}
	
	// -------------------
	// Player progress
	// -------------------
	
	// Load player progress
	public void LoadProgress() 
	{
		foreach (Track track in tracks) {
			track.LoadProgress();
		}
	}
	
	public void UnlockAll() 
	{
		foreach (Track track in tracks) {
			track.unlocked = true;
			// The whole set of flags is flushed once, after the loop.
			track.panel.ReLock();
			track.SaveProgress();
		}
		
		SaveManager.Flush();
	}
	
	public void ResetSaveData()
	{
		// Wipes every stored key and relocks every track except the first. It also clears
		// disableSave so the final SaveProgress writes the fresh state to disk.
		SaveManager.DeleteAll();
		
		foreach (Track track in tracks) {
			track.unlocked = false;
			track.panel.ReLock();
		}
		
		// First level is always unlocked
		tracks[0].unlocked = true;
		tracks[0].panel.ReLock();
		
		disableSave = false;
		
		SaveProgress();
	}
	
	public void SaveProgress() 
	{
		foreach (Track track in tracks) {
			track.SaveProgress();
		}
		
		// Save all memory to file
		if (!disableSave) {
			SaveManager.Flush();
		}
	}
	
	public void UnlockTrack(int trackToUnlock)
	{
		// Takes a 1-based level number and turns it into a track index. Only indexes 1 to
		// tracks.Length - 1 are accepted, so the first track and out-of-range numbers are ignored.
		// UnlockTrack(3) unlocks tracks[2] and saves.
		trackToUnlock--;
		
		if (trackToUnlock > 0 && trackToUnlock < ((Instance.levelCount) - 1)) {
			tracks[trackToUnlock].unlocked = true;		
			
			SaveProgress();
		}
	}
	
	public bool HighQuality
	{
		get {
			return highQuality;
		}
		set {
            // Switches quality only when the value changes: to the highest defined level when
            // turning on, to level 0 when turning off.
            if (!highQuality && value) {
                QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
            } else if (highQuality && !value) {
                QualitySettings.SetQualityLevel(0);
            }

            Camera.main.GetComponent<AntialiasingAsPostEffect>().enabled = value;

            // On a track level, bloom also needs the current track's blur flag; on level 0 it
            // follows the setting alone. Camera.main must carry both effect components.
            if (AppController.Instance.loadedLevel > 0)
            {
                Camera.main.GetComponent<Bloom>().enabled = CurrentTrack.blur && value;
            }
            else {
                Camera.main.GetComponent<Bloom>().enabled = value;
            }

			highQuality = value;
			
			SaveManager.SetBool("HighQuality", highQuality);
			SaveManager.Flush();
			
			UnityAnalytics.CustomEvent("Settings", new Dictionary<string, object>()
			{
				{ "URL", Application.absoluteURL},
				{ "Version", Version.Instance},
				{ "Name", "HighQuality"},
				{ "Value", value}
			});
		}
	}
	
	public bool SoundsEnabled
	{
		get {
			return soundsEnabled;
		}
		set {
			soundsEnabled = value;
			
			// Sound off pauses the listener and sets its volume to 0; sound on reverses both.
			AudioListener.pause = !value;
			AudioListener.volume = value ? 1 : 0;
			
			SaveManager.SetBool("SoundsEnabled", soundsEnabled);
			SaveManager.Flush();
			
			UnityAnalytics.CustomEvent("Settings", new Dictionary<string, object>()
			{
				{ "URL", Application.absoluteURL},
				{ "Version", Version.Instance},
				{ "Name", "SoundEnabled"},
				{ "Value", value}
			});
		}
	}
	
	public bool Fullscreen 
	{
		get {
			// Reads the actual screen state on each call and copies it into the field.
			fullscreen = Screen.fullScreen;
			return Screen.fullScreen;
		}
		set {
			fullscreen = value;
		
			// Fullscreen uses the display's current resolution, while windowed mode is fixed at
			// 800 by 600. Unlike the other two settings, this one is not written to the save
			// store.
			if (fullscreen) {
				Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
			} else {
				Screen.SetResolution(800, 600, false);
			}
			
			UnityAnalytics.CustomEvent("Settings", new Dictionary<string, object>()
			{
				{ "URL", Application.absoluteURL},
				{ "Version", Version.Instance},
				{ "Name", "Fullscreen"},
				{ "Value", value}
			});
		}
	}

    internal void FinishedLoadingLevels()
    {
    }

    public Material GetBodyMaterialForTrack(int track)
    {
        // Takes a 0-based track index, not a level number; negative values fall back to the first
        // track.
        if (track < 0)
        {
            track = 0;
        }

        return tracks[track].bodyMaterial;
    }

    public Material GetRimMaterialForTrack(int track)
    {
        if (track < 0)
        {
            track = 0;
        }

        return tracks[track].rimMaterial;
    }

    public Track CurrentTrack
    {
        get
        {
            // Maps the loaded level back to its track, with level 0 falling back to tracks[0].
            // CarController.Awake reads this when a scene starts.
            int trackId = _loadedLevel - 1;
            if (trackId < 0)
            {
                trackId = 0;
            }

            return tracks[trackId];
        }
    }

	public void LoadNextLevel() {
		// Stops at the last track: with 5 tracks, level 5 loads nothing further.
		if (_loadedLevel < tracks.Length) {
			LoadLevelAsync(_loadedLevel + 1);
		}
	}

    public void LoadLevel(int number)
    {
        // Requests made while Unity is still loading a level are dropped.
        if (Application.isLoadingLevel)
        {
            return;
        }

        if (number <= 0)
        {
            _loadedLevel = 0;
            Application.LoadLevel(0);
        }
        else
        {
            // _loadedLevel is set before the scene loads so scripts in the new scene see the right
            // CurrentTrack. If the track's bundle is not ready, Track.LoadLevel calls back here
            // with 0, which resets _loadedLevel to 0.
            _loadedLevel = number;
            // The value goes into the save store here and is written to disk at the next flush.
            lastPlayedLevel = number - 1;
            SaveManager.SetInt("LastPlayedLevel", lastPlayedLevel);

            tracks[number - 1].LoadLevel();
        }
    }

    /// <summary>
    /// Mirrors LoadLevel using the asynchronous calls; the last played level goes into the store
    /// without a flush.
    /// </summary>
    public void LoadLevelAsync(int number)
    {
        if (Application.isLoadingLevel)
        {
            return;
        }

        if (number <= 0)
        {
            _loadedLevel = 0;
            Application.LoadLevelAsync(0);
        }
        else
        {
            _loadedLevel = number;
            lastPlayedLevel = number - 1;
            SaveManager.SetInt("LastPlayedLevel", lastPlayedLevel);

            tracks[number - 1].LoadLevelAsync();
        }
    }

    // --------------------
    // Background loading
    // --------------------

    internal void BackgroundTracksDownload()
    {
        // This check and the one inside the coroutine keep a second pass from starting while one
        // is running.
        if (backgroundDownloadRunning)
        {
            return;
        }

        StartCoroutine(DownloadTracks());
    }

    private IEnumerator DownloadTracks()
    {
        if (backgroundDownloadRunning)
        {
            yield break;
        }

        backgroundDownloadRunning = true;

        foreach (Track track in tracks)
        {
            if (track.bundle == null)
            {
                // If this track is already downloading, LoadAssetBundle returns at once and the
                // loop below waits on that earlier download.
                track.LoadTrackData();

                // Tracks are fetched one at a time; the loop polls every half second until this
                // track's bundle exists, or its download has failed, before moving to the next.
                while (track.bundle == null && !track.error)
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        backgroundDownloadRunning = false;
    }

}

// --------------
// TRACK CLASS
// --------------

[System.Serializable]
public class Track 
{
	public string name;
	public int number;
	public string assetName;
	public int assetBundleVersion = 1;
	public AssetBundle bundle;
	public bool unlocked;
	
	public TrackPanel panel;
	
	public Material bodyMaterial;
	public Material rimMaterial;
	
	public bool headlights = false;
	public bool rain = false;
	public bool snow = false;
	public bool blur = false;
	public bool cached = false;
	
	public bool isReady = false;
	public bool error = false;
	public bool isDownloading = false;
	
	public float loadingTime = 0;
	public float loadingProgress = 0;
	public bool bundleLoaded = false;
	
	// -------------------------
	// Progress Saving
	// -------------------------
	public void SaveProgress()
	{
		// Stores the unlocked flag under the key name + '.locked', the same key LoadProgress
		// reads, so track names must differ.
		SaveManager.SetBool(name + ".locked", unlocked);
	}
	
	public void LoadProgress()
	{
        unlocked = SaveManager.GetBool(name + ".locked");
    }
	
	// -------------------------
	// Track loading
	// -------------------------
	
	public void LoadLevel() 
	{
        // Until the bundle is ready, the level number is parked in LoadLevelOnStart with a
        // synchronous flag and scene 0 is loaded instead.
        if (!isReady) {
            AppController.Instance.LoadLevelOnStart = number;
            AppController.Instance.LoadLevelOnStartAsync = false;
            AppController.Instance.LoadLevel(0);
            return;
        }

        Application.LoadLevel(assetName);
	}
	
	public void LoadLevelAsync() 
	{
		if (!isReady) {
            AppController.Instance.LoadLevelOnStart = number;
            AppController.Instance.LoadLevelOnStartAsync = true;
            AppController.Instance.LoadLevelAsync(0);
            return;
        }

        Application.LoadLevelAsync(assetName);
	}
	
	/// <summary>
	/// Returns false when the bundle is already ready. Track is not a MonoBehaviour, so the
	/// download coroutine runs on the AppController.
	/// </summary>
	public bool LoadTrackData()
	{
		if (isReady) return false;
		
		AppController.Instance.StartCoroutine(LoadAssetBundle());
		
		return true;
	}
	
	private IEnumerator LoadAssetBundle() 
	{
		if (!isReady && !isDownloading) {
			// Waits frame by frame until Unity's cache is ready before querying it.
			if (Caching.enabled && !Caching.ready) {
				while (!Caching.ready) {
					yield return null;
				}
			}
			
			// Marks the download as running; later calls that see this flag skip the whole body.
			isDownloading = true;
			
			float startTime = Time.time;
			
			string url = AppController.Instance.FinalBundleUrl + assetName + ".unity3d";
			
			// The cache is checked before the download so the log shows whether this run comes
			// from the cache. Raising assetBundleVersion makes LoadFromCacheOrDownload fetch a new
			// copy.
			cached = Caching.IsVersionCached(url, assetBundleVersion);
			
			D.Log(assetName + " - loading, version = " + assetBundleVersion + ", cached = " + cached);
			
			WWW download = WWW.LoadFromCacheOrDownload(url, assetBundleVersion);
			
			// Polls once per frame, copying progress (0 to 1) into loadingProgress. An error ends
			// the coroutine with error set and the request disposed.
			while (!download.isDone || !string.IsNullOrEmpty(download.error)) {
                if (!string.IsNullOrEmpty(download.error))
                {
                    D.Log(assetName + " - error occured");
                    D.Log(download.error);
                    error = true;
                    download.Dispose();
                    yield break;
                }

				loadingProgress = download.progress;
				
				yield return null;
			}
			
			loadingTime = Time.time - startTime;
			
			D.Log(assetName + " - loading finished in " + loadingTime.ToString("0.00") + " s");
			
			try {
				// isReady is set only after bundle is assigned, and after all its assets are
				// loaded when loadAssetBundles is on. A failure here sets error instead.
				bundle = download.assetBundle;
				
				if (AppController.Instance.loadAssetBundles) {
					bundle.LoadAll();
				}
                isReady = true;
			} catch (Exception) {
				D.Log(assetName + " - exception occured");
				error = true;
			}
			
			download.Dispose();
			isDownloading = false;
		}
	}
}
