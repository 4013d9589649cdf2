// The host's scenes, built in code as Unity's editor would have saved them: the menu (level 0)
// and one race scene for each track's asset name, with the objects and Inspector values that the
// game's scripts look up, and the GUI buttons bound to the scripts' handlers.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Each scene is built by a method that Register hands to Player.AddScene under a scene name: the
/// menu under "Menu" and each race under its track's asset name. Loading that name runs the
/// matching builder, so every object, Inspector value and GUI binding a scene needs is set here.
/// </summary>
public static class Scenes
{
    /// <summary>Radius of the course: the car's turn radius, so full steer follows it.</summary>
    public const float CourseRadius = 20f;
    /// <summary>
    /// The gates sit 360 / CheckpointCount degrees apart round the course, so 8 gives one every 45
    /// degrees. The same count sizes the checkpoint array and sets checkpointsCount in BuildRace.
    /// </summary>
    public const int CheckpointCount = 8;

    /// <summary>
    /// One track's settings. name becomes the menu title, and assetName names its race scene. body
    /// and rims are the material names for its Track entry, while laps and timeToBeat go to that
    /// race's CheckpointsController.
    /// </summary>
    class TrackSetup
    {
        public string name, assetName, body, rims;
        public bool headlights, rain, snow, blur;
        public int laps;
        public float timeToBeat;
    }

    /// <summary>
    /// Order matters: entry i becomes Track number i + 1 and the menu panel named i + 1. Adding an
    /// entry therefore adds a menu panel, a Track and a race scene together.
    /// </summary>
    static readonly TrackSetup[] tracks =
    {
        new TrackSetup { name = "Harbour Sprint", assetName = "Track1", body = "Red Paint", rims = "Silver Rims", blur = true, laps = 2, timeToBeat = 25 },
        new TrackSetup { name = "Night Rain", assetName = "Track2", body = "Blue Paint", rims = "Black Rims", headlights = true, rain = true, laps = 2, timeToBeat = 20 },
        new TrackSetup { name = "Snow Pass", assetName = "Track3", body = "White Paint", rims = "Gold Rims", headlights = true, snow = true, blur = true, laps = 3, timeToBeat = 30 },
    };

    public static void Register()
    {
        Player.AddScene("Menu", BuildMenu);
        foreach (TrackSetup t in tracks)
        {
            // The copy keeps each lambda bound to its own track when the lambda runs later, at
            // scene load.
            TrackSetup track = t;
            Player.AddScene(track.assetName, () => BuildRace(track));
        }
    }

    /// <summary>
    /// With a parent, SetParent keeps the local transform, so x, y and z are relative to that
    /// parent. Without one, they are the object's place in the scene.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Each GUI control gets its own GameObject. Passing visible false also hides every control
    /// below it, since dfControl.IsVisible checks each parent.
    /// </summary>
    static T Control<T>(string name, Transform parent, bool visible = true) where T : dfControl
    {
        T control = Make(name, parent).AddComponent<T>();
        control.IsVisible = visible;
        return control;
    }

    static dfLabel Label(string name, Transform parent, string text, bool visible = true)
    {
        dfLabel label = Control<dfLabel>(name, parent, visible);
        label.Text = text;
        return label;
    }

    static dfButton Button(string name, Transform parent, string text, Action onClick, bool visible = true)
    {
        dfButton button = Control<dfButton>(name, parent, visible);
        button.Text = text;
        // A null onClick leaves the Click event empty. MoreGames and NextLevel are built this way
        // and act through a component on their GameObject, which receives the OnClick message that
        // dfControl.Raise sends.
        if (onClick != null) button.Click += (control, args) => onClick();
        return button;
    }

    static dfCheckbox Checkbox(string name, Transform parent, string text, Action onClick)
    {
        dfCheckbox box = Control<dfCheckbox>(name, parent);
        box.Text = text;
        // DoClick flips IsChecked in OnClicked before it raises Click, so the handler already sees
        // the new checked state.
        box.Click += (control, args) => onClick();
        return box;
    }

    static Renderer Paint(GameObject go, string material)
    {
        Renderer r = go.AddComponent<Renderer>();
        // A null material leaves the renderer without one, and the host's screen listing prints it
        // as none. The presented body and rims start this way until Presentation.ChangePreset
        // gives them a track's materials.
        if (material != null) r.material = new Material(material);
        return r;
    }

