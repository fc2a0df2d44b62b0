/*
 * Each frame, fits a least-squares line through the points' x and y positions, rotates the text to
 * the line's angle and centres it on the points' average position.
 */
using TMPro;
using UnityEngine;

public class TextModifier : MonoBehaviour
{
    [SerializeField] private TextMeshPro text;
    [SerializeField] private Transform[] points;

    private void Update()
    {
        float n = points.Length;
        float sumX = 0;
        float sumY = 0;
        float sumXY = 0;
        float sumXSqr = 0;

        foreach (Transform p in points)
        {
            sumX = sumX + p.position.x;
            sumY = sumY + p.position.y;
            sumXY = sumXY + (p.position.x * p.position.y);
            sumXSqr = sumXSqr + Mathf.Pow(p.position.x, 2);
        }

        // For points (0,0), (1,1) and (2,2): n is 3, sumX is 3, sumY is 3, sumXY is 5 and sumXSqr
        // is 5. That gives slope = (15 - 9) / (15 - 9) = 1, so the text turns 45 degrees.
        float slope = ((n * sumXY) - (sumX * sumY)) / ((n * sumXSqr) - (sumX * sumX));
        text.transform.eulerAngles = new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan(slope));
        text.transform.position = new Vector3(sumX / n, sumY / n);
    }
}
