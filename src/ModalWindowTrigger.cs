/*
 * Holds inspector-set fields for a modal window: a title, sprite, message, a triggerOnEnable flag
 * and UnityEvents for the confirm, decline and alternate buttons.
 */
using UnityEngine;
using UnityEngine.Events;

public class ModalWindowTrigger : MonoBehaviour
{
    public string title;
    public Sprite sprite;
    public string message;
    public bool triggerOnEnable;
    public UnityEvent onConfirmCallback;
    public UnityEvent onDeclineCallback;
    public UnityEvent onAlternateCallback;

    private void OnEnable()
    {
        if (triggerOnEnable)
        {
            if (onConfirmCallback.GetPersistentEventCount() > 0)
            {
            }
            if (onDeclineCallback.GetPersistentEventCount() > 0)
            {
            }
            if (onAlternateCallback.GetPersistentEventCount() > 0)
            {
            }
        }
    }
}
