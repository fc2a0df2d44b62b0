using UnityEngine;

public class DestroyIfPlatform : MonoBehaviour
{
    public bool destroyIfDesktop = true;
    private void Awake()
    {
        if (destroyIfDesktop)
        {
            // With the flag set this object is always removed on startup.
            Destroy(gameObject);
        }
    }
}
