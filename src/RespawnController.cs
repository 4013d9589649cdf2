using System.Collections;
using UnityEngine;

/// <summary>
/// Puts the car back on the course: when asked, and when it leaves the course. While the race
/// runs it also tells whether the car heads away from the next checkpoint. GameController passes
/// the events on to the camera and the GUI.
/// </summary>
public class RespawnController : MonoBehaviour
{
    [Header("Out of track")]
    public float maxDistanceFromCheckpoint = 15f;
    public float outOfTrackRespawnDelay = 1f;

    [Header("Wrong way")]
    /// <summary>
    /// In km/h, as CarController.IsMoving takes it; a slower car keeps its wrong-way state.
    /// </summary>
    public float wrongWayMinSpeed = 5f;

    public delegate void OutOfTrack();
    public event OutOfTrack OnOutOfTrack;
    public delegate void WrongWay(bool set);
    public event WrongWay OnWrongWay;
    public delegate void BackOnTrack();
    public event BackOnTrack OnBackOnTrack;

    private bool respawning;
    private bool outOfTrack;
    private bool wrongWay;

    private void Update()
    {
        GameController game = Singleton<GameController>.Instance;
        CheckpointsController checkpoints = game.checkpointsController;

        // Only a running race is watched: started, not finished and not paused.
        if (!game.IsRunning || checkpoints.checkpointNr < 0 || checkpoints.raceFinished)
        {
            return;
        }

        Transform car = game.carController.transform;

        if (game.carController.IsMoving(wrongWayMinSpeed))
        {
            Transform next = checkpoints.checkpoints[(checkpoints.checkpointNr + 1) % checkpoints.CheckpointsCount].transform;
            bool away = Vector3.Dot(car.rigidbody.velocity, next.position - car.position) < 0;

            // Raised on a change only.
            if (away != wrongWay)
            {
                wrongWay = away;
                if (OnWrongWay != null)
                {
                    OnWrongWay(away);
                }
            }
        }

        if (!outOfTrack && !respawning)
        {
            float nearest = float.MaxValue;
            foreach (Checkpoint c in checkpoints.checkpoints)
            {
                nearest = Mathf.Min(nearest, Vector3.Distance(car.position, c.transform.position));
            }

            if (nearest > maxDistanceFromCheckpoint)
            {
                outOfTrack = true;
                if (OnOutOfTrack != null)
                {
                    OnOutOfTrack();
                }
                Respawn(outOfTrackRespawnDelay);
            }
        }
    }

    /// <summary>
    /// After the delay the car is put on the last checkpoint reached. A request made while one
    /// waits is dropped.
    /// </summary>
    public void Respawn(float delay)
    {
        if (respawning)
        {
            return;
        }

        StartCoroutine(RespawnAfter(delay));
    }

    private IEnumerator RespawnAfter(float delay)
    {
        respawning = true;
        yield return new WaitForSeconds(delay);

        // Checkpoint 0 stands in for the last one before the first is reached.
        CheckpointsController checkpoints = Singleton<GameController>.Instance.checkpointsController;
        int last = checkpoints.checkpointNr < 0 ? 0 : checkpoints.checkpointNr;
        Singleton<GameController>.Instance.carController.Respawn(checkpoints.checkpoints[last].transform);

        respawning = false;
        outOfTrack = false;
        if (OnBackOnTrack != null)
        {
            OnBackOnTrack();
        }
    }
}
