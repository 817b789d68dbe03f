/*
 * Drives the player's Character each frame: it moves on keyboard axes within GameManager's screen
 * bounds, aims at the mouse, punches on mouse buttons and throws a coin on Jump. Health doubles as
 * coin count, since throwing costs one point and a pickup adds the coin's value, and each change
 * goes to HealthBar. While isInvuln is set, the sprite flickers until invulnerableTime has passed.
 * On death it tells GameManager to show the lose screen.
 */
using UnityEngine;

public class Player : Character
{
    /// <summary>
    /// Zero means no invulnerability window is being timed; otherwise it holds the window's start
    /// time.
    /// </summary>
    private float timer;
    private bool skipFrame = false;
    private float invulnerableTime = 0.65f;

    // Start is called before the first frame update
    void Start()
    {
        base.Start();
        HealthBar.instance.UpdateHealth(maxHealth, health);
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();

        if (isInvuln)
        {
            if (timer == 0)
            {
                timer = Time.time;
            }

            float t = Time.time - timer;
            Color col = GetComponent<SpriteRenderer>().color;

            // Alpha toggles between 1 and 0.4 only every other frame, so the flicker runs at half
            // the frame rate.
            if (!skipFrame)
            {
                if (col.a == 1)
                {
                    col.a = 0.4f;
                }
                else
                {
                    col.a = 1;
                }

                GetComponent<SpriteRenderer>().color = col;
            }

            skipFrame = !skipFrame;

            // When the window ends, the timer is reset to 0 and alpha is set back to full, so the
            // next window starts cleanly.
            if (t >= invulnerableTime)
            {
                isInvuln = false;
                timer = 0;
                col.a = 1;
                GetComponent<SpriteRenderer>().color = col;
            }
        }

        // lastPosition is stored before moving, so it holds this frame's starting point.
        if (!isRolling && !isDead)
        {
            lastPosition = transform.position;
            transform.position = GetUpdatedPosition(GetInputs());

            // A throw needs health above 1, so throwing never lowers health below 1.
            if (Input.GetButtonDown("Jump") && health > 1)
            {
                CoinThrow();
            }
        }
    }

    private void CoinThrow()
    {
        GameObject coin = null;
        GameObject[] coins = GameObject.FindGameObjectsWithTag("Coin");

        foreach (GameObject gm in coins)
        {
            // A coin is reused if it is inactive or not in play, and not in flight; when several
            // match, the last one found is used.
            if (!gm.activeSelf || !gm.GetComponent<Coin>().isActive)
                if (!gm.GetComponent<Coin>().isFlying)
                    coin = gm;
        }

        if (coin == null)
        {
            coin = GameManager.instance.AddCoin(transform.position);
        }

        coin.GetComponent<Coin>().ThrowMe(transform.position, GetMousePosition());
        // A throw costs one point of health, which HealthBar shows at once.
        health--;
        HealthBar.instance.UpdateHealth(maxHealth, health);
    }

    public override void CoinPickup(GameObject coin)
    {
        Coin coinScript = coin.GetComponent<Coin>();
        health += coinScript.GetValue();
        HealthBar.instance.UpdateHealth(maxHealth, health);
        GameManager.instance.PlayCoinCollect();
        coinScript.Hooray();
    }

    private Vector2 GetInputs()
    {
        Vector2 _keyboard = GetKeyboardInput();
        Vector2 _mouse = GetMousePosition();

        target = _mouse;

        if (Input.GetMouseButtonDown(0))
        {
            ThrowPunchLeft();
        }

        if (Input.GetMouseButtonDown(1))
        {
            ThrowPunchRight();
        }

        return _keyboard;
    }

    private Vector2 GetKeyboardInput()
    {
        return new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
    }

    private Vector3 GetMousePosition()
    {
        // The ray's origin is the world-space point under the cursor on the camera's near plane.
        return Camera.main.ScreenPointToRay(Input.mousePosition).origin;
    }

    private Vector3 GetUpdatedPosition(Vector2 _keyboard)
    {
        float x = transform.position.x + _keyboard.x * movementSpeed * Time.deltaTime;
        float y = transform.position.y + _keyboard.y * movementSpeed * Time.deltaTime;

        // Each axis is clamped to GameManager's screen corners, and the returned position has z of
        // 0.
        if (x < GameManager.instance.screenMin.x)
        {
            x = GameManager.instance.screenMin.x;
        }
        else if (x > GameManager.instance.screenMax.x)
        {
            x = GameManager.instance.screenMax.x;
        }

        if (y < GameManager.instance.screenMin.y)
        {
            y = GameManager.instance.screenMin.y;
        }
        else if (y > GameManager.instance.screenMax.y)
        {
            y = GameManager.instance.screenMax.y;
        }

        return new Vector3(x, y);
    }

    public override void YouDied()
    {
        GameManager.instance.PlayDeath();

        // Sorting order falls as y rises, so lower bodies draw in front, and the fists sit one
        // step behind the body.
        GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(transform.position.y * 100) * -1;
        fistLeft.GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(transform.position.y * 100) * -1 - 1;
        fistRight.GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(transform.position.y * 100) * -1 - 1;

        animator.SetBool("isDead", true);

        fistLeft.GetComponent<Fist>().SetPosition("Dead");
        fistRight.GetComponent<Fist>().SetPosition("Dead");

        isDead = true;

        legs.SetActive(false);

        GameManager.instance.Lose();
    }
}
