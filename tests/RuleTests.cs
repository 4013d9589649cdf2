/*
 * Checks the game's rules one at a time through its own classes instead of playing the menus.
 * Enter moves the car onto a named trigger and runs a single frame, so a test can pass gates in
 * any order and read the counters straight after. The other tests call helpers directly or set
 * fields and read back the result. Static settings that a test changes are restored in finally so
 * that later tests see them unchanged.
 */
using System;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on, each group through the game's own classes.</summary>
public class RuleTests
{
    /// <summary>Puts the car into the named trigger and runs a frame, as if it drove in.</summary>
    static void Enter(Session s, string trigger)
    {
        Transform car = Player.Find("Car").transform;
        car.position = Player.Find(trigger).transform.position;
        // A 0.02 s wait is one frame at time scale 1, which is enough for the trigger to see the
        // car at its new place.
        s.Do("wait 0.02");
    }

    [Fact]
    public void CheckpointsCountInOrderPenaliseAnOutsidePassEndLapsAndFinish()
    {
        using (var s = new Session())
        {
            s.Race(1);
            CheckpointsController checkpoints = Singleton<GameController>.Instance.checkpointsController;

            // Gate 2 before gate 1 is ignored, so the count stays at 0.
            Enter(s, "Checkpoint 2");
            Assert.Equal(0, checkpoints.CheckpointNr);
            Enter(s, "Checkpoint 1");
            Enter(s, "Checkpoint 2");
            Assert.Equal(2, checkpoints.CheckpointNr);

            float before = checkpoints.CurrentTime;
            Enter(s, "Outside 3 out");
            Assert.Equal(3, checkpoints.CheckpointNr);
            // The outside pass adds a 10 s penalty on top of the 0.02 s frame that Enter runs.
            Assert.Equal(before + 10.02f, checkpoints.CurrentTime, 3);

            for (int i = 4; i < 8; i++) Enter(s, "Checkpoint " + i);
            CarController.Nitro nitro = Singleton<GameController>.Instance.carController.nitro;
            nitro.tankAmount = 0;
            Enter(s, "Checkpoint 0");
            // The tank is emptied first so that the refill to 50 at gate 0 shows on its own.
            Assert.Equal(50, nitro.tankAmount);
            // Gate 0 after gates 1 to 7 starts lap 2 of 2; the race finishes only when that lap is
            // done too.
            Assert.Equal(2, checkpoints.Lap);
            Assert.Contains("label Laps \"2/2\"", s.Screen());
            Assert.False(checkpoints.raceFinished);

            for (int i = 1; i < 8; i++) Enter(s, "Checkpoint " + i);
            Enter(s, "Checkpoint 0");
            Assert.True(checkpoints.raceFinished);
            // After the finish, the count reads 8, one past the last gate index.
            Assert.Equal(8, checkpoints.CheckpointNr);
            Assert.True(checkpoints.raceWon);
            Assert.True(AppController.Instance.tracks[1].unlocked);
            checkpoints.timeToBeatLevel = checkpoints.EndTime;
            // raceWon is computed on reading. With the time to beat equal to the end time it is
            // false, so a win needs a strictly lower time.
            Assert.False(checkpoints.raceWon);

            // A restarted race runs again, and a start through gate 0's outside keeps its penalty.
            checkpoints.RestartRace();
            // A restart sets the count to -1, before gate 0.
            Assert.Equal(-1, checkpoints.CheckpointNr);
            Enter(s, "Outside 0 out");
            // The clock reads 10 to three places: the penalty without the frame's 0.02 s.
            Assert.Equal(10, checkpoints.CurrentTime, 3);
        }
    }

    /// <summary>
    /// A second Respawn call made while one waits is ignored. The car stays put after 0.3 s
    /// although the second call asked for 0.1 s, reaches gate 1 after the first call's 0.5 s, and
    /// OnBackOnTrack fires once.
    /// </summary>
    [Fact]
    public void ARespawnRequestedWhileOneWaitsIsDropped()
    {
        using (var s = new Session())
        {
            s.Race(1);
            GameController game = Singleton<GameController>.Instance;
            int back = 0;
            game.respawnController.OnBackOnTrack += () => back++;
            Enter(s, "Checkpoint 1");
            // The car is moved away so that its return to gate 1 can be seen.
            game.carController.transform.position = new Vector3(0, 0, 0);
            game.respawnController.Respawn(0.5f);
            game.respawnController.Respawn(0.1f);
            s.Do("wait 0.3");
            Assert.Equal(new Vector3(0, 0, 0), game.carController.transform.position);
            s.Do("wait 0.3");
            Assert.Equal(Player.Find("Checkpoint 1").transform.position + new Vector3(0, 2, 0), game.carController.transform.position);
            Assert.Equal(1, back);
        }
    }

    [Fact]
    public void ABlockedSiteMatchesAsASubstringAndAFailedDownloadCountsAsBlocked()
    {
        ExternalLinkChecker.SiteSettings saved = ExternalLinkChecker.Settings;
        try
        {
            ExternalLinkChecker.Settings = null;
            Assert.Throws<InvalidOperationException>(() => ExternalLinkChecker.IsBlocked("http://any.example/"));

            ExternalLinkChecker.Settings = new ExternalLinkChecker.SiteSettings { BlockedURLS = new[] { "bad.example" } };
            Assert.True(ExternalLinkChecker.IsBlocked("http://www.bad.example/game"));
            Assert.False(ExternalLinkChecker.IsBlocked("http://good.example/game"));

            using (var s = new Session())
            {
                s.Do("wait 0.1");
                bool completed = false;
                ExternalLinkChecker.Settings = null;
                // WWW's constructor fails to read the file and sets error before any frame. After
                // that the callback is never run, and every URL counts as blocked.
                ExternalLinkChecker.DownloadBlackList(AppController.Instance, "file:///no/such/list.json", () => completed = true);
                s.Do("wait 0.1");
                Assert.False(completed);
                Assert.True(ExternalLinkChecker.IsBlocked("http://good.example/game"));
            }
        }
        finally
        {
            // errorDownloading and Settings are static, so both are put back for the tests that
            // follow.
            ExternalLinkChecker.errorDownloading = false;
            ExternalLinkChecker.Settings = saved;
        }
    }

