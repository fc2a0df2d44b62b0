/*
 * Shows a green or red alert banner that slides down, stays for a set time, then slides back. Show
 * styles and fills the banner, then starts a coroutine that builds one DOTween sequence. The
 * sequence is kept in a field, so a newer alert or disabling the object kills the running
 * animation.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModalAlertPanel : MySingleton<ModalAlertPanel>
{
    [SerializeField] private RectTransform _modalWindow;
    [SerializeField] private Sprite _greenBackground, _redBackground;
    [SerializeField] private Color _greenTextBackground, _redTextBackground;
    [Header("Header")] [SerializeField] private Image _headerArea;
    [SerializeField] private TextMeshProUGUI _titleText;
    [Header("Content")] [SerializeField] private Image _contentArea;
    [SerializeField] private TextMeshProUGUI _description;
    private const float UI_TRANSITION_TIME = 0.4f;
    private Sequence _sequence;

    public void ShowLoc(string title_key, string description_key, bool isError, float showTime = 2f)
    {
        Show(LocalizationSystem.Localize(title_key), LocalizationSystem.Localize(description_key), isError, showTime);
	}

	public void Show(string title, string description, bool isError, float showTime = 2f)
    {
        _modalWindow.GetComponent<Image>().sprite = isError ? _redBackground : _greenBackground;
        _headerArea.color = isError ? _redTextBackground : _greenTextBackground;
        _contentArea.color = isError ? _redTextBackground : _greenTextBackground;
        
        // An empty or null title hides the whole header area, leaving only the description.
        bool hasTitle = !string.IsNullOrEmpty(title);
        _headerArea.gameObject.SetActive(hasTitle);
        _titleText.text = title;
        _description.text = description;

		StartCoroutine(PullDown(showTime));
    }

    private IEnumerator PullDown(float showTime)
    {
        // Waits one frame, so _modalWindow.sizeDelta is read on the frame after the text was set
        // rather than in the same call.
        yield return null;
		// Smoothly transition text in
        _sequence.Kill();
        _sequence = DOTween.Sequence();
        // SetUpdate(true) runs the tween on unscaled time, so it still plays while the game is
        // paused. With a window height of 100, it starts at y=0, moves to y=-120 in 0.4s, waits
        // showTime, then moves back to y=0.
        _sequence.SetUpdate(true).Append(_modalWindow.DOAnchorPos(new Vector2(0, -_modalWindow.sizeDelta.y - 20), UI_TRANSITION_TIME)
								.From(Vector2.zero)) // QUICK 
		                 .Append(_modalWindow.DOAnchorPos(Vector2.zero, UI_TRANSITION_TIME).SetDelay(showTime));
	}

    private void OnDisable()
    {
        _sequence.Kill();
    }
}
