/*
 * Counts destroyTime down by frame time only while the session is unpaused, and destroys the whole
 * GameObject once it drops below zero.
 */
using UnityEngine;

public class SimpleSuicide : MonoBehaviour
{
    public float destroyTime;
    
    private void Update()
    {
        if (!Session.Instance.gamePaused) {
            destroyTime -= Time.deltaTime;
        
            if (destroyTime < 0)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
