/*
 * Calls starved once after Feed has gone unused for timeToStarve seconds, and calls nourished
 * while feeds keep arriving, using a coroutine on the given MonoBehaviour. Each Eat loop carries a
 * run number and exits once that number no longer matches eatRun or Stop is called. Pausing
 * freezes the time counted since the last feed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Watchdog
{
    private Action starved;
    private Action nourished;
    private bool starving;
    private float lastFeed;
    private MonoBehaviour coroutineStarter;
    private float pauseOffset;
    private bool isPaused;
	public float timeToStarve = 3.0f;
	private bool isStopped = true;
	private int eatRun;

	public Watchdog(float timeToStarve, Action starvedAction, Action nourishedAction, MonoBehaviour coroutineStarter, bool autoStart = true )
	{
		this.timeToStarve = timeToStarve;
		this.starved = starvedAction;
		this.nourished = nourishedAction;
		this.coroutineStarter = coroutineStarter;
		// The autostarted loop runs as run 0, and it is retired when Start increments eatRun.
		if ( autoStart ) { isStopped = false; coroutineStarter.StartCoroutine( Eat(eatRun) ); }
	}

	public bool Starving
	{
	    get { return starving; }
	}

    public void Stop() { this.isStopped = true; }
    /// <summary>
    /// Calling Start while an earlier loop still runs or waits ends that loop at its next check,
    /// so one Eat loop runs.
    /// </summary>
    public void Start() { this.isStopped = false; coroutineStarter.StartCoroutine(Eat(++eatRun)); }

    public void SetPaused(bool pause)
    {
        // Pausing saves the time elapsed since the last feed, and resuming rebuilds lastFeed from
        // it. For example, fed at 10, paused at 12 and resumed at 20 gives lastFeed 18.
        if (!isPaused && pause)
        {
            this.pauseOffset = Time.time - this.lastFeed;
        }
        else if (isPaused && !pause)
        {
            this.lastFeed = Time.time - this.pauseOffset;
        }
        this.isPaused = pause;
    }
	public void Feed()
    {
        if (!isPaused && !isStopped)
        {
            this.lastFeed = Time.time;
        }
    }
    
	IEnumerator<YieldInstruction> Eat(int run)
	{
        this.lastFeed = Time.time;
	    while ( !isStopped && run == eatRun )
	    {
            while ( isPaused )
            {
                if ( isStopped || run != eatRun ) { yield break; }
                yield return null;
            }

            if ( this.lastFeed + this.timeToStarve < Time.time )
			{
                if (this.starved != null && !this.starving)
				{
					this.starving = true;
					this.starved();
				}
				yield return null;
			}
			else
			{
				this.starving = false;
				if ( nourished != null )
				{
					nourished();
				}
                // While fed, nourished fires again every timeToStarve seconds. A starving watchdog
                // checks every frame and clears starving on the first check after a Feed.
                yield return new WaitForSeconds(this.timeToStarve);
			}
		}
	}
}
