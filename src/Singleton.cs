using UnityEngine;

/// <summary>
/// Base class of a scene's one controller of type T. Instance finds the live T in the open scenes
/// when first asked, and finds it again once that one is destroyed, as after a scene load.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));
            }

            return _instance;
        }
    }
}
