/*
 * Cycles an Image through the sprite list every switchTime seconds, using unscaled time so it
 * keeps running when timeScale is zero, and wraps from the last sprite back to the first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteSwitcher : MonoBehaviour
{
    [SerializeField] List<Sprite> sprites;
    public float switchTime;
    
    private float timer;
    private int index;
    private Image image;

    void Start()
    {
        image = GetComponent<Image>();

        image.sprite = sprites[0];
        timer = switchTime;
    }

    void Update()
    {
        timer -= Time.unscaledDeltaTime;

        if (timer < 0)
        {
            index++;
            if (index >= sprites.Count)
                index = 0;

            image.sprite = sprites[index];
            timer = switchTime;
        }
    }
}
