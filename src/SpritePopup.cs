/*
 * Destroys its own GameObject whenever PopupEnd is called.
 */
using UnityEngine;

public class SpritePopup : MonoBehaviour
{
    public void PopupEnd()
    {
        Destroy(this.gameObject);
    }
}
