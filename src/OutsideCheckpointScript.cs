/*
 * Forwards every trigger entry on this object's collider to the OnOutsideCheckpoint subscribers,
 * and does nothing when there are none.
 */
using UnityEngine;

public class OutsideCheckpointScript : MonoBehaviour {

	public delegate void OutsideCheckpoint(Collider other);
	public event OutsideCheckpoint OnOutsideCheckpoint;

	void OnTriggerEnter(Collider other){
		if (OnOutsideCheckpoint != null) {
			OnOutsideCheckpoint(other);
		}
	}
}
