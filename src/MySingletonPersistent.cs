using UnityEngine;

/// <summary>
/// Singleton kept across scene loads: the first instance survives, and a copy that a later scene
/// brings with it destroys itself, so data picked in one scene is still there in the next.
/// </summary>
public class MySingletonPersistent<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance;

    public virtual void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this as T;
        DontDestroyOnLoad(gameObject);
    }
}
