/*
 * Each frame, sets this scroll view's height to its content's height clamped to
 * minHeight..maxHeight, keeping the width. With content 500 tall, min 100 and max 300, the view
 * becomes 300 tall.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollViewAutoSizer : MonoBehaviour
{
    public float minHeight, maxHeight;
    private RectTransform content;
    private RectTransform self;

    void Start()
    {
        self = GetComponent<RectTransform>();
        content = GetComponent<ScrollRect>().content;
    }

    void Update()
    {
        self.sizeDelta = new Vector2(
            self.sizeDelta.x,
            Mathf.Clamp(content.sizeDelta.y, minHeight, maxHeight)
        );
    }
}
