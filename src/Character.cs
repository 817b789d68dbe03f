/*
 * Drives a fighting character: each frame a live character refreshes the opposing characters and
 * coins within reach, picks up a touching coin, turns to face its target and re-sorts its sprites
 * by height on screen. Punches run as a chain of coroutines (charge, then throw, then return)
 * linked by the left and right flags, so each fist has at most one punch in flight, and a landed
 * punch calls the victim's TakeHit. TakeHit cuts health, knocks the victim away with a roll,
 * shakes the main camera and, for the player, scatters coins. Coin pickup and death are left to
 * subclasses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Character : MonoBehaviour
{
    [SerializeField]
    protected float armLength = 2;
    [SerializeField]
    protected float movementSpeed = 0.1f;
    [SerializeField]
    protected float punchSpeed = 0.2f;
    [SerializeField]
    protected float chargeSpeed = 1;
    [SerializeField]
    protected float inRangeRadius = 2;
    [SerializeField]
    protected float coinRadius = 2;

    [SerializeField]
    protected GameObject fistLeft;
    [SerializeField]
    protected GameObject fistRight;
    [SerializeField]
    protected GameObject legs;

    [SerializeField]
    protected AnimationCurve rollCurve;
    [SerializeField]
    protected AnimationCurve punchCurve;

    [SerializeField]
    protected float strength;
    [SerializeField]
    protected float minSpeed;
    [SerializeField]
    protected float maxSpeed;

    protected Animator animator;
    /// <summary>
    /// World point the character faces and punches toward; Update picks the facing from it and
    /// ThrowPunch aims at it.
    /// </summary>
    protected Vector2 target;

    /// <summary>
    /// Rest positions of the fists in local space, captured in Start and re-captured on every
    /// facing change; ReturnPunch brings a fist back to these.
    /// </summary>
    protected Vector3 fistLeftPosition;
    protected Vector3 fistRightPosition;

    /// <summary>
    /// Rebuilt from scratch every frame by GetCharsInRange and GetCoinsInRange, so they only hold
    /// what was in range on the last Update.
    /// </summary>
    protected List<GameObject> charsInRange = new List<GameObject>();
    protected List<GameObject> coinsInRange = new List<GameObject>();

    protected Vector3 lastPosition;

    protected bool isAttacking = false;
    protected bool isChargingLeft;
    protected bool isChargingRight;
    protected bool isPunchingLeft;
    protected bool isPunchingRight;
    protected bool canReturnPunchLeft;
    protected bool canReturnPunchRight;
    protected bool isRolling = false;
    public bool isDead = false;
    public bool isInvuln = false;
    protected bool rollInterrupt = false;

    protected bool isFacingRight = false;

    protected enum Direction { Up, Down, Left, Right };
    protected Direction direction = Direction.Down;

    public float maxHealth = 100f;
    public float health;

    /// <summary>
    /// Caches the animator and the starting fist rest poses; Update and the punch coroutines rely
    /// on these being set first.
    /// </summary>
    protected void Start()
    {
        animator = GetComponent<Animator>();

        fistLeftPosition = fistLeft.transform.localPosition;
        fistRightPosition = fistRight.transform.localPosition;
    }

    protected void Update()
    {
        if (!isDead)
        {
            GetCharsInRange();
            GetCoinsInRange();

            float x = target.x - transform.position.x;
            float y = target.y - transform.position.y;

            int fistLeftOrder = 1;
            int fistRightOrder = 1;

            // At most one coin is picked up per frame: the first overlapping collider that is both
            // in range and an active coin wins, using this character's own sphere collider radius
            // scaled by its x scale.
            if (coinsInRange.Count > 0)
            {
                Collider[] hitColliders = Physics.OverlapSphere(transform.position, transform.localScale.x * GetComponent<SphereCollider>().radius);
                if (hitColliders.Length > 0)
                {
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (coinsInRange.Contains(hitColliders[i].gameObject) && (hitColliders[i].gameObject.GetComponent<Coin>().isActive))
                        {
                            CoinPickup(hitColliders[i].gameObject);
                            break;
                        }
                    }
                }
            }

            // The dominant axis of the offset to the target sets the facing, and ties go to the
            // vertical; for example x = 3, y = -3 gives Down. The direction != checks make the
            // animator triggers fire once per change rather than every frame.
            if (direction != Direction.Up && (y >= 0) && (Mathf.Abs(y) >= Mathf.Abs(x)))
            {
                direction = Direction.Up;

                animator.SetTrigger("goUp");
                legs.GetComponent<Animator>().SetTrigger("goUp");
                fistLeft.GetComponent<Fist>().SetPosition("Up");
                fistRight.GetComponent<Fist>().SetPosition("Up");
                // Re-read after SetPosition moves the fists, so a punch in flight returns to the
                // new rest pose (ReturnPunch watches these fields).
                fistLeftPosition = fistLeft.transform.localPosition;
                fistRightPosition = fistRight.transform.localPosition;
            }
            else if (direction != Direction.Down && (y < 0) && (Mathf.Abs(y) >= Mathf.Abs(x)))
            {
                direction = Direction.Down;

                animator.SetTrigger("goDown");
                legs.GetComponent<Animator>().SetTrigger("goDown");
                fistLeft.GetComponent<Fist>().SetPosition("Down");
                fistRight.GetComponent<Fist>().SetPosition("Down");
                fistLeftPosition = fistLeft.transform.localPosition;
                fistRightPosition = fistRight.transform.localPosition;
            }
            else if (direction != Direction.Left && (x < 0) && (Mathf.Abs(y) < Mathf.Abs(x)))
            {
                direction = Direction.Left;

                animator.SetTrigger("goLeft");
                legs.GetComponent<Animator>().SetTrigger("goLeft");
                fistLeft.GetComponent<Fist>().SetPosition("Left");
                fistRight.GetComponent<Fist>().SetPosition("Left");
                fistLeftPosition = fistLeft.transform.localPosition;
                fistRightPosition = fistRight.transform.localPosition;
            }
            else if (direction != Direction.Right && (x >= 0) && (Mathf.Abs(y) < Mathf.Abs(x)))
            {
                direction = Direction.Right;

                animator.SetTrigger("goRight");
                legs.GetComponent<Animator>().SetTrigger("goRight");
                fistLeft.GetComponent<Fist>().SetPosition("Right");
                fistRight.GetComponent<Fist>().SetPosition("Right");
                fistLeftPosition = fistLeft.transform.localPosition;
                fistRightPosition = fistRight.transform.localPosition;
            }

            // The legs animate while the position differs from lastPosition.
            if (transform.position == lastPosition)
            {
                legs.GetComponent<Animator>().SetBool("isMoving", false);
            }
            else
            {
                legs.GetComponent<Animator>().SetBool("isMoving", true);
            }

            // Offsets that put each fist just in front of (+1) or behind (-1) the body; facing Up
            // hides both fists behind it, and facing sideways hides the far fist.
            if (direction == Direction.Up)
            {
                fistLeftOrder = -1;
                fistRightOrder = -1;
            }
            else if (direction == Direction.Down)
            {
                fistLeftOrder = 1;
                fistRightOrder = 1;
            }
            else if (direction == Direction.Left)
            {
                fistLeftOrder = -1;
                fistRightOrder = 1;
            }
            else if (direction == Direction.Right)
            {
                fistLeftOrder = 1;
                fistRightOrder = -1;
            }

            // Lower on screen draws on top: y = 1.234 gives round(123.4) = 123, so order -123, and
            // the fists get -124 or -122 from the offsets above.
            GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(transform.position.y * 100) * -1;
            legs.GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(transform.position.y * 100) * -1;
            fistLeft.GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(transform.position.y * 100) * -1 + fistLeftOrder;
            fistRight.GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(transform.position.y * 100) * -1 + fistRightOrder;
        }
    }

    /// <summary>
    /// Distance is measured with Vector2, so z is ignored; the list is cleared first so coins that
    /// left the radius drop out.
    /// </summary>
    protected void GetCoinsInRange()
    {
        coinsInRange.Clear();
        if (GameManager.instance.GetCoins().Count > 0)
        {
            for (int i = 0; i < GameManager.instance.GetCoins().Count; i++)
            {
                float distance = Vector2.Distance(transform.position, GameManager.instance.GetCoins()[i].transform.position);

                if (distance <= coinRadius)
                {
                    coinsInRange.Add(GameManager.instance.GetCoins()[i]);
                }
            }
        }
    }

    /// <summary>
    /// Only characters with a different tag, other than this one and not dead, count as targets, so
    /// same-tag characters never hit each other.
    /// </summary>
    protected void GetCharsInRange()
    {
        charsInRange.Clear();

        if (GameManager.instance.GetCharacters().Count > 0)
        {
            for (int i = 0; i < GameManager.instance.GetCharacters().Count; i++)
            {
                if (gameObject.tag != GameManager.instance.GetCharacters()[i].tag && (GameManager.instance.GetCharacters()[i] != gameObject) && !GameManager.instance.GetCharacters()[i].GetComponent<Character>().isDead)
                {
                    float distance = Vector2.Distance(transform.position, GameManager.instance.GetCharacters()[i].transform.position);

                    if (distance <= inRangeRadius)
                    {
                        charsInRange.Add(GameManager.instance.GetCharacters()[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Editor aid: the reach circle turns red while any target is in range.
    /// </summary>
    protected void OnDrawGizmos()
    {
        if (charsInRange.Count > 0)
        {
            Gizmos.color = Color.red;
        }
        else
        {
            Gizmos.color = Color.white;
        }
        Gizmos.DrawWireSphere(transform.position, inRangeRadius);
    }

    /// <summary>
    /// Starting a charge only if none is running stops a second ChargePunch coroutine for the same
    /// fist.
    /// </summary>
    protected void ChargePunchLeft()
    {
        if (!isChargingLeft)
        {
            print("???");
            isChargingLeft = true;
            StartCoroutine(ChargePunch(fistLeft));
        }
    }

    protected void ChargePunchRight()
    {
        if (!isChargingRight)
        {
            isChargingRight = true;
            StartCoroutine(ChargePunch(fistRight));
        }
    }

    /// <summary>
    /// Clearing the charge flag here lets the next charge start, while isPunchingLeft blocks a new
    /// throw until ReturnPunch finishes and resets it.
    /// </summary>
    protected void ThrowPunchLeft()
    {
        isChargingLeft = false;
        if (!isPunchingLeft)
        {
            isPunchingLeft = true;
            StartCoroutine(ThrowPunch(fistLeft));
        }
    }

    protected void ThrowPunchRight()
    {
        isChargingRight = false;
        if (!isPunchingRight)
        {
            isPunchingRight = true;
            StartCoroutine(ThrowPunch(fistRight));
        }
    }

    /// <summary>
    /// canReturnPunchLeft is only set when ThrowPunch ends, so calls before the punch has landed or
    /// reached its end do nothing.
    /// </summary>
    protected void ReturnPunchLeft()
    {
        if(canReturnPunchLeft)
        {
            StartCoroutine(ReturnPunch(fistLeft));
        }
    }

    protected void ReturnPunchRight()
    {
        if (canReturnPunchRight)
        {
            StartCoroutine(ReturnPunch(fistRight));
        }
    }

    /// <summary>
    /// Returns the first collider overlapping the fist's sphere that belongs to a target in range
    /// and is not invulnerable, or null; with no targets in range it skips the physics query
    /// entirely.
    /// </summary>
    private Collider CheckPunchLand(GameObject fist)
    {
        Collider attackedCharCollider = null;

        if (charsInRange.Count > 0)
        {
            Collider[] hitColliders = Physics.OverlapSphere(fist.transform.position, fist.transform.localScale.x * fist.GetComponent<SphereCollider>().radius);
            if (hitColliders.Length > 0)
            {
                for (int i = 0; i < hitColliders.Length; i++)
                {
                    if (charsInRange.Contains(hitColliders[i].gameObject) && !hitColliders[i].GetComponent<Character>().isInvuln)
                    {
                        attackedCharCollider = hitColliders[i];
                        break;
                    }
                }
            }
        }

        return attackedCharCollider;
    }

    /// <summary>
    /// Waits one frame end and then throws the matching fist.
    /// </summary>
    public IEnumerator ChargePunch(GameObject fist)
    {
        yield return new WaitForEndOfFrame();

        if (fist == fistLeft)
        {
            ThrowPunchLeft();
        }
        else if (fist == fistRight)
        {
            ThrowPunchRight();
        }
    }

    public IEnumerator ThrowPunch(GameObject fist)
    {
        // Converts the target into the fist's local space, scales it by the fist's scale, adds it
        // to the rest position and clamps the whole vector to armLength; with armLength 2 a result
        // of (3, 4, 0) becomes (1.2, 1.6, 0).
        Vector3 endPosition = fist.transform.InverseTransformPoint(target);
        endPosition = Vector3.ClampMagnitude(new Vector3(fist.transform.localPosition.x + endPosition.x * fist.transform.localScale.x, fist.transform.localPosition.y + endPosition.y * fist.transform.localScale.y, fist.transform.localPosition.z), armLength);
        float startTime = Time.time;
        bool hasLanded = false;

        // Each frame moves the fist a curve-weighted share of the remaining gap from where it is
        // now, so the motion eases in; once f reaches 1 the fist lands exactly on endPosition if
        // punchCurve(1) is 1. The loop ends on the first hit or on reaching the end point.
        while (!hasLanded)
        {
            float f = Time.time - startTime;
            if (f < punchSpeed)
            {
                f /= punchSpeed;
            }
            else
            {
                f = 1;
            }

            float x = ((endPosition.x - fist.transform.localPosition.x) * punchCurve.Evaluate(f)) + fist.transform.localPosition.x;
            float y = ((endPosition.y - fist.transform.localPosition.y) * punchCurve.Evaluate(f)) + fist.transform.localPosition.y;

            Vector3 punchPosition = new Vector3(x, y, fist.transform.localPosition.z);
            // Length of this frame's step, passed to TakeHit as the force of the blow.
            float distance = Vector3.Distance(fist.transform.localPosition, punchPosition);

            fist.transform.localPosition = punchPosition;

            Collider attackedCharCollider = CheckPunchLand(fist);
            if (attackedCharCollider)
            {
                hasLanded = true;
                attackedCharCollider.GetComponent<Character>().TakeHit(fist, distance, strength);
            }
            else
            {
                if (fist.transform.localPosition == endPosition)
                {
                    hasLanded = true;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        // Unlocks and starts the return of the fist that was thrown.
        if (fist == fistLeft)
        {
            canReturnPunchLeft = true;
            ReturnPunchLeft();
        }
        else if (fist == fistRight)
        {
            canReturnPunchRight = true;
            ReturnPunchRight();
        }
    }

    /// <summary>
    /// Eases the fist back toward its rest pose with the same time-and-curve scheme as ThrowPunch,
    /// picking up a new rest pose if the facing changes mid-return. When punchSpeed has elapsed it
    /// snaps to the pose; afterwards it resets that fist's punch flags and isAttacking so a new
    /// punch can start.
    /// </summary>
    public IEnumerator ReturnPunch(GameObject fist)
    {
        Vector3 originalPosition;

        if (fist == fistLeft)
        {
            originalPosition = fistLeftPosition;
        }
        else
        {
            originalPosition = fistRightPosition;
        }

        Vector3 lastOriginalPosition = originalPosition;
        float startTime = Time.time;
        float f = 0;


        while (fist.transform.localPosition != originalPosition && (f != 1))
        {
            f = Time.time - startTime;

            if ((fist == fistLeft) && (fistLeftPosition != lastOriginalPosition))
            {
                originalPosition = fistLeftPosition;
            }
            else if ((fist == fistRight) && (fistRightPosition != lastOriginalPosition))
            {
                originalPosition = fistRightPosition;
            }

            if (f < punchSpeed)
            {
                f /= punchSpeed;
                float x = ((originalPosition.x - fist.transform.localPosition.x) * punchCurve.Evaluate(f)) + fist.transform.localPosition.x;
                float y = ((originalPosition.y - fist.transform.localPosition.y) * punchCurve.Evaluate(f)) + fist.transform.localPosition.y;

                Vector3 punchPosition = new Vector3(x, y, fist.transform.localPosition.z);

                fist.transform.localPosition = punchPosition;
            }
            else
            {
                f = 1;
                fist.transform.localPosition = originalPosition;
            }
            yield return new WaitForEndOfFrame();
        }

        fist.transform.localPosition = originalPosition;

        if (fist == fistLeft)
        {
            isPunchingLeft = false;
            canReturnPunchLeft = false;
        }
        else if (fist == fistRight)
        {
            isPunchingRight = false;
            canReturnPunchRight = false;
        }

        isAttacking = false;
    }

    /// <summary>
    /// Applies a blow from fist: a roll in progress is told to stop, health falls by str and is
    /// floored at 0 (YouDied on reaching it, otherwise the punch sound plays), and the victim is
    /// knocked back along the fist-to-body vector by one more such length.
    /// </summary>
    public void TakeHit(GameObject fist, float force, float str)
    {
        if (isRolling)
        {
            rollInterrupt = true;
        }

        health -= str;

        if (health <= 0)
        {
            health = 0;
            YouDied();
        }
        else
        {
            GameManager.instance.PlayPunch();
        }

        Vector3 additionalSpace = transform.position - fist.transform.position;

        StartCoroutine(RollToPosition(new Vector3(transform.position.x + additionalSpace.x, transform.position.y + additionalSpace.y, transform.position.z)));

        // Damage taken so far as a fraction of max health, so shakes grow as health drops: with
        // maxHealth 100 and health 70 the intensity is 0.3, which Cam turns into 0.75 * 0.3 =
        // 0.225 power.
        float intensity = (maxHealth - health) / maxHealth;

        // Start the camera shake coroutine
        StartCoroutine(Camera.main.GetComponent<Cam>().ShakeCamera(intensity));

        // Only the player becomes invulnerable (CheckPunchLand then skips it), updates the health
        // bar and drops coins, one per started unit of strength: str 10 drops 10, str 2.5 drops 3
        // (i = 0, 1, 2).
        if (CompareTag("Player"))
        {
            isInvuln = true;
            HealthBar.instance.UpdateHealth(maxHealth, health);
            for (int i = 0; i < str; i++)
            {
                DropCoin();
            }
        }
    }

    public IEnumerator RollToPosition(Vector3 position)
    {
        // A roll that interrupts another starts once that one has seen the flag and stopped.
        while (isRolling)
        {
            yield return new WaitForEndOfFrame();
        }

        // The target point is fixed at the start, and each frame moves a rollCurve-weighted share
        // of the remaining distance; the roll ends on arriving or when TakeHit raised
        // rollInterrupt, and clearing both flags lets a queued roll begin.
        float startTime = Time.time;
        isRolling = true;

        while (isRolling)
        {
            float f = Time.time - startTime;
            if (f < chargeSpeed)
            {
                f /= chargeSpeed;
            }
            else
            {
                f = 1;
            }

            float x = ((position.x - transform.position.x) * rollCurve.Evaluate(f)) + transform.position.x;
            float y = ((position.y - transform.position.y) * rollCurve.Evaluate(f)) + transform.position.y;

            Vector3 rollPosition = new Vector3(x, y, transform.position.z);
            transform.position = rollPosition;

            if (transform.position == position || rollInterrupt)
            {
                isRolling = false;
                rollInterrupt = false;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Reuses a tagged coin that is inactive and not flying, taking the last such coin found, and
    /// asks GameManager to create one only when none qualifies; the coin is then thrown from this
    /// character's position within inRangeRadius.
    /// </summary>
    public void DropCoin()
    {
        GameObject coinToDrop = null;
        //look for a coin already spawned on scene but disabled
        GameObject[] coins = GameObject.FindGameObjectsWithTag("Coin");
        foreach (GameObject coin in coins)
        {
            if (!coin.activeSelf || !coin.GetComponent<Coin>().isActive)
                if (!coin.GetComponent<Coin>().isFlying)
                {
                    coinToDrop = coin;
                }
        }
        //if there are no coin found, create a new one
        if (coinToDrop == null)
        {
            coinToDrop = GameManager.instance.AddCoin(transform.position);
        }
        //setting flying coin position to YouDied Character
        coinToDrop.GetComponent<Coin>().ThrowMe(transform.position, inRangeRadius);

    }

    /// <summary>
    /// Subclasses decide what picking up a coin does and what happens at zero health.
    /// </summary>
    public abstract void CoinPickup(GameObject coin);

    public abstract void YouDied();
}
