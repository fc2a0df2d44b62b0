/*
 * Marks the capital of the nation with the largest area while the active state is on, rechecking
 * once per interval and hiding the sprite otherwise.
 */
using UnityEngine;

public class BiggestNationHighlight : MonoBehaviour
{
    [SerializeField] SpriteRenderer spriteRenderer;
    float timer;
    float updateInterval = 1;


    // Update is called once per frame
    void Update()
    {
        if (Session.Instance.activeStateOn && Events.activeNations.Count > 0)
        {
            spriteRenderer.enabled = true;

            timer -= Time.deltaTime;

            // The timer starts at zero, so the first active frame places the marker at once.
            if (timer < 0)
            {
                timer = updateInterval;

                Nation biggest = Events.activeNations[0];

                foreach(Nation nat in Events.activeNations)
                {
                    // Strict greater-than keeps the earlier nation on a tie.
                    if (nat.area > biggest.area)
                    {
                        biggest = nat;
                    }
                }

                transform.localPosition = Map.grid.GetWorldPosition(biggest.capital, true);
            }

        } else
        {
            spriteRenderer.enabled = false;
        }

    }
}
