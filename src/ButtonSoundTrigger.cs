/*
 * Plays a UI click sound on pointer down: the normal click when bigSound is set, otherwise the
 * small click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSoundTrigger : MonoBehaviour, IPointerDownHandler
{
    public bool bigSound = true;

    void PlayClick()
    {
        if (bigSound)
            UISounds.Instance.PlayButtonClick();
        else
            UISounds.Instance.PlaySmallButtonClick();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        PlayClick();
    }
}
