/*
 * Shows a modal dialog with a text field, localized button labels and up to three callbacks, and
 * animates it in and out with DOTween. The public Show fills the header, description, input and
 * buttons through a private Show, which ends in a parameterless Show that starts the open tween.
 * Each button handler runs its callback and then Close, which plays the reverse tween and hides
 * the window when it finishes. The confirm callback receives the trimmed input and fires only when
 * that text meets the minimum length stored by Show. While open, the panel is listed in Inputs
 * movementBlockers.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModalInputPanel : MySingleton<ModalInputPanel>
{
    // Modal Window
    [SerializeField] private Transform _modalWindow;
    [SerializeField] private Image _background;

    // Header
    [Header("Header")]
    [SerializeField]
    private GameObject _headerArea;

    [SerializeField] private TextMeshProUGUI _headerText;

// Content
[Header("Content")]
[SerializeField] private TextMeshProUGUI _description;
[SerializeField] private TMP_InputField _inputField;

// Footer
[Header("Footer")]
[SerializeField] private Button _confirmButton;
[SerializeField] private TextMeshProUGUI _confirmText;
[SerializeField] private Button _declineButton;
[SerializeField] private TextMeshProUGUI _declineText;
[SerializeField] private Button _alternateButton;
[SerializeField] private TextMeshProUGUI _alternateText;

private Action<string> onConfirmAction;
private Action onDeclineAction;
private Action onAlternateAction;

private Sequence _sequence;

/// <summary>
/// Set by each Show; Confirm compares the trimmed input length against it.
/// </summary>
private int _minimumLength;
private TextValidator _textValidator;

public bool isActive = false;

private const float UI_TRANSITION_TIME = 0.5f;

    public override void Awake()
    {
        base.Awake();

        // Window and backdrop start hidden; the first Show makes them visible.
        _modalWindow.gameObject.SetActive(false);
        _background.enabled = false;
        _confirmButton.onClick.AddListener(Confirm);
        _declineButton.onClick.AddListener(Decline);
        _alternateButton.onClick.AddListener(Alternate);
        // Read from the input field's own GameObject; Show writes the requested validation type
        // into it.
        _textValidator = _inputField.GetComponent<TextValidator>();
    }

    public void Confirm()
    {
        // With a minimum of 1 and input of three spaces, the trimmed length is 0, so the click
        // does nothing and the panel stays open.
        if (_inputField.text.Trim().Length >= _minimumLength)
        {
            onConfirmAction?.Invoke(_inputField.text.Trim());
            Close();
        }
    }

    public void Decline()
    {
        onDeclineAction?.Invoke();
        Close();
    }
    public void Alternate()
    {
        onAlternateAction?.Invoke();
        Close();
    }


    /// <summary>
    /// Shows a modal input panel with a local title string to show to the user
    /// </summary>
    public void Show(string title, string description, string initialValue, int minLength, Action<string> confirmAction, TextValidator.ValidationType validationType = TextValidator.ValidationType.None)
    {
        Show(title, description, initialValue, minLength, validationType, "submit",
            "cancel", "", confirmAction);
    }

    /// <summary>
    /// Displays a modal window
    /// </summary>
    private void Show(string title, string description, string initialValue, int minLength, TextValidator.ValidationType validationType, string confirmMsg_key, string declineMsg_key, string alternateMsg_key, Action<string> confirmAction, Action declineAction = null, Action alternateAction = null)
    {
        bool isTitled = !string.IsNullOrEmpty(title);
        _headerArea.SetActive(isTitled);
        _headerText.text = title;

        _minimumLength = minLength;
        _description.text = description + "\n" + LocalizationSystem.Localize("nv_rename_disclaimer", minLength);
        _textValidator.validationType = validationType;
        _inputField.text = initialValue;
        onConfirmAction = confirmAction;
        _confirmText.text = LocalizationSystem.Localize(confirmMsg_key);

        bool isDeclinable = !string.IsNullOrEmpty(declineMsg_key);
        _declineText.text = LocalizationSystem.Localize(declineMsg_key);
        _declineButton.gameObject.SetActive(isDeclinable);
        if (declineAction != null)
        {
            onDeclineAction = declineAction;
        }
        else
        {
            // Decline always has a callback, so the button's visibility depends only on the
            // decline key being non-empty.
            onDeclineAction = Utils.DoNothing;
        }

        bool hasAlt = alternateAction != null;
        // The alternate button shows only when an alternate action is passed; the public overload
        // passes none, so it stays hidden.
        _alternateButton.gameObject.SetActive(hasAlt);
        _alternateText.text = LocalizationSystem.Localize(alternateMsg_key);
        onAlternateAction = alternateAction;
        Show();
    }

    /// <summary>
    /// Displays the modal window
    /// </summary>
    private void Show()
    {
        _modalWindow.gameObject.SetActive(true);
        Inputs.Instance?.movementBlockers.Add(this);
        _background.enabled = true;
        // Killing the previous sequence stops a running close tween, whose OnComplete would
        // otherwise hide the window after it reopens.
        _sequence?.Kill();
        isActive = true;
        _sequence = DOTween.Sequence();
        // SetUpdate(true) runs the tween independent of Time.timeScale, so it animates while the
        // game is paused.
        _sequence.SetUpdate(true);
        _sequence.Append(_modalWindow.DOScale(Vector3.one, UI_TRANSITION_TIME).From(Vector3.zero)).Join(_background.DOColor(Constants.UI_TRANSPARENT_BLACK_2, UI_TRANSITION_TIME).From(Color.clear));
    }

    /// <summary>
    /// Closes the modal window
    /// </summary>
    private void Close()
    {
        // isActive turns false at once, while the window stays visible until the 0.5 s tween
        // completes.
        isActive = false;
        Inputs.Instance?.movementBlockers.Remove(this);
        _sequence?.Kill();
        _sequence = DOTween.Sequence();
        _sequence.SetUpdate(true);
        _sequence.Append(_modalWindow.DOScale(Vector3.zero, UI_TRANSITION_TIME).From(Vector3.one)).Join(_background.DOColor(Color.clear, UI_TRANSITION_TIME).From(Constants.UI_TRANSPARENT_BLACK_2)).OnComplete(() =>
        {
            _modalWindow.gameObject.SetActive(false);
            _background.enabled = false;
        });
    }

    private void OnDisable()
    {
        _sequence?.Kill();
    }
}
