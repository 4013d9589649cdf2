using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One short test for each job, driven through the example's scenes and commands.</summary>
public class JobTests
{
    [Fact]
    public void StartReachesTheMenuWithTheUnlockedTracksLoaded()
    {
        using (var s = new Session())
        {
            // No wait has run yet, so the loading panel has to be showing.
            Assert.Contains("panel LoadingPanel", s.Screen());
            // The last track's bundle is not on the server, so its background download fails.
            Track missing = AppController.Instance.tracks[2];
            missing.assetName = "NoSuchTrack";
            s.Do("wait 0.1");
            Assert.Contains("panel MainMenu", s.Screen());
            Assert.NotNull(AppController.Instance.tracks[0].bundle);
            Assert.True(AppController.Instance.tracks[0].isReady);
            // A full second gives the background downloads time to reach the last track. A WWW
            // fetches in its constructor, so the failure is logged in the same frame that makes
            // the request.
            s.Do("wait 1");
            // The phrase is matched exactly as the game prints it, spelling included.
            Assert.Contains("NoSuchTrack - error occured", s.Output);
            Assert.True(missing.error);
            Assert.False(missing.isReady);
            Assert.False(AppController.Instance.backgroundDownloadRunning);
        }
    }

    [Fact]
    public void StartOnABlockedPageOpensTheHiddenAddressAndQuits()
    {
        using (var s = new Session("http://free-arcade-mirror.example/games/race.html"))
        {
            s.Do("wait 0.1");
            Assert.True(s.Host.HasQuit);
            Assert.Contains("Analytics: PirateWarning", s.Output);
            // Exactly one OpenURL line is allowed. Player.Frame returns at once after Quit has set
            // HasQuit, so no later frame can open the address again.
            Assert.Single(s.Output.Split('\n'), line => line.StartsWith("OpenURL: http"));
            Assert.DoesNotContain("panel MainMenu", s.Output);
        }
    }

    [Fact]
    public void ALockedTrackTakesNoClickAndAnUnlockedOneLoadsItsRace()
    {
        using (var s = new Session())
        {
            // The wait after a click is needed because Application.LoadLevel only sets a pending
            // level, and Player loads it at the end of a frame.
            s.Do("wait 0.1", "click 2", "wait 0.1");
            Assert.Contains("2: no visible, enabled control to click", s.Output);
            Assert.Equal(0, Player.LoadedLevel);
            s.Do("click 1", "wait 0.1");
            Assert.Equal(1, Player.LoadedLevel);
            // 0/8 shows that the race has eight gates and none passed yet.
            Assert.Contains("label Checkpoint \"0/8\"", s.Screen());
        }
    }

    /// <summary>
    /// A track whose bundle is not ready loads by way of the menu scene. LoadLevelOnStart holds the
    /// wanted level until the bundle is in; then that level loads and the field goes back to -1.
    /// </summary>
    [Fact]
    public void ATrackStillDownloadingComesThroughTheMenuSceneAndThenLoads()
    {
        using (var s = new Session())
        {
            s.Do("wait 0.1");
            Track second = AppController.Instance.tracks[1];
            // These three lines make track 2 look unlocked but not downloaded, whatever the
            // start-up downloads had done.
            second.unlocked = true;
            second.isReady = false;
            second.bundle = null;
            AppController.Instance.LoadLevelAsync(2);
            // After one 0.02 s frame, level 0 is still loaded and level 2 is only remembered.
            s.Do("wait 0.02");
            Assert.Equal(0, Player.LoadedLevel);
            Assert.Equal(2, AppController.Instance.LoadLevelOnStart);
            s.Do("wait 0.1");
            Assert.Equal(2, Player.LoadedLevel);
            Assert.Equal(-1, AppController.Instance.LoadLevelOnStart);
            Assert.True(second.isReady);
            Assert.Same(second, AppController.Instance.CurrentTrack);
            // Blue Paint is the second track's body, so the scene was built for this track.
            Assert.Contains("renderer Body: Blue Paint", s.Screen());
        }
    }

