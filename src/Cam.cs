using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cam : MonoBehaviour
{
    public Vector3 originalPos;
    public AnimationCurve shakeCurve;

    public float maxShakePower = 0.75f;
    public float maxShakeDuration = 0.075f;


    // Start is called before the first frame update
    void Start()
    {
        originalPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Shakes around the position captured in Start, so anything else moving the camera is
    /// overwritten during and after a shake. Intensity 1 gives full power and duration; 0.4 with
    /// defaults gives 0.3 power over 0.03 seconds.
    /// </summary>
    public IEnumerator ShakeCamera(float intensity)
    {
        float shakePower = maxShakePower * intensity;
        float shakeDuration = maxShakeDuration * intensity;

        // Only the upper end is capped; an intensity of zero or below skips the loop entirely.
        shakePower = Mathf.Min(shakePower, maxShakePower); // Ensure it doesn't exceed maxShakePower
        shakeDuration = Mathf.Min(shakeDuration, maxShakeDuration); // Ensure it doesn't exceed maxShakeDuration

        while (shakeDuration > 0)
        {
            // Resetting before each offset keeps the shake from drifting away from the rest
            // position.
            transform.position = originalPos;
            Vector2 shake = Random.insideUnitCircle * shakePower;
            transform.position = new Vector3(transform.position.x + shake.x, transform.position.y + shake.y, transform.position.z);
            shakeDuration -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        transform.position = originalPos;
    }
}
