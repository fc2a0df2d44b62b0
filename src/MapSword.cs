using UnityEngine;

/// <summary>
/// Slides a sword from start to end over one second of unscaled time and then starts the swing
/// animation, whose events call SwingHit and SwingOver.
/// </summary>
public class MapSword : MonoBehaviour
{
    private Vector3 start;
    private Vector3 end;
    private float lerpValue;
    

    public void Init(Vector3 start, Vector3 end)
    {
        this.start = start;
        transform.localPosition = start;
        GetComponent<ParticleSystem>().Play();

        this.end = end;
        // This compares against the world position, while the movement uses local positions. A yaw
        // of 180 flips the sword to face left when the target is not to the right.
        if (end.x > transform.position.x)
        {
            transform.eulerAngles = new Vector3(0f, 0f, -30f);
        }
        else
        {
            transform.eulerAngles = new Vector3(0f, 180f, -30f);
        }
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
            lerpValue += Time.unscaledDeltaTime;
            transform.localPosition = Vector3.Lerp(start, end, lerpValue);
            if (lerpValue >=1f)
            {
                // The tilt is cleared before the swing, and the facing yaw is kept.
                transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
                GetComponent<Animator>().SetTrigger("SwordSwing");
            }
        }
    }
}
