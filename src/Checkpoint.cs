/*
 * Relays player contact at one numbered checkpoint through the CheckpointReached event. Entering
 * this object's own trigger reports inside as true, and a collider reported by any of the
 * outsideTriggers reports inside as false. Awake also labels the attached TextMesh: START for
 * number 0, or the number itself at NrSize font size.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    public int checkpointNr;   
    public TextMesh text;
    public OutsideCheckpointScript[] outsideTriggers;
    public int NrSize = 100;

    private void Awake()
    {
        foreach (OutsideCheckpointScript t in outsideTriggers)
        {
            t.OnOutsideCheckpoint += OnOutsideEnter;
        }

        if (this.text != null)
        {
            if (checkpointNr == 0)
            {
                text.text = "START";
            }
            else
            {
                text.fontSize = NrSize;
                text.text = "" + checkpointNr;
            }
        }
    }

    private void OnOutsideEnter(Collider other)
    {
        // Only colliders tagged Player count, and with no subscriber the contact is dropped.
        if (CheckpointReached != null && other.gameObject.tag.Equals("Player"))
        {
            CheckpointReached(checkpointNr, false);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (CheckpointReached != null && other.gameObject.tag.Equals("Player"))
        {
            CheckpointReached(checkpointNr, true);
        }
    }

    public delegate void OnCheckpointReached(int nr, bool inside);
    public event OnCheckpointReached CheckpointReached;
}
