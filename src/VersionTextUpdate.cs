using UnityEngine;

public class VersionTextUpdate : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Needs a dfLabel on this object; otherwise GetComponent returns null and the assignment
		// throws.
		GetComponent<dfLabel> ().Text = ("ver " + Version.Instance);
	}
}