    /// <summary>A button that clicks with a sound, through ButtonSound.</summary>
    static void Sounding(dfControl control)
    {
        control.gameObject.AddComponent<AudioSource>();
        ButtonSound sound = control.gameObject.AddComponent<ButtonSound>();
        // The sound hangs on Click, so it plays only for clicks the control takes: while it and
        // every parent are visible and enabled.
        control.Click += (c, args) => sound.Play();
    }

    static void BuildMenu()
    {
        GameObject cameraObject = Make("Main Camera", null, 0, 1, -10);
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<AntialiasingAsPostEffect>();
        cameraObject.AddComponent<Bloom>();

        AppController app = Make("AppController").AddComponent<AppController>();
        // AppController gets the GameServer folder beside the program as a file URL, with "tracks"
        // as the bundle folder name.
        app.assetBundleUrl = "file://" + Path.Combine(AppContext.BaseDirectory, "GameServer");
        app.bundleDir = "tracks";
        app.backgroundLoadingPriority = UnityEngine.ThreadPriority.Normal;
        app.tracks = new Track[tracks.Length];
        for (int i = 0; i < tracks.Length; i++)
        {
            // number counts from 1 while the array counts from 0: tracks[0], Harbour Sprint,
            // becomes number 1 with asset Track1, Red Paint body and Silver Rims.
            app.tracks[i] = new Track
            {
                name = tracks[i].name, number = i + 1, assetName = tracks[i].assetName,
                headlights = tracks[i].headlights, rain = tracks[i].rain, snow = tracks[i].snow, blur = tracks[i].blur,
                bodyMaterial = new Material(tracks[i].body), rimMaterial = new Material(tracks[i].rims)
            };
        }

        Make("Analytics").AddComponent<UnityAnalyticsIntegration>();
        Make("VersionNumber").AddComponent<VersionNumber>().ShowVersionDuringTheFirst20Seconds = true;
        AudioSource introMusic = Make("IntroMusic").AddComponent<AudioSource>();

        Transform ui = Control<dfPanel>("MenuUI", null).transform;

        dfPanel loadingPanel = Control<dfPanel>("LoadingPanel", ui);
        LoadLevelProgress progress = loadingPanel.gameObject.AddComponent<LoadLevelProgress>();
        progress.loadAllAtStart = false;
        progress.percentLabel = Label("Percent", loadingPanel.transform, "");
        progress.progressBar = Control<dfProgressBar>("ProgressBar", loadingPanel.transform);
        // LevelLoading hangs from the UI root rather than the loading panel, so hiding that panel
        // does not hide the label.
        progress.levelLoading = Label("LevelLoading", ui, "Loading track...", false);
        progress.introMusic = introMusic;

        // The main menu starts hidden, and only LoadLevelProgress holds a reference to it. Until
        // something shows it, a host click on a track panel reports that no visible, enabled
        // control was found.
        dfPanel mainMenu = Control<dfPanel>("MainMenu", ui, false);
        progress.mainMenu = mainMenu;
        for (int i = 1; i <= tracks.Length; i++)
        {
            // Each panel is named by its number, so the host command "click 2" picks the second
            // track. Its lock sprite starts hidden, and the panel clicks with a sound.
            dfPanel panel = Control<dfPanel>(i.ToString(), mainMenu.transform);
            Sounding(panel);
            TrackPanel trackPanel = panel.gameObject.AddComponent<TrackPanel>();
            trackPanel.lockPanel = Control<dfSprite>("Lock " + i, panel.transform, false);
            trackPanel.loadLevelProgress = progress;
            Label("Title " + i, panel.transform, tracks[i - 1].name);
        }

        dfButton moreGames = Button("MoreGames", mainMenu.transform, "More games", null);
        Sounding(moreGames);
        moreGames.gameObject.AddComponent<GoToUrlClick>().url = "687474703a2f2f67616d65732e6578616d706c652f6d6f72653f66726f6d3d7b307d";

        Label("Version", mainMenu.transform, "").gameObject.AddComponent<VersionTextUpdate>();

        // The debug panel starts hidden, so its two buttons take no clicks. The DebugPanel script
        // sits on the visible Logo sprite, so a click on Logo reaches it as an OnClick message.
        dfPanel debugPanel = Control<dfPanel>("DebugPanel", mainMenu.transform, false);
        DebugPanel debug = Control<dfSprite>("Logo", mainMenu.transform).gameObject.AddComponent<DebugPanel>();
        debug.debugPanel = debugPanel;
        Button("UnlockAll", debugPanel.transform, "Unlock all tracks", debug.UnlockAllTracks);
        Button("ResetSave", debugPanel.transform, "Reset save data", debug.ResetSaveGameData);

        dfPanel fadeIn = Control<dfPanel>("FadeIn", ui);
        // After Play, the tween takes the fade panel's Opacity from 1 down to 0 over its default
        // Length of one second.
        dfTweenFloat fade = fadeIn.gameObject.AddComponent<dfTweenFloat>();
        fade.Target = fadeIn;
        fade.StartValue = 1;
        fade.EndValue = 0;
        progress.fadeIn = fadeIn;
        progress.fadeInTween = fade;

        GameObject car = Make("PresentedCar", null, 0, 0, 0);
        Presentation presentation = car.AddComponent<Presentation>();
        presentation.carBody = Paint(Make("Presented Body", car.transform), null);
        presentation.wheelRims = new Renderer[4];
        string[] wheels = { "FL", "FR", "RL", "RR" };
        for (int i = 0; i < 4; i++)
        {
            presentation.wheelRims[i] = Paint(Make("Presented Rim " + wheels[i], car.transform), null);
        }
    }

