/*
 * Moves a pickup coin through two flights. ThrowMe places the coin and starts Fly, which eases it
 * to a landing point and then marks it active. Hooray starts GetInMyWallet, which deactivates the
 * coin at once, hides its shadow and floats it half a unit upward while fading it out. isActive
 * and isFlying are public flags that other code reads, and GameManager.SetCoins is called each
 * time isActive changes. Update ties the sprite's sorting order to its height on screen.
 */
using System.Collections;
using UnityEngine;

public class Coin : MonoBehaviour
{
    [SerializeField] private AnimationCurve disappearCurve;
    [SerializeField] private AnimationCurve flyCurve;
    [SerializeField] private Transform shadow;
    [SerializeField] private int value = 1;
    [SerializeField] private float flyTime = 1.0f;

    public bool isActive = false;
    public bool isFlying = false;

    void Start()
    {

    }

    void Update()
    {
        // Lower objects draw in front. For example, y = 1.234 gives 123, which is negated to -123,
        // so a coin further down the screen gets a higher order.
        GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(transform.position.y * 100) * -1;
    }

    public int GetValue()
    {
        return value;
    }
    public void Hooray()
    {
        StartCoroutine(GetInMyWallet());
    }

    public IEnumerator GetInMyWallet()
    {
        isFlying = true;

        float flyStartTime = Time.time;
        Vector3 startPosition = transform.position;
        Vector3 finishPosition = new Vector3(startPosition.x, startPosition.y + 0.5f, startPosition.z);
        isActive = false;
        GameManager.instance.SetCoins();

        shadow.gameObject.SetActive(false);
        GetComponent<Animator>().speed = 2.0f;

        while (isFlying)
        {
            float lerp = Time.time - flyStartTime;
            if (lerp < flyTime)
            {
                lerp = lerp / flyTime;
            }
            else
            {
                lerp = 1;
            }

            Color newColor = GetComponent<SpriteRenderer>().color;
            // Alpha reaches zero once the curve reaches 0.1, so the coin vanishes early in its
            // rise.
            newColor.a = 1 - (disappearCurve.Evaluate(lerp) * 10);
            GetComponent<SpriteRenderer>().color = newColor;

            // Each frame moves the coin by the curve's fraction of the remaining gap, not of the
            // whole path, so the motion compounds. When the curve gives 1, the coin lands on
            // finishPosition in a single step.
            float newX = ((finishPosition.x - transform.position.x) * disappearCurve.Evaluate(lerp)) + transform.position.x;
            float newY = ((finishPosition.y - transform.position.y) * disappearCurve.Evaluate(lerp)) + transform.position.y;

            Vector3 newPos = new Vector3(newX, newY, transform.position.z);
            transform.position = newPos;

            // Unity's Vector3 equality is approximate, so this can succeed after the final full
            // step despite float rounding.
            if (transform.position == finishPosition)
            {
                isFlying = false;
            }

            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }

    public void ThrowMe(Vector3 center, float radius)
    {
        transform.position = new Vector3(center.x, center.y, transform.position.z);

        bool isOutsideRadius = false;
        // Picks a random screen pixel and converts it to world space. Integer Random.Range
        // excludes the upper bound.
        Vector3 tempPos = Camera.main.ScreenToWorldPoint(new Vector3(Random.Range(0, Screen.width), Random.Range(0, Screen.height), 0));
        while (!isOutsideRadius)
        {
            // Resamples until the point is at least radius away from center, so thrown coins land
            // outside a circle around the source.
            if (Mathf.Sqrt(Mathf.Pow(Mathf.Abs(tempPos.x - center.x), 2) + Mathf.Pow(Mathf.Abs(tempPos.y - center.y), 2)) < radius)
            {
                isOutsideRadius = false;
                tempPos = Camera.main.ScreenToWorldPoint(new Vector3(Random.Range(0, Screen.width), Random.Range(0, Screen.height), 0));
            }
            else
            {
                isOutsideRadius = true;
            }
        }

        GetComponent<Animator>().speed = 0.75f;

        Color newColor = GetComponent<SpriteRenderer>().color;
        newColor.a = 1.0f;
        GetComponent<SpriteRenderer>().color = newColor;
        // Keeps the coin's own z, so only x and y change during flight.
        StartCoroutine(Fly(new Vector3(tempPos.x, tempPos.y, transform.position.z)));
    }

    /// <summary>
    /// Works like the radius overload but with a fixed landing point and no sampling.
    /// </summary>
    public void ThrowMe(Vector3 from, Vector3 to)
    {
        transform.position = new Vector3(from.x, from.y, transform.position.z);

        GetComponent<Animator>().speed = 0.75f;

        Color newColor = GetComponent<SpriteRenderer>().color;
        newColor.a = 1.0f;
        GetComponent<SpriteRenderer>().color = newColor;
        StartCoroutine(Fly(new Vector3(to.x, to.y, transform.position.z)));
    }

    private IEnumerator Fly(Vector3 position)
    {
        float flyStartTime = Time.time;
        // Each throw takes a random 0.6 to 8 seconds, so coins from one burst land at different
        // times.
        float randomTimeToFly = Random.Range(0.6f, 8.0f);

        isFlying = true;

        while (transform.position != position)
        {
            float lerp = Time.time - flyStartTime;
            if (lerp < randomTimeToFly)
            {
                lerp = lerp / randomTimeToFly;
            }
            else
            {
                lerp = 1;
            }

            // lerp is elapsed time over duration, applied to the remaining gap. At 0.3 s of a 3 s
            // flight, the coin covers 10% of what is left this frame. Once lerp is 1, it lands
            // exactly.
            float newX = ((position.x - transform.position.x) * lerp) + transform.position.x;
            float newY = ((position.y - transform.position.y) * lerp) + transform.position.y;

            Vector3 newPos = new Vector3(newX, newY, transform.position.z);
            transform.position = newPos;

            yield return new WaitForEndOfFrame();
        }

        isFlying = false;
        // The coin becomes collectable only after landing, since Enemy targets only coins whose
        // isActive is true.
        isActive = true;
        GameManager.instance.SetCoins();
    }
    
}
