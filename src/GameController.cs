/*
 * Runs one race scene by wiring the checkpoint, respawn, GUI and camera events together in Awake,
 * then driving the flow from car presentation through countdown, racing and finish. The car stays
 * blocked from Awake until the GUI countdown ends and OnRaceStart unblocks it, and RaceEnd blocks
 * it again. Pausing sets Time.timeScale to zero and mutes the car AudioSources collected on level
 * load, and Resume restores both. Race start and end, lap end, pause, forced respawn, restart and
 * menu actions also send a Unity Analytics custom event with the page URL, version and track name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using Holoville.HOTween;

public class GameController : Singleton<GameController>
{
    [Header("Controllers")]
    public CheckpointsController checkpointsController;
    public GUIController guiController;
    public CarController carController;
    public CarSound carSound;
    public SuperCameraScript cameraController;
    public RespawnController respawnController;
    [Header("Audio")]
    public GameObject carAudioClipsParent;
    /// <summary>
    /// Filled in OnLevelWasLoaded from the AudioSources under carAudioClipsParent. SetCarSounds
    /// acts only on these entries, so car sounds outside that parent ignore pause and the sound
    /// setting.
    /// </summary>
    private LinkedList<AudioSource> carAudioClips = new LinkedList<AudioSource>();

    /// <summary>
    /// False only while paused. Pause and Resume check it, so repeated calls send no second
    /// analytics event and do not show or hide the menu again.
    /// </summary>
    private bool isRunning = true;
    public bool IsRunning{ get {return isRunning;} }

    [Header("Settings")]
    public float showNitroLabelAbove = 0.5f;

    private void Awake ()
    {
        // Keeps the car still during the presentation and countdown; OnRaceStart unblocks it once
        // the GUI raises OnCountdownEnd.
        carController.SetBlocked (true);

        if (checkpointsController != null) {
            checkpointsController.CheckpointReached += CheckpointReached;
            checkpointsController.LapEnd += LapEnd;
            checkpointsController.TrackEnd += RaceEnd;

            if (guiController != null) {
                // Starts the checkpoint label at zero out of the track's checkpoint count.
                guiController.SetCheckpointLabel (0, checkpointsController.CheckpointsCount);
            }
        }

        if (respawnController != null) {
            respawnController.OnOutOfTrack += OnOutOfTrack;
            respawnController.OnWrongWay += guiController.SetWrongWay;
            respawnController.OnBackOnTrack += OnBackOnTrack;
        }

        if (carController != null && guiController != null) {
            carController.nitro.onTankAmountChange += guiController.SetNitroMeter;          
        }

        if (guiController != null) {
            guiController.OnCountdownEnd += OnRaceStart;
        }
    }

    private void Start(){
        UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("RaceStart", new Dictionary<string, object>
            {
                {"URL", Application.absoluteURL },
                {"Version", Version.Instance },
                {"Level", AppController.Instance.CurrentTrack.name }
            });
    }

    private void OnLevelWasLoaded(int level){

        D.Log ("Level Was Loaded: "+AppController.Instance.loadedLevel);
        //Camera level settings
        cameraController.camera.GetComponent<Bloom>().enabled = AppController.Instance.CurrentTrack.blur && AppController.Instance.HighQuality;

        if (checkpointsController != null && guiController != null) {
            guiController.SetCheckpointLabel (0, checkpointsController.CheckpointsCount);
        }

        if (cameraController != null) {
            cameraController.OnPresentationEnded += OnPresentationEnded;
            // The coroutine waits, plays the camera presentation and then starts the countdown
            // that leads to OnRaceStart.
            StartCoroutine (ShowCarPresentation ());
        }

        carController.gameObject.SetActive (true);

        if (carAudioClipsParent != null) {
            foreach (AudioSource child in carAudioClipsParent.transform.GetComponentsInChildren<AudioSource>()) {
                carAudioClips.AddLast (child);
            }
        }

        // Applies the user's sound setting to the sources just collected, so a muted game starts
        // muted.
        SetCarSounds (AppController.Instance.SoundsEnabled);
    }

    private void Update(){

        if (Input.GetKeyDown(KeyCode.R)){
            UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("RaceEvent", new Dictionary<string, object>
            {
                {"URL", Application.absoluteURL },
                {"Version", Version.Instance },
                {"Level", AppController.Instance.CurrentTrack.name },
                {"Name", "ForcedRespawn"}
            });
            // A forced respawn through the respawn controller, which also closes any respawn
            // dialog the GUI was showing.
            respawnController.Respawn(0.5f);
            guiController.HideRespawnDialog();
        }

        if(Input.GetKeyDown(KeyCode.Escape)){
            PauseSwitch();
        }

        //Nitro Label
        if (carController.nitro.tankAmount > showNitroLabelAbove * carController.nitro.tankMax) {
            Singleton<GameController>.Instance.guiController.ShowUseNitroLabel();
        } else {
            Singleton<GameController>.Instance.guiController.HideUseNitroLabel();
        }
    }

    IEnumerator ShowCarPresentation(){
        // WaitForSeconds uses scaled time, so pausing with timeScale 0 during this second delays
        // the presentation too.
        yield return new WaitForSeconds (1f);
        cameraController.PlayStartPresentation ();

        guiController.StartCountdown ();
    }

    void OnPresentationEnded ()
    {

    }

    public void RestartLevel(){
        UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("RaceEvent", new Dictionary<string, object>
            {
                {"URL", Application.absoluteURL },
                {"Version", Version.Instance },
                {"Level", AppController.Instance.CurrentTrack.name },
                {"Name", "RestartLevel"}
            });

        AppController.Instance.LoadLevel(AppController.Instance.loadedLevel);
        // Time.timeScale is global and survives scene loads, so this resets it to 1 when
        // restarting from the pause menu; when not paused, Resume does nothing.
        Resume();
    }

    public void Menu(){
        UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("RaceEvent", new Dictionary<string, object>
            {
                {"URL", Application.absoluteURL },
                {"Version", Version.Instance },
                {"Level", AppController.Instance.CurrentTrack.name },
                {"Name", "GoToMenu"}
            });

        AppController.Instance.LoadLevel(0);
        Resume();
    }

    public void Pause(){
        if (isRunning) {
            UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("RaceEvent", new Dictionary<string, object>
            {
                {"URL", Application.absoluteURL },
                {"Version", Version.Instance },
                {"Level", AppController.Instance.CurrentTrack.name },
                {"Name", "Pause"}
            });

            // A zero timeScale freezes physics and scaled time, but Update still runs, which is
            // why Escape can resume.
            Time.timeScale = 0;
            isRunning = false;
            guiController.ShowPauseMenu ();
            SetCarSounds (false);
        }
    }

    public void SetCarSounds(bool set){
        foreach (AudioSource source in carAudioClips) {
            // Muting silences a source without stopping its playback, so sounds carry on from
            // where they were when unmuted.
            source.mute = !set;
        }
    }

    public void Resume(){
        if (!isRunning) {
            Time.timeScale = 1;
            isRunning = true;
            guiController.HidePauseMenu ();
            // Restores the user's sound setting rather than always unmuting, so a muted game stays
            // muted after a pause.
            SetCarSounds (AppController.Instance.SoundsEnabled);
        }
    }

    public void PauseSwitch(){
        if (isRunning) {
            Pause ();
        } else {
            Resume ();
        }
    }

    /// <summary>
    /// Called by the checkpoints controller; nr is the checkpoint just passed and is shown on the
    /// checkpoint label.
    /// </summary>
    void CheckpointReached (int nr, bool inside, float trackTime, float lapTime)
    {
        D.Log ("Checkpoint " + nr + " reached!\tTrack Time: " + trackTime + "\tLap Time: " + lapTime);

        if (inside) {
            // Passing inside the checkpoint adds nitro through AddNitroPerc; a lap end gives 0.5
            // instead of 0.1.
            carController.nitro.AddNitroPerc (0.1f);
        }

        guiController.SetCheckpointLabel (nr, checkpointsController.CheckpointsCount);
    }

    void LapEnd (int nr, bool inside, float trackTime, float lastLapTime)
    {
        D.Log ("Lap " + nr + " ended!\tTrack Time: " + trackTime + "\tLast Lap Time: " + lastLapTime);

        UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("LapEnd", new Dictionary<string, object>
            {
                {"URL", Application.absoluteURL },
                {"Version", Version.Instance },
                {"Level", AppController.Instance.CurrentTrack.name },
                {"LapTime", lastLapTime }
            });
        
        if (inside) {
            carController.nitro.AddNitroPerc (0.5f);
        }
        
        // A new lap begins, so the label drops back to zero checkpoints.
        guiController.SetCheckpointLabel (0, checkpointsController.CheckpointsCount);
    }

    void RaceEnd (float trackTime, float lastLapTime)
    {
        D.Log ("Track ended!\tTrack End Time: " + trackTime + "\tLast Lap Time: " + lastLapTime);

        UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("RaceEnd", new Dictionary<string, object>
            {
                {"URL", Application.absoluteURL },
                {"Version", Version.Instance },
                {"Level", AppController.Instance.CurrentTrack.name },
                {"RaceTime", trackTime },
                {"Won", checkpointsController.raceWon }
            });

        // Stops driving while the finish camera presentation and finish screen play.
        carController.SetBlocked (true);
        cameraController.PlayFinishPresentation ();
        guiController.ShowRaceFinish ();
    }

    public void OnOutOfTrack(){
        // The camera stops following while the car is out of the track and follows again from
        // OnBackOnTrack.
        cameraController.SetFollow (false);
    }

    public void OnBackOnTrack(){
        cameraController.SetFollow (true);
    }

    public void OnRaceStart(){
        // The car is unblocked first, then race timing starts in the checkpoints controller.
        carController.SetBlocked (false);

        if(checkpointsController != null){
            checkpointsController.StartRace();
        }
    }

    internal void UpdateSounds ()
    {
        // While paused the car sounds stay muted; Resume applies the new setting when play
        // continues.
        if (isRunning) {
            SetCarSounds (AppController.Instance.SoundsEnabled);
        }
    }
}
