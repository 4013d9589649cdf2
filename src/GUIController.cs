/*
 * Drives the in-race HUD built from df widgets. Each frame it reads race and lap times from
 * CheckpointsController and engine RPM and gear from CarSound, and turns the car's rigidbody
 * velocity into a speed readout. Awake fetches these objects from the GameController singleton, so
 * that singleton must already hold them. Coroutines run the start countdown, which raises
 * OnCountdownEnd, and the finish sequence, which picks unlock widgets from raceWon and the level
 * index. The remaining public methods are UI handlers that forward to GameController or toggle
 * AppController settings.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIController : MonoBehaviour
{
    [Header("Speedometer")]
    public dfLabel speedLabel;
    public dfLabel gearLabel;
    public dfRadialSprite nitroMeter;
    public float nitroMinAngle;
    public float nitroMaxAngle;
    public dfSprite pointerNeedle;
    public float pointerRestAngle = 25.0f;
    public float pointerMaxAngle = 140.0f;
    Transform pointerTransform;
    float pointerAngle;
    float prevPointerAngle;

    Transform car;
    CarSound carSound;
    CheckpointsController checkpointsController;

    [Header("Checkpoints Labels")]
    public dfLabel checkpointLabel;
    public dfLabel raceLabel;
    public dfLabel lapLabel;
    public dfLabel lapsLabel;

    [Header("Info labels")]
    public dfControl wrongWay;
    public dfControl respawnDialog;
    public dfLabel useNitroLabel;
    public dfLabel timeToBeatLabel;

    [Header("Pause Menu")]
    public dfControl pauseButton;
    public dfPanel pauseMenu;
    public dfCheckbox hqCheckbox;
    public dfCheckbox soundCheckbox;
    public dfCheckbox fullscreenCheckbox;

    [Header("Start countdown")]
    public dfPanel countdownPanel;
    public dfLabel count3;
    public dfLabel count2;
    public dfLabel count1;
    public dfLabel count0;

    [Header("RaceFinish")]
    public dfControl raceFinishLabel;
    public dfControl raceFinishWindow;
    public dfLabel raceFinishTimeLabel;
    public dfLabel unlockedLabel;
    public dfLabel lockedLabel;
    public dfButton nextLevelButton;

    TimeSpan raceTime;
    TimeSpan lapTime;
    [HideInInspector]
    bool isWrongWay = false;

    public string timeToBeatText = "Beat [color #F9A500]{0}[/color] to unlock next level!";
    
    float raceFinishWindowDelay = 3.5f;
    public string lockedLabelFormatText = "Beat {0:0.00} to unlock next level";

    int currentGear = 1;

    public delegate void CountdownEnd();
    public event CountdownEnd OnCountdownEnd;

    private void Awake()
    {
        // A null carController on GameController throws here and ends Awake before the other
        // references are set.
        car = Singleton<GameController>.Instance.carController.transform;
        carSound = Singleton<GameController>.Instance.carSound;
        checkpointsController = Singleton<GameController>.Instance.checkpointsController;
        pointerTransform = pointerNeedle.transform;
        Track nextTrack = null;
        // A NullReferenceException while reading NextLevel leaves nextTrack null, which hides the
        // time-to-beat label.
        try
        {
            nextTrack = AppController.Instance.NextLevel;
        }
        catch (NullReferenceException) { }

        if (nextTrack != null && !nextTrack.unlocked)
        {
            // timeToBeatLevel is in seconds, so the default of 200 formats as 03:20:00.
            string racingTime = TimeSpan.FromSeconds(this.checkpointsController.timeToBeatLevel).GetRacingTime();
            timeToBeatLabel.Text = string.Format(timeToBeatText, racingTime);
            timeToBeatLabel.Show();
        }
        else
        {
            timeToBeatLabel.Hide();
        }
    }

    private void Start()
    {
        // Starts the needle at rest so the first Lerp in Update eases out from there.
        pointerAngle = prevPointerAngle = pointerRestAngle;
    }

    private void Update()
    {
        if (checkpointsController != null)
        {
            this.raceTime = TimeSpan.FromSeconds(this.checkpointsController.CurrentTime);
            this.lapTime = TimeSpan.FromSeconds(this.checkpointsController.CurrentLapTime);
            this.raceLabel.Text = raceTime.GetRacingTime();
            this.lapLabel.Text = lapTime.GetRacingTime();
            this.lapsLabel.Text = this.checkpointsController.Lap + "/" + this.checkpointsController.laps;
        }

        // The target angle for RPM ratio r is pointerRestAngle - (r*2*pointerMaxAngle -
        // pointerMaxAngle); with the defaults 25 and 140, r=0 gives 165 and r=1 gives -115. A Lerp
        // factor of 0.1 moves a tenth of the way each frame, so the smoothing speed depends on
        // frame rate.
        pointerAngle = Mathf.Lerp(prevPointerAngle, (pointerRestAngle - ((carSound.engineRPM / carSound.engineMaxRPM) * (pointerMaxAngle * 2.0f) - pointerMaxAngle)), 0.1f);
        prevPointerAngle = pointerAngle;
        pointerNeedle.transform.eulerAngles = new Vector3(0, 0, pointerAngle);

        // Speed is the length of the velocity's forward and right components, so vertical motion
        // is ignored. 3.6 turns m/s into km/h and 1.3 scales the result further, so 20 m/s shows
        // 93.
        speedLabel.Text = "" + (int)(new Vector2(
            Vector3.Dot(car.rigidbody.velocity, car.transform.forward),
            Vector3.Dot(car.rigidbody.velocity, car.transform.right)).magnitude * 3.6f * 1.3f);

        // The label is rewritten only when the gear changes. Because currentGear starts at 1,
        // starting in first gear keeps the label's designed text until the first shift.
        if (currentGear != carSound.currentGear)
        {
            currentGear = carSound.currentGear;
            switch (currentGear)
            {
                case -1:
                    gearLabel.Text = "R";
                    break;
                case 0:
                    gearLabel.Text = "N";
                    break;
                default:
                    gearLabel.Text = currentGear.ToString();
                    break;
            }
        }
    }

    public void SetCheckpointLabel(int nr, int max)
    {
        this.checkpointLabel.Text = nr + "/" + max;
    }

    public void ShowPauseMenu()
    {
        this.pauseButton.Hide();
        // A NullReferenceException here, for example from a null AppController.Instance, skips the
        // remaining checkbox updates but still shows the menu.
        try
        {
            this.hqCheckbox.IsChecked = AppController.Instance.HighQuality;
            this.soundCheckbox.IsChecked = AppController.Instance.SoundsEnabled;
            this.fullscreenCheckbox.IsChecked = AppController.Instance.Fullscreen;
        }
        catch (NullReferenceException) { }
        this.pauseMenu.BringToFront();
        this.pauseMenu.Show();
    }

    public void HidePauseMenu()
    {
        this.pauseMenu.Hide();
        this.pauseButton.Show();
    }

    public void SetWrongWay(bool set)
    {
        // The flag is stored even while the respawn dialog suppresses the warning, so
        // HideRespawnDialog can restore it later.
        isWrongWay = set;
        if (respawnDialog.IsVisible)
        {
            return;
        }
        if (set)
        {
            wrongWay.Show();
        }
        else
        {
            wrongWay.Hide();
        }
    }

    public void ShowRaceFinish()
    {
        StartCoroutine(RaceFinishCoroutine());
    }
    private IEnumerator RaceFinishCoroutine()
    {
        // The warning and respawn widgets are hidden and disabled so nothing overlays the result
        // window.
        this.wrongWay.Hide();
        this.wrongWay.Disable();
        this.respawnDialog.Hide();
        this.respawnDialog.Disable();
        this.HidePauseMenu();
        this.pauseButton.Hide();
        this.raceFinishLabel.Show();
        this.raceFinishLabel.BringToFront();
        // The finish label stays for raceFinishWindowDelay (3.5 s), followed by a 0.5 s gap before
        // the result window appears.
        yield return new WaitForSeconds(this.raceFinishWindowDelay);
        this.raceFinishLabel.Hide();
        yield return new WaitForSeconds(0.5f);
        // Once the race is finished, CurrentTime returns the frozen endTime, which includes any
        // penalties.
        this.raceFinishTimeLabel.Text = "Time: " + TimeSpan.FromSeconds(this.checkpointsController.CurrentTime).GetRacingTime();
        if (this.checkpointsController.raceWon)
        {
            //Were not at the last level
            if (AppController.Instance.loadedLevel < AppController.Instance.levelCount - 1)
            {
                this.unlockedLabel.Show();
                this.lockedLabel.Hide();
                this.nextLevelButton.Enable();
            }
            else //we are at the last level
            {
                this.unlockedLabel.Hide();
                this.lockedLabel.Hide();
                this.nextLevelButton.Disable();
            }
        }
        else
        {
            //Were not at the last level
            if (AppController.Instance.loadedLevel < AppController.Instance.levelCount - 1)
            {
                this.unlockedLabel.Hide();
                // Shows timeToBeatLevel as raw seconds with two decimals, so 200 appears as
                // 200.00, unlike the mm:ss text set in Awake.
                this.lockedLabel.Text = string.Format(this.lockedLabelFormatText, this.checkpointsController.timeToBeatLevel);
                this.lockedLabel.Show();
            }
            else //we are at the last level
            {
                this.unlockedLabel.Hide();
                this.lockedLabel.Hide();
            }
                
            this.nextLevelButton.Disable();
        }

        
        this.raceFinishWindow.BringToFront();
        this.raceFinishWindow.Show();
    }

    public void SetNitroMeter(float i)
    {
        // Clamps i to the range 0 to 1 and maps it linearly onto the fill range; for example, min
        // 0.2, max 0.8 and i 0.5 give 0.5.
        if (i < 0)
        {
            nitroMeter.FillAmount = nitroMinAngle;
        }
        else if (i > 1)
        {
            nitroMeter.FillAmount = nitroMaxAngle;
        }
        else
        {
            nitroMeter.FillAmount = nitroMinAngle + ((nitroMaxAngle - nitroMinAngle) * i);
        }
    }

    public void StartCountdown()
    {
        StartCoroutine(Countdown());
    }

    /// <summary>
    /// Each count label stays for one second. OnCountdownEnd fires three seconds in, as the last
    /// label appears, and the panel hides one second later.
    /// </summary>
    private IEnumerator Countdown()
    {
        this.countdownPanel.Show();
        count3.Show();
        yield return new WaitForSeconds(1);
        count3.Hide();
        count2.Show();
        yield return new WaitForSeconds(1);
        count2.Hide();
        count1.Show();
        yield return new WaitForSeconds(1);
        count1.Hide();
        count0.Show();
        if (OnCountdownEnd != null)
        {
            this.OnCountdownEnd();
        }
        yield return new WaitForSeconds(1);
        count0.Hide();
        this.countdownPanel.Hide();
    }

    public void GoToMenu()
    {
        Singleton<GameController>.Instance.Menu();
    }

    /// <summary>
    /// Does nothing on the last level index, matching the disabled button set by
    /// RaceFinishCoroutine.
    /// </summary>
    public void GoToNextLevel()
    {
        //Dont leave the track application. Just disable the button in the FE
        if (AppController.Instance.loadedLevel < AppController.Instance.levelCount - 1)
            AppController.Instance.LoadNextLevel();
    }

    public void PauseSwitch()
    {
        Singleton<GameController>.Instance.PauseSwitch();
    }

    public void Retry()
    {
        Singleton<GameController>.Instance.RestartLevel();
    }


    /// <summary>
    /// The dialog covers the wrong-way warning, and SetWrongWay keeps that warning hidden while the
    /// dialog is visible.
    /// </summary>
    public void ShowRespawnDialog() //UI item
    { 
        this.respawnDialog.Show();
        this.wrongWay.Hide();
    }

    public void ToggleSound() //UI
    {
        AppController.Instance.SoundsEnabled = !AppController.Instance.SoundsEnabled;
    }

    public void ToggleHQ() //UI
    {
        AppController.Instance.HighQuality = !AppController.Instance.HighQuality;
    }

    public void ToggleFullscreen() //UI
    {
        AppController.Instance.Fullscreen = !AppController.Instance.Fullscreen;
    }

    public void HideRespawnDialog()
    {
        this.respawnDialog.Hide();
        // Re-applies the last stored wrong-way state now that the dialog is gone.
        SetWrongWay(isWrongWay);
    }

    internal void ShowUseNitroLabel()
    {
        this.useNitroLabel.Show();
    }

    internal void HideUseNitroLabel()
    {
        this.useNitroLabel.Hide();
    }
}
