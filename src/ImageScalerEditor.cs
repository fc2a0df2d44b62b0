/*
 * Sizes a UI mask so that it keeps the aspect ratio of a requested map width and height, and
 * scales the map image to fit. The longer requested side is set to uiSize and the shorter side
 * shrinks in proportion. UpdateMap stores new dimensions and recomputes. ResetView first reads the
 * sprite's longest texture side, which CalculateSize needs for MapScale.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageScalerEditor : MonoBehaviour
{
    [SerializeField]
    [SpaceAttribute]
    private int mapTextureLongSide;
    public float uiSize = 100;

    [Range(50, 600)]
    public int InputWidth = 450;

    [Range(50, 600)]
    public int InputHeight = 450;

    [SerializeField] private float MapScale;
    [SerializeField] private RectTransform maskTransform;
    [SerializeField] private Image mapImage;
    [SerializeField] private RectTransform mapTransform;
    float maskWidth;
    float maskHeight;

    /// <summary>
    /// Example with uiSize 100, width 600, height 300 and a long texture side of 1200: mask 100 by
    /// 50, MapScale 2. Equal sides take the else branch.
    /// </summary>
    public void CalculateSize()
    {
        if (InputWidth > InputHeight)
        {
            maskWidth = uiSize;
            maskHeight = (uiSize / InputWidth) * InputHeight;
            MapScale = (float)mapTextureLongSide / InputWidth;
        }
        else
        {
            maskHeight = uiSize;
            maskWidth = (uiSize / InputHeight) * InputWidth;
            MapScale = (float)mapTextureLongSide / InputHeight;
        }

        mapTransform.localScale = MapScale * Vector3.one;
        maskTransform.sizeDelta = new Vector2(maskWidth, maskHeight);
    }

    public void UpdateMap(int width, int height)
    {
        this.InputWidth = width;
        this.InputHeight = height;
        CalculateSize();
    }

    private void ResetView()
    {
        // Must run before CalculateSize, because MapScale divides this value by the chosen input
        // side.
        mapTextureLongSide = Mathf.Max(mapImage.sprite.texture.width, mapImage.sprite.texture.height);
        mapTransform.sizeDelta = Vector2.one * uiSize;
        InputWidth = mapTextureLongSide;
        InputHeight = mapTextureLongSide;
        CalculateSize();
    }
}
