/*
 * Each track's panel takes its track number from its GameObject name, counting from 1. It
 * registers with that entry in the app's track list and enables or disables itself depending on
 * whether the track is unlocked.
 */
using UnityEngine;

public class TrackPanel : MonoBehaviour 
{
	public int trackNumber;
    private dfPanel _panel;
    public dfControl lockPanel;
    public LoadLevelProgress loadLevelProgress;
    
    public void Start()
	{
        _panel = GetComponent<dfPanel>();
        // The name must be a whole number. A panel named "3" maps to tracks[2], and a name that is
        // not a number makes int.Parse throw.
        trackNumber = int.Parse(name);
        AppController.Instance.tracks[trackNumber - 1].panel = this;
        ReLock();
    }

    public void ReLock()
    {
        if (AppController.Instance.tracks[trackNumber - 1].unlocked)
        {
            lockPanel.Hide();
            _panel.Enable();
        }
        else
        {
            lockPanel.Show();
            _panel.Disable();
        }
    }
    
    public void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        
        AppController.Instance.LoadLevelAsync(int.Parse(name));
    }

    public void OnMouseHover (dfControl control, dfMouseEventArgs mouseEvent) {
        // The preset index counts from zero, so it is one less than the track number.
        Singleton<Presentation>.Instance.ChangePreset(int.Parse(name) - 1);
    }
}