    [Fact]
    public void TheDebugPanelNeedsShiftAndDThenUnlocksAllAndResetsTheSave()
    {
        using (var s = new Session())
        {
            // Without the keys held, a Logo click leaves the debug panel closed.
            s.Do("wait 0.1", "click Logo");
            Assert.DoesNotContain("panel DebugPanel", s.Screen());
            // Input.Press adds the key to the held set, so GetKey sees LeftShift and D at the
            // moment of the Logo click.
            s.Do("down LeftShift", "down D", "click Logo", "up D", "up LeftShift", "click UnlockAll");
            string screen = s.Screen();
            Assert.Contains("panel DebugPanel", screen);
            // The trailing newline matches an enabled panel 3, not the text "panel 3 (disabled)".
            Assert.Contains("panel 3\n", screen);
            Assert.Contains("Snow Pass.locked\tTrue", File.ReadAllText(s.SaveFile));

            // Hovering track 3 presents its car in the menu with that track's white body and gold
            // rims.
            s.Do("hover 3");
            Assert.Contains("renderer Presented Body: White Paint", s.Screen());
            Assert.Contains("renderer Presented Rim FL: Gold Rims", s.Screen());

            s.Do("click ResetSave");
            Assert.Contains("panel 3 (disabled)", s.Screen());
            Assert.Contains("Snow Pass.locked\tFalse", File.ReadAllText(s.SaveFile));
        }
    }

    [Fact]
    public void TheMenuShowsTheVersionAndTheMoreGamesLinkCarriesThePage()
    {
        using (var s = new Session())
        {
            s.Do("wait 0.1", "click MoreGames");
            // The version label must have three dotted numbers.
            Assert.Matches("label Version \"ver \\d+\\.\\d+\\.\\d+\"", s.Screen());
            string open = s.Output.Split('\n').Single(line => line.StartsWith("OpenURL: "));
            // The opened link carries the host page's address, here Host.DefaultUrl.
            Assert.Contains(Host.DefaultUrl, open);
        }
    }

    [Fact]
    public void SettingsTakeEffectAndQualityAndSoundComeBackAfterARestart()
    {
        // s is reassigned by Restart, so only the session that Restart returns goes in a using
        // block.
        var s = new Session();
        s.Race(1).Do("click PauseButton", "click HQ", "click Sound", "click Fullscreen");
        // Turning HQ off drops the quality level to 0 and disables antialiasing and bloom. Turning
        // sound off sets the listener volume to 0.
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.False(Camera.main.GetComponent<AntialiasingAsPostEffect>().enabled);
        Assert.False(Camera.main.GetComponent<Bloom>().enabled);
        Assert.Equal(0, AudioListener.volume);
        Assert.True(Screen.fullScreen);

        using (s = s.Restart())
        {
            s.Do("wait 0.1");
            Assert.False(AppController.Instance.HighQuality);
            Assert.False(AppController.Instance.SoundsEnabled);
            // After the restart, quality and sound come back off and the listener is paused.
            // Fullscreen is not checked again.
            Assert.True(AudioListener.pause);
        }
    }

