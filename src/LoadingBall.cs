/*
 * A spinner that rotates its first child 360 degrees per second each frame; Awake needs that child
 * to exist. Kill tweens the ball with DOTween for 0.25 s and destroys it when the scale tween
 * completes.
 */
using DG.Tweening;
using UnityEngine;

public class LoadingBall : MonoBehaviour
{
    private RectTransform graphic;
    private RectTransform graphicParent;

    void Awake()
    {
        graphicParent = GetComponent<RectTransform>();
        graphic = transform.GetChild(0).GetComponent<RectTransform>();
    }
    void Update()
    {
        graphic.Rotate(Vector3.forward, 360 * Time.deltaTime);
    }

    public void Kill()
    {
        graphicParent.DORotate(Vector3.up * 90f, 0.25f);
        // Scaling to (0, 2, 0) collapses the width; Destroy runs from the tween's OnComplete.
        graphicParent.DOScale(Vector3.up * 2f, 0.25f).OnComplete(() => Destroy(gameObject));
    }
}
