/*
 * Flies a coin from start to end over one second of unscaled time, then plays the particle burst,
 * hides the coin sprite and destroys the object a second later.
 */
using UnityEngine;

public class MapCoin : MonoBehaviour
{
    private Vector3 start;
    private Vector3 end;
    private float lerpValue;

    [SerializeField]
    private ParticleSystem particles;

    [SerializeField]
    private GameObject coinSprite;

    
    public void Init(Vector3 start, Vector3 end)
    {
        this.start = start;
        this.end = end;
        transform.localPosition = start;
    }

    public void SwingHit()
    {
        GetComponent<ParticleSystem>().Play();
    }

    public void SwingOver()
    {
        Object.Destroy(gameObject);
    }

    private void LateUpdate()
    {
        if (lerpValue<1f)
        {
            // Unscaled time keeps the flight running while the game is paused. Lerp clamps, so a
            // frame that overshoots lands exactly on end.
            lerpValue += Time.unscaledDeltaTime;
            transform.localPosition = Vector3.Lerp(start, end, lerpValue);
            if (lerpValue >=1f)
            {
                particles.Play();
                coinSprite.SetActive(false);
                FunctionTimer.Create(() => { Object.Destroy(gameObject); }, 1f);
            }
        }
    }
}
