/*
 * Removes the full-version store UI as soon as it wakes. It destroys the store button's parent
 * object, the store screen and this object itself.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FullVersionStorePage : MonoBehaviour
{
    [SerializeField] Button fullVersionButton;
    [SerializeField] GameObject loadingBall;
    [SerializeField] GameObject fullVersionScreen;
    [SerializeField] TextMeshProUGUI purchaseButtonText;
    [SerializeField] Button purchaseButton;
    [SerializeField] Button restoreButton;
    [SerializeField] Button cancelButton;

    void Awake()
    {
        Destroy(fullVersionButton.transform.parent.gameObject);
        Destroy(fullVersionScreen);
        Destroy(gameObject);
    }
}