    /// <summary>
    /// Track 1 won in time unlocks and enables the next track, while track 2 driven too slowly
    /// leaves it locked. The waits are tuned to where the car is at each check. With CarControl's
    /// 30 m/s limit and its 20 m turn radius at full steer, changing either value moves those
    /// checkpoints in time.
    /// </summary>
    [Fact]
    public void AWonRaceUnlocksAndOpensTheNextTrackAndALostOneKeepsItLocked()
    {
        var s = new Session();
        // 1.1 s after the click, the countdown shows 3, and no shader warning was printed while
        // the scene loaded.
        s.Do("wait 0.1", "click 1", "wait 1.1");
        Assert.Contains("label Count3 \"3\"", s.Screen());
        Assert.DoesNotContain("shader missing!", s.Output);
        // The camera flies the presentation path round the car, to its place behind it.
        Assert.True(Camera.main.transform.localPosition.magnitude > 10);
        s.Do("wait 3");
        // Three seconds on, the camera has settled within half a metre of its parent's origin.
        Assert.True(Camera.main.transform.localPosition.magnitude < 0.5f);
        // Held keys stay down across waits until an up command releases them, so the car keeps
        // turning right under throttle.
        s.Do("down RightArrow", "down UpArrow", "wait 5");
        Assert.Contains("label Checkpoint \"5/8\"", s.Screen());
        s.Do("wait 3");
        Assert.Contains("label Laps \"2/2\"", s.Screen());
        s.Do("wait 8");
        string finish = s.Screen();
        // The finish time has to be between 10 and 19 seconds, shown as minutes, seconds and
        // hundredths.
        Assert.Matches("label FinishTime \"Time: 00:1\\d:\\d\\d\"", finish);
        Assert.Contains("label Unlocked", finish);
        Assert.DoesNotContain("button PauseButton", finish);
        Assert.DoesNotContain("button NextLevel \"Next track\" (disabled)", finish);
        Assert.Contains("Night Rain.locked\tTrue", File.ReadAllText(s.SaveFile));

        // The keys are released before NextLevel is clicked. Level 2 is loaded 4.1 seconds later.
        s.Do("up RightArrow", "up UpArrow", "click NextLevel", "wait 4.1");
        Assert.Equal(2, Player.LoadedLevel);
        // The ten seconds idle before driving push the time past 20.00, so the next track stays
        // locked.
        s.Do("wait 10", "down RightArrow", "down UpArrow", "wait 17");
        finish = s.Screen();
        Assert.Contains("label Locked \"Beat 20.00 to unlock next level\"", finish);
        Assert.Contains("button NextLevel \"Next track\" (disabled)", finish);

        // Retry resets the laps to 0/2 in the same scene. Menu returns to level 0 with track 1's
        // button enabled, as the trailing newline requires.
        s.Do("click RetryFinish", "wait 0.1");
        Assert.Contains("label Laps \"0/2\"", s.Screen());
        s.Do("click PauseButton", "click Menu", "wait 0.1");
        Assert.Equal(0, Player.LoadedLevel);
        Assert.Contains("panel 1\n", s.Screen());
        using (s = s.Restart())
        {
            // The track played last is the one the menu's car shows after a restart.
            Assert.Contains("renderer Presented Body: Blue Paint", s.Do("wait 0.1").Screen());
        }
    }

    /// <summary>
    /// Holding LeftShift with UpArrow burns nitro and speeds the car well beyond an unboosted one.
    /// A gate passed inside refills the tank, and one passed outside does not.
    /// </summary>
    [Fact]
    public void NitroDrainsTheTankBoostsTheCarAndCheckpointsRefillIt()
    {
        using (var s = new Session())
        {
            s.Race(1).Do("down UpArrow", "down LeftShift", "wait 1");
            CarController car = Singleton<GameController>.Instance.carController;
            float boosted = car.CarSpeedKMH;
            Assert.Equal(80, car.nitro.tankAmount, 0);
            string screen = s.Screen();
            // The meter maps the tank fraction onto 0.1 to 0.9, so 80 of 100 reads 0.1 + 0.8 × 0.8
            // = 0.74.
            Assert.Contains("radialsprite NitroMeter 0.74", screen);
            Assert.Contains("renderer NitroExhaust", screen);
            Assert.Contains("label UseNitro", screen);

            // Straight on, the car passes gate 1 outside, which refills nothing.
            s.Do("wait 2");
            // 0.42 is a tank of 40. It drained 20 a second, the same rate as in the first second.
            Assert.Contains("radialsprite NitroMeter 0.42", s.Screen());
            Assert.DoesNotContain("label UseNitro", s.Screen());

            s.Do("up LeftShift", "up UpArrow", "down R", "wait 1", "up R", "down RightArrow", "down UpArrow", "wait 2.5");
            Assert.Contains("label Checkpoint \"2/8\"", s.Screen());
            Assert.Equal(50, car.nitro.tankAmount, 0);

            using (var plain = new Session())
            {
                plain.Race(1).Do("down UpArrow", "wait 1");
                // A separate session with throttle only gives the unboosted speed, and the boosted
                // car has to exceed it by half again. CarControl's limit grows in proportion to
                // motor input, and a used nitro doubles that input.
                Assert.True(boosted > Singleton<GameController>.Instance.carController.CarSpeedKMH * 1.5f);
            }
        }
    }