    /// <summary>The place and heading of a point on the course, angle degrees round from the start.</summary>
    static void OnCourse(Transform t, float angle)
    {
        // The course is a circle with this angle as the yaw. At 0 degrees the point is (-20, 0, 0)
        // facing +z. At 90 degrees it is (0, 0, 20) facing +x. At -10 degrees it is about (-19.7,
        // 0, -3.5), facing along the same tangent.
        float a = angle * Mathf.Deg2Rad;
        t.position = new Vector3(-CourseRadius * (float)Math.Cos(a), 0, CourseRadius * (float)Math.Sin(a));
        t.rotation = Quaternion.Euler(0, angle, 0);
    }

    static BoxCollider Trigger(GameObject go, float width)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // The box is 8 high and 2 deep along the heading, and width sets its span across the
        // course.
        box.size = new Vector3(width, 8, 2);
        return box;
    }

    static void BuildRace(TrackSetup setup)
    {
        // The car, a little before the start gate, facing along the course.
        GameObject car = Make("Car");
        car.tag = "Player";
        // At -10 degrees the car starts about 3.5 units before gate 0, already facing along the
        // course.
        OnCourse(car.transform, -10);
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
        CarController carController = car.AddComponent<CarController>();
        CarControl carControl = car.AddComponent<CarControl>();
        carControl.turnRadius = CourseRadius;
        CarSound carSound = car.AddComponent<CarSound>();
        carController.car = carControl;
        carController.carBody = Paint(Make("Body", car.transform), null);
        carController.wheelRims = new Renderer[4];
        string[] wheels = { "FL", "FR", "RL", "RR" };
        for (int i = 0; i < 4; i++)
        {
            carController.wheelRims[i] = Paint(Make("Rim " + wheels[i], car.transform), null);
        }
        carController.rearLights = Make("RearLights", car.transform);
        Paint(carController.rearLights, "Rear Light");
        carController.frontLights = Make("FrontLights", car.transform);
        Paint(carController.frontLights, "Front Light");
        carController.headLights = Make("HeadLights", car.transform);
        Paint(carController.headLights, "Headlight Beam");
        carController.exhaustsNitro = Make("NitroExhaust", car.transform);
        Paint(carController.exhaustsNitro, "Nitro Flame");
        GameObject carAudio = Make("CarAudio", car.transform);
        Make("EngineSound", carAudio.transform).AddComponent<AudioSource>();
        Make("SkidSound", carAudio.transform).AddComponent<AudioSource>();

        // The camera rig: a pivot behind the car, the presentation path round it and the camera.
        Transform lookAt = Make("LookAt", car.transform, 0, 1, 2).transform;
        // The pivot rides 7 units behind and 2.5 above the car. The main camera sits at the
        // pivot's origin, so the pivot is the camera's driving spot.
        Transform pivot = Make("CameraPivot", car.transform, 0, 2.5f, -7).transform;
        GameObject cameraObject = Make("Main Camera", pivot);
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<AntialiasingAsPostEffect>();
        cameraObject.AddComponent<Bloom>();
        SuperCameraScript superCamera = cameraObject.AddComponent<SuperCameraScript>();
        superCamera.lookAtPoint = lookAt;
        superCamera.car = car.transform;
        superCamera.nitroFOV = 75;
        superCamera.shader = new Shader { name = "Radial Blur" };
        // These points are local to the pivot. The last one is the pivot itself, so the
        // presentation path ends where the camera drives from.
        superCamera.presPath = new[]
        {
            Make("PresentationStart", pivot, 6, 0, 16).transform,
            Make("PresentationSide", pivot, 9, 1, 7).transform,
            Make("PresentationBack", pivot, 4, 0.5f, -2).transform,
            Make("PresentationEnd", pivot).transform,
        };
        // Rain and snow effects are built for every track, whatever its rain and snow flags. Those
        // flags travel in the menu's Track entries instead.
        superCamera.rainEffects = Make("Rain", cameraObject.transform);
        Paint(superCamera.rainEffects, "Rain Particles");
        superCamera.snowEffects = Make("Snow", cameraObject.transform);
        Paint(superCamera.snowEffects, "Snow Particles");

        // The chase camera has no MainCamera tag and is not a child of the car. GameController
        // gets no reference to it.
        GameObject chaseCamera = Make("ChaseCamera");
        chaseCamera.AddComponent<Camera>();
        CameraScript chase = chaseCamera.AddComponent<CameraScript>();
        chase.followPoint = Make("ChaseFollow", car.transform, 0, 3, -8).transform;
        chase.lookAtPoint = lookAt;
        chase.nitroFOV = 75;

        // The course: gates on a circle of the car's turn radius, each with a trigger outside it
        // on either side.
        CheckpointsController checkpoints = Make("Checkpoints").AddComponent<CheckpointsController>();
        checkpoints.laps = setup.laps;
        checkpoints.timeToBeatLevel = setup.timeToBeat;
        checkpoints.checkpoints = new Checkpoint[CheckpointCount];
        checkpoints.checkpointsCount = CheckpointCount;
        // On a circle of radius 20, gates 45 degrees apart lie about 15.3 units apart. A car on
        // the course between two gates is at most about 7.8 units from the nearer one, within
        // RespawnController's default limit of 15.
        for (int i = 0; i < CheckpointCount; i++)
        {
            GameObject gate = Make("Checkpoint " + i, checkpoints.transform);
            // Gate i sits at i times 45 degrees. Gate 2, for example, is at (0, 0, 20) facing +x.
            OnCourse(gate.transform, i * 360f / CheckpointCount);
            Trigger(gate, 10);
            Checkpoint checkpoint = gate.AddComponent<Checkpoint>();
            checkpoint.checkpointNr = i;
            checkpoint.text = Make("Gate Label " + i, gate.transform, 0, 5, 0).AddComponent<TextMesh>();
            checkpoint.outsideTriggers = new OutsideCheckpointScript[2];
            for (int side = 0; side < 2; side++)
            {
                // The gate's box spans local x from -5 to 5, and each outside box, 8 wide at x = 9
                // or x = -9, spans 5 to 13 or -13 to -5. The three boxes meet edge to edge. Local
                // +x points toward the circle's centre, hence the "in" name for side 0.
                GameObject outside = Make("Outside " + i + (side == 0 ? " in" : " out"), gate.transform, side == 0 ? 9 : -9);
                Trigger(outside, 8);
                checkpoint.outsideTriggers[side] = outside.AddComponent<OutsideCheckpointScript>();
            }
            checkpoints.checkpoints[i] = checkpoint;
        }

        RespawnController respawn = Make("RespawnController").AddComponent<RespawnController>();
        GUIController gui = BuildRaceGUI();

        // GameController is built last and handed each part of the race built above.
        GameController game = Make("GameController").AddComponent<GameController>();
        game.checkpointsController = checkpoints;
        game.guiController = gui;
        game.carController = carController;
        game.carSound = carSound;
        game.cameraController = superCamera;
        game.respawnController = respawn;
        game.carAudioClipsParent = carAudio;
    }

    static GUIController BuildRaceGUI()
    {
        Transform ui = Control<dfPanel>("RaceUI", null).transform;
        // GUIController sits on the RaceUI root, which is the parent of every race control. Hiding
        // the root would therefore hide them all.
        GUIController gui = ui.gameObject.AddComponent<GUIController>();

        gui.speedLabel = Label("Speed", ui, "0");
        gui.gearLabel = Label("Gear", ui, "1");
        gui.nitroMeter = Control<dfRadialSprite>("NitroMeter", ui);
        gui.nitroMinAngle = 0.1f;
        gui.nitroMaxAngle = 0.9f;
        gui.pointerNeedle = Control<dfSprite>("Needle", ui);

        gui.checkpointLabel = Label("Checkpoint", ui, "");
        gui.raceLabel = Label("RaceTime", ui, "");
        gui.lapLabel = Label("LapTime", ui, "");
        gui.lapsLabel = Label("Laps", ui, "");

        gui.wrongWay = Label("WrongWay", ui, "WRONG WAY", false);
        gui.respawnDialog = Control<dfPanel>("RespawnDialog", ui, false);
        Label("RespawnHint", gui.respawnDialog.transform, "Stuck? Press R to get back on the track");
        gui.useNitroLabel = Label("UseNitro", ui, "Hold SHIFT for nitro", false);
        gui.timeToBeatLabel = Label("TimeToBeat", ui, "", false);

        // The pause button and the pause menu's Resume both call PauseSwitch. The pause menu
        // starts hidden, so its buttons and checkboxes take no clicks until it is shown.
        gui.pauseButton = Button("PauseButton", ui, "Pause", gui.PauseSwitch);
        gui.pauseMenu = Control<dfPanel>("PauseMenu", ui, false);
        Button("Resume", gui.pauseMenu.transform, "Resume", gui.PauseSwitch);
        Button("Retry", gui.pauseMenu.transform, "Retry", gui.Retry);
        Button("Menu", gui.pauseMenu.transform, "Menu", gui.GoToMenu);
        gui.hqCheckbox = Checkbox("HQ", gui.pauseMenu.transform, "High quality", gui.ToggleHQ);
        gui.soundCheckbox = Checkbox("Sound", gui.pauseMenu.transform, "Sound", gui.ToggleSound);
        gui.fullscreenCheckbox = Checkbox("Fullscreen", gui.pauseMenu.transform, "Fullscreen", gui.ToggleFullscreen);

        // The countdown panel and each of its four labels start hidden. Each label shows only
        // while both it and the panel are made visible.
        gui.countdownPanel = Control<dfPanel>("Countdown", ui, false);
        gui.count3 = Label("Count3", gui.countdownPanel.transform, "3", false);
        gui.count2 = Label("Count2", gui.countdownPanel.transform, "2", false);
        gui.count1 = Label("Count1", gui.countdownPanel.transform, "1", false);
        gui.count0 = Label("Count0", gui.countdownPanel.transform, "GO!", false);

        gui.raceFinishLabel = Label("RaceFinish", ui, "FINISH", false);
        gui.raceFinishWindow = Control<dfPanel>("FinishWindow", ui, false);
        Transform window = gui.raceFinishWindow.transform;
        gui.raceFinishTimeLabel = Label("FinishTime", window, "");
        gui.unlockedLabel = Label("Unlocked", window, "Next track unlocked!", false);
        gui.lockedLabel = Label("Locked", window, "", false);
        // NextLevel has no Click handler. Its LoadNextLevelButton component acts on the OnClick
        // message, and only while the finish window is shown.
        gui.nextLevelButton = Button("NextLevel", window, "Next track", null);
        gui.nextLevelButton.gameObject.AddComponent<LoadNextLevelButton>();
        Button("RetryFinish", window, "Retry", gui.Retry);
        Button("MenuFinish", window, "Menu", gui.GoToMenu);
        return gui;
    }
}
