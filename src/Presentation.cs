using UnityEngine;

/// <summary>
/// The car shown in the menu. Each preset dresses it in one track's body and rim materials.
/// </summary>
public class Presentation : Singleton<Presentation>
{
    public Renderer carBody;
    public Renderer[] wheelRims;

    /// <summary>
    /// Shows the car of the track played last, which AppController keeps in the save.
    /// </summary>
    public void StartPresentation()
    {
        ChangePreset(AppController.Instance.LastPlayedLevel);
    }

    /// <summary>
    /// Takes the 0-based track index.
    /// </summary>
    public void ChangePreset(int track)
    {
        carBody.material = AppController.Instance.GetBodyMaterialForTrack(track);

        for (int i = 0; i < wheelRims.Length; i++) {
            wheelRims[i].material = AppController.Instance.GetRimMaterialForTrack(track);
        }
    }
}