    [Fact]
    public void FromHexDropsDashesAndAnOddLastDigit()
    {
        string text = "http://x.example/?p={0}";
        string hex = Convert.ToHexString(Encoding.ASCII.GetBytes(text));
        // The text is encoded to hex, then a dash is added after two bytes and a lone digit at the
        // end. FromHex must skip both and return the original text.
        Assert.Equal(text, AppController.FromHex(hex.Substring(0, 4) + "-" + hex.Substring(4) + "7"));
    }

    [Fact]
    public void RacingTimeDropsHoursAndRoundsHundredths()
    {
        // 2 h 1 min 5.996 s: the hours are dropped and 5.996 rounds to 6.00, giving 01:06:00.
        Assert.Equal("01:06:00", new TimeSpan(0, 2, 1, 5, 996).GetRacingTime());
    }

    /// <summary>
    /// A one-second watchdog fed while paused has not starved 0.1 s after unpausing, despite the 3
    /// s pause. 1.5 s later it starves once, stays starving without firing again, and a feed clears
    /// it.
    /// </summary>
    [Fact]
    public void AWatchdogDoesNotCountAPauseAndStarvesOnce()
    {
        using (var s = new Session())
        {
            int starved = 0;
            var dog = new Watchdog(1f, () => starved++, null, AppController.Instance);
            s.Do("wait 0.5");
            dog.SetPaused(true);
            dog.Feed();
            s.Do("wait 3");
            dog.SetPaused(false);
            s.Do("wait 0.1");
            Assert.Equal(0, starved);
            s.Do("wait 1.5");
            Assert.Equal(1, starved);
            Assert.True(dog.Starving);
            s.Do("wait 2");
            Assert.Equal(1, starved);
            dog.Feed();
            s.Do("wait 1");
            Assert.False(dog.Starving);
        }
    }

    [Fact]
    public void NitroIsClampedAndNeedsAFramesFuel()
    {
        using (var s = new Session())
        {
            // One frame runs first so that Time.deltaTime is 0.02, which UseNitroDeltaTime depends
            // on; Player.Reset leaves it at 0.
            s.Do("wait 0.02");
            var nitro = new CarController.Nitro();
            nitro.AddNitro(50);
            // The tank is capped at 100.
            Assert.Equal(100, nitro.tankAmount);
            nitro.AddNitroPerc(-2);
            // A percentage of -2 would go below empty, but the tank stops at 0.
            Assert.Equal(0, nitro.tankAmount);

            float input = 1;
            nitro.tankAmount = 0.39f;
            // 0.39 is less than one frame's use of 0.4, so nothing is burned and the input stays
            // at 1.
            Assert.False(nitro.UseNitroDeltaTime(ref input));
            Assert.Equal(1, input);
            nitro.tankAmount = 0.41f;
            Assert.True(nitro.UseNitroDeltaTime(ref input));
            // 0.41 covers a frame, so the input doubles to 2 and 0.4 is taken, leaving 0.01. 0.4
            // per 0.02 s frame is 20 a second.
            Assert.Equal(2, input);
            Assert.Equal(0.01f, nitro.tankAmount, 4);
        }
    }

    [Fact]
    public void TheNitroMeterMapsTheTankOntoItsRange()
    {
        using (var s = new Session())
        {
            s.Race(1);
            GUIController gui = Singleton<GameController>.Instance.guiController;
            // The fill is 0.1 + 0.8 × the tank fraction clamped to 0 to 1: -0.5 gives 0.1, 1.5
            // gives 0.9 and 0.25 gives 0.3.
            gui.SetNitroMeter(-0.5f);
            Assert.Equal(0.1f, gui.nitroMeter.FillAmount);
            gui.SetNitroMeter(1.5f);
            Assert.Equal(0.9f, gui.nitroMeter.FillAmount);
            gui.SetNitroMeter(0.25f);
            Assert.Equal(0.3f, gui.nitroMeter.FillAmount, 5);
        }
    }

    /// <summary>
    /// Level n corresponds to tracks[n - 1]. UnlockTrack(3) unlocks tracks[2], UnlockTrack(4)
    /// changes nothing, and in level 3, the last, NextLevel is null. In the menu, NextLevel is
    /// tracks[0].
    /// </summary>
    [Fact]
    public void NextLevelAndUnlockTrackStopAtTheFirstAndLastTrack()
    {
        using (var s = new Session())
        {
            s.Do("wait 0.1");
            AppController app = AppController.Instance;
            Assert.Same(app.tracks[0], app.NextLevel);
            app.UnlockTrack(1);
            app.UnlockTrack(4);
            Assert.False(app.tracks[1].unlocked || app.tracks[2].unlocked);
            app.UnlockTrack(3);
            Assert.True(app.tracks[2].unlocked);

            app.LoadLevel(1);
            s.Do("wait 0.02");
            Assert.Same(app.tracks[1], app.NextLevel);
            app.LoadLevel(3);
            s.Do("wait 0.02");
            Assert.Equal(3, Player.LoadedLevel);
            Assert.Null(app.NextLevel);
        }
    }
}
