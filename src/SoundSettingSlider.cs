/*
 * When the pointer is released on this object, plays a UI click if playUISound is set, otherwise a
 * war sound from GameSounds.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SoundSettingSlider : MonoBehaviour, IPointerUpHandler
{
    public bool playUISound = false;
    
    public void OnPointerUp(PointerEventData eventData)
    {
        if (playUISound)
        {
            UISounds.Instance.PlayButtonClick();
        }
        else
        {
            GameSounds.Instance.PlayWarSound();
        }
    }
}
