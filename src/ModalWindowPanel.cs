/*
 * Shows a modal message dialog with an optional title and image, a description and up to three
 * localized buttons, each wired to a callback. ShowContinue, ShowLoc and the three-argument Show
 * all funnel into the full Show, which sets the content and button states and then calls a
 * parameterless Show to tween the window open. Button handlers start the close tween first and
 * then invoke the stored callback. Unlike the input panel it has no text field and does not touch
 * Inputs movement blockers.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModalWindowPanel : MySingleton<ModalWindowPanel>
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
    [SerializeField] private GameObject _verticalLayoutArea;

    // Vertical
    [SerializeField] private Image _verticalImage;
    [SerializeField] private TextMeshProUGUI _verticalText;
    
    // Horizontal
    [SerializeField] private GameObject _horizontalLayoutArea;
    [SerializeField] private Image _horizontalImage;
    [SerializeField] private TextMeshProUGUI _horizontalText;

    // Footer
    [Header("Footer")]
    [SerializeField] private Button _confirmButton;
    [SerializeField] private TextMeshProUGUI _confirmText;
    [SerializeField] private Button _declineButton;
    [SerializeField] private TextMeshProUGUI _declineText;
    [SerializeField] private Button _alternateButton;
    [SerializeField] private TextMeshProUGUI _alternateText;

    private Action onConfirmAction;
    private Action onDeclineAction;
    private Action onAlternateAction;

    private Sequence _sequence;

    public bool isActive = false;

    private const float UI_TRANSITION_TIME = 0.5f;

    public override void Awake()
    {
        base.Awake();

        _modalWindow.gameObject.SetActive(false);
        _background.enabled = false;
        _confirmButton.onClick.AddListener(Confirm);
        _declineButton.onClick.AddListener(Decline);
        _alternateButton.onClick.AddListener(Alternate);
    }

    public void Confirm()
    {
        // Close runs before the callback, so a callback that calls Show again keeps its dialog
        // open.
        Close();
        onConfirmAction?.Invoke();
    }

    public void Decline()
    {
        Close();
        onDeclineAction?.Invoke();
    }
    public void Alternate()
    {
        Close();
        onAlternateAction?.Invoke();
    }


    /// <summary>
    /// Shows a generic modal window with 1 continue Button 
    /// </summary>
    public void ShowContinue(string title, string description, Action confirmAction)
    {
        // An empty decline key hides the decline button and a null alternate action hides the
        // alternate one, leaving only the ok button.
        Show(title, null, description, "ok", "", "", confirmAction);
    }

    /// <summary>
    /// Shows a generic modal window with 1 action Button and a cancel Button 
    /// </summary>
    public void ShowLoc(string title_key, string description_key, Action confirmAction)
    {
        // Both keys are localized here and passed on as plain text; the buttons then use the
        // continue and cancel keys.
        Show(LocalizationSystem.Localize(title_key), LocalizationSystem.Localize(description_key), confirmAction);
    }

    /// <summary>
    /// Shows a generic modal window with 1 action Button and a cancel Button with a local title string to show to the user
    /// </summary>
    public void Show(string title, string description, Action confirmAction)
    {
        Show(title, null, description, "continue", "cancel", "", confirmAction);
    }

    /// <summary>
    /// Displays a modal window
    /// </summary>
    public void Show(string title, Sprite imageToShow, string description, string confirmMsg_key, string declineMsg_key, string alternateMsg_key, Action confirmAction, Action declineAction = null, Action alternateAction = null)
    {
        // Only the vertical layout is used here; the horizontal area is switched off on every
        // call.
        _horizontalLayoutArea.SetActive(false);
        bool isTitled = !string.IsNullOrEmpty(title);
        _headerArea.SetActive(isTitled);
        _headerText.text = title;
        bool hasImage = imageToShow != null;
        // Toggles the image's parent so the whole image container collapses when no sprite is
        // given; the previous sprite is left in place then.
        _verticalImage.transform.parent.gameObject.SetActive(hasImage);
        if (hasImage)
        {
            _verticalImage.sprite = imageToShow;
        }
        _verticalText.text = description;
        onConfirmAction = confirmAction;
        _confirmText.text = LocalizationSystem.Localize(confirmMsg_key);

        bool isDeclinable = !string.IsNullOrEmpty(declineMsg_key);
        _declineText.text = LocalizationSystem.Localize(declineMsg_key);
        _declineButton.gameObject.SetActive(isDeclinable);
        // The decline callback falls back to Utils.DoNothing, so Decline still closes the window
        // when no action is given.
        if (declineAction != null)
        {
            onDeclineAction = declineAction;
        }
        else
        {
            onDeclineAction = Utils.DoNothing;
        }

        bool hasAlt = alternateAction != null;
        _alternateText.text = LocalizationSystem.Localize(alternateMsg_key);
        _alternateButton.gameObject.SetActive(hasAlt);
        onAlternateAction = alternateAction;
        Show();
    }

    /// <summary>
    /// Displays the modal window
    /// </summary>
    private void Show()
    {
        _modalWindow.gameObject.SetActive(true);
        _background.enabled = true;
        // Killing a running close tween also drops its OnComplete, so a reopen during closing is
        // not hidden afterwards.
        _sequence?.Kill();
        isActive = true;
        _sequence = DOTween.Sequence();
        _sequence.SetUpdate(true);
        // Scale and backdrop colour run together over 0.5 s, in unscaled time because of
        // SetUpdate(true).
        _sequence.Append(_modalWindow.DOScale(Vector3.one, UI_TRANSITION_TIME).From(Vector3.zero)).Join(_background.DOColor(Constants.UI_TRANSPARENT_BLACK_2, UI_TRANSITION_TIME).From(Color.clear));
    }

    /// <summary>
    /// Closes the modal window
    /// </summary>
    private void Close()
    {
        // Window and backdrop are deactivated only in OnComplete, after the 0.5 s shrink and fade.
        isActive = false;
        _sequence?.Kill();
        _sequence = DOTween.Sequence();
        _sequence.SetUpdate(true);
        _sequence.Append(_modalWindow.DOScale(Vector3.zero, UI_TRANSITION_TIME).From(Vector3.one)).Join(_background.DOColor(Color.clear, UI_TRANSITION_TIME).From(Constants.UI_TRANSPARENT_BLACK_2)).OnComplete(()=>
        {
            _modalWindow.gameObject.SetActive(false);
            _background.enabled = false;
        });
    }

    private void OnDisable()
    {
        // Stops tweens on disable; a sequence killed this way does not run its OnComplete.
        _sequence?.Kill();
    }
}
