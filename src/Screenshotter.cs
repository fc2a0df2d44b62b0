/*
 * Component exposing one public TakeScreenshot method, whose body is empty.
 */
using UnityEngine;

public class Screenshotter : MonoBehaviour
{
    public void TakeScreenshot()
    {
    }

}
