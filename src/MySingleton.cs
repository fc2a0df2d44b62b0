using UnityEngine;

/// <summary>
/// Scene singleton: every copy sets Instance in Awake, so the copy in a newly loaded scene takes
/// over from the one of the scene before. Subclasses call base.Awake() first.
/// </summary>
public class MySingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance;

    public virtual void Awake()
    {
        Instance = this as T;
    }
}
