using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class CheckpointsController : MonoBehaviour
{
    [Header("Checkpoints settings")]
    public Checkpoint[] checkpoints;
    public int checkpointsCount;
    public int lap;
    public int laps;
    public bool raceFinished;
    private float startTime;
    private float lapStartTime;
    private float lastLapTime;
    private float endTime;
    public int checkpointNr = -1;
    public float timePenalty = 10;
    public float timeToBeatLevel = 200;

    public int CheckpointNr
    {
        get
        {
            if (this.raceFinished)
            {
                return this.checkpointsCount;
            }
            return this.checkpointNr;
        }
    }

    public int CheckpointsCount
    {
        get { return this.checkpointsCount; }
    }

    public int Lap
    {
        get { return this.lap > laps ? this.laps : this.lap; }
    }

    public float LastLapTime
    {
        get
        {
            return this.lastLapTime;
        }
    }

    public float CurrentLapTime
    {
        get
        {
            if (this.lapStartTime == 0)
            {
                return 0;
            }
            else if ( this.raceFinished )
            {
                return this.lastLapTime;
            }
            else
            {
                return Time.time - this.lapStartTime;
            }
        }
    }

    public float CurrentTime
    {
        get
        {
            if (this.startTime == 0)
            {
                return 0;
            }
            else if (this.raceFinished)
            {
                return this.endTime;
            }
            else
            {
                return Time.time - this.startTime;
            }
        }
    }

    public float EndTime
    {
        get
        {
            return this.endTime;
        }
    }

    private void Awake()
    {
        this.checkpointsCount = this.checkpoints.Length;
        foreach ( Checkpoint c in this.checkpoints )
        {
            c.CheckpointReached += this.Checkpoint;
        }
    }

    public void StartRace()
    {
        this.Checkpoint(0, true);
    }

    public void RestartRace()
    {
        this.startTime = 0;
        this.lapStartTime = 0;
        this.lastLapTime = 0;
        this.endTime = 0;
        this.lap = 0;
        this.checkpointNr = -1;
        this.raceFinished = false;
    }

    public delegate void OnCheckpointReached(int checkpointNr, bool inside, float trackTime, float lapTime);
    public event OnCheckpointReached CheckpointReached;

    public delegate void OnLapEnd(int endedLap, bool inside, float trackTime, float lastLapTime);
    public event OnLapEnd LapEnd;

    public delegate void OnTrackEnd(float trackTime, float lastLapTime);
    public event OnTrackEnd TrackEnd;

	private void Checkpoint(int nr, bool inside)
    {
        if (nr >= this.checkpointsCount)
		{
			throw new ArgumentOutOfRangeException("Checkpoint number >= checkpoints count");
		}

		if (nr == 0)
        {
            if (this.checkpointNr == this.checkpointsCount - 1)
			{
                if (!inside)
                {
                    AddPenalty();
                }

                this.lastLapTime = Time.time - this.lapStartTime;
                this.lapStartTime = Time.time;
				this.checkpointNr = 0;
				this.lap++;
				if ( this.lap > this.laps )
				{
                    this.raceFinished = true;
                    this.endTime = Time.time - this.startTime;

                    if ( this.raceWon )
                    {
                        AppController.Instance.UnlockTrack(AppController.Instance.loadedLevel + 1);
                    }

                    if (this.TrackEnd != null)
                    {
                        this.TrackEnd(this.endTime, this.lastLapTime);
                    }
				}
				else
				{
					if (this.LapEnd != null)
					{
						this.LapEnd(this.lap - 1, inside, this.CurrentTime, this.lastLapTime);
					}
				}
			}
            else if (this.checkpointNr == -1 && nr == 0)
			{
                this.startTime = Time.time;
                this.lapStartTime = Time.time;
                if (!inside)
                {
                    AddPenalty();
                    UnityAnalytics.CustomEvent("Penalty", new Dictionary<string, object>
                    { 
                        { "URL", Application.absoluteURL },
                        { "Version", Version.Instance },
                        { "Level", AppController.Instance.CurrentTrack.name },
                        { "Checkpoint", this.checkpointNr }
                    });
                }
#if DEBUG_LOG
                D.Log("START!");
#endif
                this.checkpointNr = 0;
                this.lap++;
			}
        }
        else if (nr == this.checkpointNr + 1)
        {
            this.checkpointNr++;

            if (this.CheckpointReached != null)
			{
				this.CheckpointReached(this.checkpointNr, inside, this.CurrentTime, this.CurrentLapTime);
			}

            if (!inside)
            {
                AddPenalty();
                UnityAnalytics.CustomEvent("Penalty", new Dictionary<string, object>
                    { 
                        { "URL", Application.absoluteURL },
                        { "Version", Version.Instance },
                        { "Level", AppController.Instance.CurrentTrack.name },
                        { "Checkpoint", this.checkpointNr }
                    });
            }
        }
	}

    private void AddPenalty()
    {
        this.lapStartTime -= timePenalty;
        this.startTime -= timePenalty;
    }

    public bool raceWon
    {
        get
        {
            return this.raceFinished && this.endTime < this.timeToBeatLevel;
        }
    }
}
