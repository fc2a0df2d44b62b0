using UnityEngine;

public class DestroyIfPlatform : MonoBehaviour
{
    public bool destroyIfDesktop = true;
    private void Awake()
    {
        if (destroyIfDesktop && !Application.isMobilePlatform)
        {
            // With the flag set this object is removed on startup on a desktop platform.
            Destroy(gameObject);
        }
    }
}
