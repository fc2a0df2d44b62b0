/*
 * Steps the game speed through a fixed list using two buttons. Each click moves the index, then
 * SetNewGameSpeed writes that speed to Session.gameSpeed and Time.timeScale, refreshes the label
 * and disables whichever button has reached an end of the list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpeedAdjust : MonoBehaviour
{
    [SerializeField] private Button slower;
    [SerializeField] private Button faster;
    [SerializeField] private TextMeshProUGUI speedText;
    
    private float[] speedOptions = new float[] { 0.5f, 1f, 1.5f, 2f, 3f, 5f };
    /// <summary>
    /// Index 1 selects 1x in speedOptions.
    /// </summary>
    private int optionIndex = 1; //default speed
    
    void Start()
    {
        slower.onClick.AddListener(() =>
        {
            optionIndex--;
            SetNewGameSpeed();
        });
        
        faster.onClick.AddListener(() =>
        {
            optionIndex++;
            SetNewGameSpeed();
        });
        
        // The label rounds to one decimal, so a speed of 1.5 reads "1.5x".
        speedText.text = ((Mathf.Round(Session.Instance.gameSpeed * 10f)) / 10f) + "x";
    }

    private void OnDestroy()
    {
        slower.onClick.RemoveAllListeners();
        faster.onClick.RemoveAllListeners();
    }

    private void SetNewGameSpeed()
    {
        Session.Instance.gameSpeed = speedOptions[optionIndex];
        speedText.text = ((Mathf.Round(Session.Instance.gameSpeed * 10f)) / 10f) + "x";
        Time.timeScale = Session.Instance.gameSpeed;

        slower.interactable = optionIndex > 0;
        faster.interactable = optionIndex < (speedOptions.Length - 1);
    }
}
