/*
 * Loads the next level on click unless the loaded level is already the last index; with levelCount
 * 5, nothing happens at level 4.
 */
using UnityEngine;

public class LoadNextLevelButton:MonoBehaviour
{
    public void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (AppController.Instance.loadedLevel < AppController.Instance.levelCount - 1)
        {
            AppController.Instance.LoadNextLevel();
        }
    }
}