    [Fact]
    public void EscapePausesTimeAndSoundShowsTheSettingsAndResumes()
    {
        using (var s = new Session())
        {
            // Escape is released after the wait because Input.Press records a new press only for a
            // key that is not already held.
            s.Race(1).Do("down Escape", "wait 0.1", "up Escape");
            string paused = s.Screen();
            Assert.Equal(0, Time.timeScale);
            Assert.Contains("panel PauseMenu", paused);
            Assert.Contains("checkbox HQ [x] High quality", paused);
            Assert.Contains("checkbox Sound [x] Sound", paused);
            Assert.DoesNotContain("Name=Fullscreen", s.Output);
            AudioSource engine = Player.Find("EngineSound").GetComponent<AudioSource>();
            Assert.True(engine.mute);
            float raceTime = Singleton<GameController>.Instance.checkpointsController.CurrentTime;
            s.Do("wait 1");
            // At time scale 0, Player.Frame adds a zero deltaTime to Time.time, so the race clock
            // must not move during a second of waiting.
            Assert.Equal(raceTime, Singleton<GameController>.Instance.checkpointsController.CurrentTime);

            s.Do("down Escape", "wait 0.1");
            Assert.Equal(1, Time.timeScale);
            Assert.False(engine.mute);
            Assert.DoesNotContain("panel PauseMenu", s.Screen());
        }
    }

    /// <summary>
    /// Six and a half idle seconds bring up the respawn dialog. Reversing shows the wrong-way
    /// label, R returns the car above gate 0, and a car that has driven off the course is put back
    /// at the last gate it crossed.
    /// </summary>
    [Fact]
    public void TheCarComesBackOnRTheWatchdogAndOffTheCourseAndWrongWayShows()
    {
        using (var s = new Session())
        {
            s.Race(1).Do("wait 6.5");
            Assert.Contains("panel RespawnDialog", s.Screen());

            Transform car = Player.Find("Car").transform;
            Transform start = Player.Find("Checkpoint 0").transform;
            s.Do("down DownArrow", "wait 1");
            Assert.Contains("label WrongWay", s.Screen());
            Assert.DoesNotContain("panel RespawnDialog", s.Screen());
            s.Do("up DownArrow", "down R", "wait 0.6", "up R");
            // The check uses exact equality, so a respawn places the car at the gate's position
            // raised 2 m, with nothing else added.
            Assert.Equal(start.position + new Vector3(0, 2, 0), car.position);

            s.Do("down UpArrow", "wait 1.5");
            Assert.DoesNotContain("label WrongWay", s.Screen());
            s.Do("wait 1.5");
            Transform camera = Camera.main.transform;
            Vector3 stopped = camera.position;
            s.Do("wait 0.4");
            // The camera holds still for 0.4 s here even though the throttle is still held.
            Assert.Equal(stopped, camera.position);
            // Straight on from gate 0 the car crosses gate 1 before it leaves the course.
            s.Do("up UpArrow", "wait 1");
            // The car is back at gate 1, the last one it crossed, 2 m up.
            Assert.Equal(Player.Find("Checkpoint 1").transform.position + new Vector3(0, 2, 0), car.position);
        }
    }

    [Fact]
    public void HeadlightsWeatherBloomAndCarMaterialsFollowTheTrack()
    {
        using (var s = new Session())
        {
            s.Race(1);
            string first = s.Screen();
            Assert.Contains("renderer Body: Red Paint", first);
            Assert.DoesNotContain("HeadLights", first);
            Assert.DoesNotContain("Rain", first);
            Assert.True(Camera.main.GetComponent<Bloom>().enabled);

            // UnlockAll is called directly so that Race(3) can reach the third track, which starts
            // locked.
            AppController.Instance.UnlockAll();
            s.Do("click PauseButton", "click Menu", "wait 0.1").Race(3);
            string third = s.Screen();
            Assert.Contains("renderer Body: White Paint", third);
            Assert.Contains("renderer Rim RR: Gold Rims", third);
            Assert.Contains("renderer HeadLights: Headlight Beam", third);
            Assert.Contains("renderer Snow: Snow Particles", third);
            Assert.DoesNotContain("renderer Rain", third);
            Assert.True(Camera.main.GetComponent<Bloom>().enabled);

            s.Do("click PauseButton", "click Menu", "wait 0.1").Race(2);
            Assert.Contains("renderer Rain: Rain Particles", s.Screen());
            Assert.False(Camera.main.GetComponent<Bloom>().enabled);
        }
    }
}
