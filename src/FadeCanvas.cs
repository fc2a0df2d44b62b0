/*
 * Covers the scene with a full-screen image that fades between clear and black, and can fade the
 * music along with it. FadeToScene blocks input and fades to black. It then either quits or shows
 * the loading text and loads the scene. FadeIn waits a frame and a short real-time delay, then
 * fades the image back to clear. Both fades ignore Time.timeScale.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class FadeCanvas : MySingleton<FadeCanvas>
{
    public bool fadeMusicIn;
    public bool fadeMusicOut;
    [SerializeField] private Image screen;
    [SerializeField] private TextMeshProUGUI loadingText;

    IEnumerator FadeInAfterOneFrame()
    {
        // Waits one frame, then 0.1 real seconds, so the fade starts after the newly loaded scene
        // has had a frame.
        yield return null;
        yield return new WaitForSecondsRealtime(0.1f);
        loadingText.gameObject.SetActive(false);
        // Unscaled, like the fade-out, so it also runs while Time.timeScale is zero.
        screen.DOColor(new Color(0, 0, 0, 0), 1).SetUpdate(true);

        if (fadeMusicIn) 
        { MusicStarter.Instance.FadeMusicIn(1); }
    }

    public void FadeIn()
    {
        StartCoroutine(FadeInAfterOneFrame());
    }

    public void FadeToScene(int sceneId)
    {
        // Lets the opaque image catch clicks, so the UI beneath can't be used during the fade.
        screen.raycastTarget = true;
        
        if (fadeMusicOut)
        { MusicStarter.Instance.FadeMusicOut(); }

        screen.DOColor(Color.black, 1).SetUpdate(true).OnComplete(() =>
        {
            // A negative id means quit instead of loading a scene.
            if (sceneId < 0)
            { Application.Quit(); }

            else
            {
                loadingText.gameObject.SetActive(true);
                SceneManager.LoadScene(sceneId);
            }
        });
    }

    public void TurnOff()
    {
        screen.color = new Color(0, 0, 0, 0);
        screen.raycastTarget = false;
    }

    void OnDestroy()
    {
        PlayerPrefs.Save();
    }
}
