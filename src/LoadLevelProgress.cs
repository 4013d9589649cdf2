/*
 * Drives the loading screen. LoadGameBundles starts loading track data, and WaitForTracksToLoad
 * shows the average progress on the label and bar until all tracks report ready. StartGame then
 * loads the track requested at start or shows the main menu with intro music. Two further
 * coroutines show Unity streamed-level progress instead, sharing the percentageLoaded field.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;

public class LoadLevelProgress : MonoBehaviour {

	dfPanel _panel;
	public dfLabel percentLabel; 
	public dfProgressBar progressBar; 
	public dfControl mainMenu;
	public dfControl levelLoading;
	public dfPanel fadeIn;
	public dfTweenFloat fadeInTween;
	public AudioSource introMusic;

	public float percentageLoaded;
	public bool isLoading;
	public float loadingTime;

	public bool loadAllAtStart = true;
	public string levelBundleDir = "tracks/";

	private HashSet<Track> tracksToLoad;

	Queue<Track> scheduledToDownload = new Queue<Track>();
	private int completedLoading;

	// Use this for initialization
	private static bool firstRun = true;
	void Start () {
		HOTween.Kill();
		_panel = GetComponent<dfPanel>();
	}

	public void LoadGame(){

		LoadGameBundles ();
	}

	public void LoadGameBundles(){
		percentLabel.Text = "0%";
		progressBar.Value = 0;

		tracksToLoad = new HashSet<Track> ();

		foreach (Track track in AppController.Instance.tracks) {
			track.LoadProgress ();
			// Every track loads its progress, but with loadAllAtStart false only unlocked tracks
			// load data and are waited for.
			if (loadAllAtStart) {	
				track.LoadTrackData();
				tracksToLoad.Add(track);
			} else {
				if (track.unlocked) {
					track.LoadTrackData ();
					tracksToLoad.Add (track);
				}
			}
		}

		StartCoroutine (WaitForTracksToLoad ());
	}

	IEnumerator WaitForTracksToLoad(){
		// With no tracks to wait for, the loop is skipped and the game starts right away.
		while (tracksToLoad.Count > 0) {

			float loadingProgress = 0;
			bool allReady = true;
			foreach (Track t in tracksToLoad) {
				loadingProgress += t.loadingProgress;
				if(!t.isReady){
					allReady = false;
				}
			}
			// Example: two tracks at 0.4 and 0.8 give 1.2 / 2 = 0.6, shown as "60%".
			loadingProgress /= tracksToLoad.Count;

			percentLabel.Text = Mathf.RoundToInt (loadingProgress * 100f).ToString () + "%";
			progressBar.Value = loadingProgress;

			// The break comes after the frame's label and bar update, so the final value is shown
			// before the game starts.
			if(allReady){
				break;
			}
			yield return null;
		}

		yield return null;
		AppController.Instance.BackgroundTracksDownload ();
		yield return null;
		StartGame ();
	}

	IEnumerator LoadStreamedLevels(System.Action onComplete){
		var startTime = Time.time;
		// percentageLoaded is a field and is not reset here; if an earlier run left it at 1, the
		// loop is skipped.
		while(percentageLoaded < 1.0f){
			percentageLoaded = 0;
			for(int i = 1; i < AppController.Instance.levelCount; i++){
				
				percentageLoaded += Application.GetStreamProgressForLevel(i);
				
			}
			
			// Level 0 is excluded. Example: with levelCount 3, levels 1 and 2 at 0.5 and 1.0 give
			// 1.5 / 2 = 0.75, shown as "75%".
			percentageLoaded = percentageLoaded / (AppController.Instance.levelCount-1);
			
			percentLabel.Text = Mathf.RoundToInt(percentageLoaded * 100f).ToString()+"%";
			progressBar.Value = percentageLoaded;
			
			yield return null;
		}
		loadingTime = Time.time - startTime;

		// firstRun is static, so GameLoaded is sent at most once per application run across all
		// instances.
		if(firstRun){
			UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("GameLoaded", new Dictionary<string, object>
			                                           {
				{"URL", Application.absoluteURL },
				{"Version", Version.Instance },
				{"LoadingTime", loadingTime },
				{"FirstRun", AppController.Instance.FirstRun }
			});
			firstRun = false;
		}
		if(onComplete != null){
			onComplete();
		}
	}

	public void StartGame(){
		AppController.Instance.FinishedLoadingLevels();
		_panel.Hide();
		if(AppController.Instance.LoadLevelOnStart>0){
			levelLoading.Show();
			// LoadLevelOnStart is a 1-based index into tracks. Setting it to -1 uses it up, so a
			// later StartGame shows the menu instead.
			Track t = AppController.Instance.tracks[AppController.Instance.LoadLevelOnStart-1];
			AppController.Instance.LoadLevelOnStart = -1;
			if (AppController.Instance.LoadLevelOnStartAsync) {
				AppController.Instance.LoadLevelAsync (t.number);
			} else {
				AppController.Instance.LoadLevel (t.number);
			}
		}else {
			introMusic.Play();
			mainMenu.Show();
			fadeInTween.Play();
			FindObjectOfType<Presentation> ().StartPresentation ();
		}

	}

	IEnumerator LoadingProgress(int level){
		isLoading = true;


		while(percentageLoaded < 1.0f){
			percentageLoaded = Application.GetStreamProgressForLevel(level);
			percentLabel.Text = Mathf.RoundToInt(percentageLoaded * 100f).ToString()+"%";
			progressBar.Value = percentageLoaded;

			yield return null;
		}
		
		isLoading = false;

		// The level is loaded only when Unity reports that it can be loaded from the stream.
		if(Application.CanStreamedLevelBeLoaded(level)){
			AppController.Instance.LoadLevelAsync (level);
		}
	}

}
