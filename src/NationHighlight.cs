/*
 * Each frame moves the highlight to the selected nation's capital and shows the black circle only
 * while the active state is on; with no nation selected, the canvas group's alpha is 0.
 */
using UnityEngine;

public class NationHighlight : MonoBehaviour
{
    CanvasGroup self;

    [SerializeField] GameObject blackCircle;

    private void Start()
    {
        self = GetComponent<CanvasGroup>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Session.Instance.selectedNation != null)
        {
            self.alpha = 1;
            blackCircle.SetActive(Session.Instance.activeStateOn);
            transform.position = Map.grid.GetWorldPosition(Session.Instance.selectedNation.capital, true);
        }
        else
        {
            self.alpha = 0;
        }
    }
}
