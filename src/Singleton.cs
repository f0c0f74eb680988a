using UnityEngine;

/// <summary>
/// One T for the whole game: the one in the scene, else a new one on its own object that is kept across scenes.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // A scene instance wins. Unity's == also treats a destroyed instance as null, so it is
            // looked up again.
            if (_instance == null)
                _instance = FindObjectOfType<T>();
            if (_instance == null)
            {
                _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                // Only an instance made here is kept across scene loads.
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }
}
