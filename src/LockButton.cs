/*
 * Hides a lock overlay for good once the full version is owned, and keeps it visible otherwise,
 * both at start and when the ownership state changes.
 */
using UnityEngine;

public class LockButton : MonoBehaviour
{
    private void Start()
    {
        UpdateLock(Settings.fullVersion);
    }

    private void OnEnable()
    {
        ActionService.fullVersionStateChange += UpdateLock;
    }

    private void OnDisable()
    {
        ActionService.fullVersionStateChange -= UpdateLock;
    }

    private void UpdateLock(bool hasAccessToFullVersion)
    {
        if (hasAccessToFullVersion)
        {
            // Destroying also triggers OnDisable, which unsubscribes the handler.
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

}
