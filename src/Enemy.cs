/*
 * Runs an enemy Character that chases the player, detours toward active coins within reach, and
 * punches when the player is in range. When the player dies or its purse reaches fill, the enemy
 * picks an off-screen exit point and walks there. It then deactivates, spawning two enemies if the
 * player is still alive. YouDied updates GameManager's counts, spawns an enemy when none remain,
 * and drops one coin per purse unit; KillMe applies only the dead visuals. Base Start and Update
 * are called before the enemy's own logic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : Character
{
    /// <summary>
    /// purse counts held coins. Reaching fill ends the enemy's hunt.
    /// </summary>
    [SerializeField] private int purse = 0;
    [SerializeField] private int fill = 4;
    private bool isFinished = false;
    private bool hasExited = false;

    void Start()
    {
        base.Start();

        target = GameManager.instance.GetPlayer().transform.position;
        health = maxHealth;
        // Integer Random.Range excludes 2, so this adds 0 or 1.
        purse += Random.Range(0, 2);
    }

    void Update()
    {
        base.Update();

        if (!isDead)
        {
            lastPosition = transform.position;

            if (!isFinished)
            {
                // Once the player is dead the enemy stops hunting, and isFinished is never reset
                // in this class.
                if (GameManager.instance.GetPlayer().GetComponent<Character>().isDead)
                {
                    isFinished = true;
                    RunAway();
                }
                else
                {
                    target = GameManager.instance.GetPlayer().transform.position;
                }

                // Coins take priority over attacking: while any coin is in range, the punch branch
                // below is skipped.
                if (!isRolling && !isAttacking && coinsInRange.Count > 0)
                {
                    // The sphere radius scales with the enemy's x scale. The first collider that
                    // is a tracked, active coin becomes the target, overriding the player position
                    // set above.
                    Collider[] arroundMe = Physics.OverlapSphere(transform.position, (transform.localScale.x * coinRadius));
                   
                    if (arroundMe.Length > 0)
                    {
                        for (int i = 0; i < arroundMe.Length; i++)
                        {
                            if (coinsInRange.Contains(arroundMe[i].gameObject) && arroundMe[i].transform.GetComponent<Coin>().isActive)
                            {
                                target = arroundMe[i].transform.position;
                                break;
                            }
                        }
                    }
                }
                else if (!isRolling && !isAttacking && charsInRange.Contains(GameManager.instance.GetPlayer()))
                {
                    isAttacking = true;
                    // Gives 0 or 1, so each fist has an even chance.
                    int randomInt = Random.Range(0, 2);
                    if (randomInt == 1)
                    {
                        ThrowPunchLeft();
                    }
                    else
                    {
                        ThrowPunchRight();
                    }   
                }
            }

            if (!isRolling && !isAttacking)
            {
                float diffX = target.x - transform.position.x;
                float diffY = target.y - transform.position.y;
                // Each axis moves at full movementSpeed by sign alone. Diagonal motion is
                // therefore faster than straight motion, and paths run at 45 degrees until one
                // axis lines up.
                float changeX = Mathf.Sign(diffX) * movementSpeed * Time.deltaTime;
                float changeY = Mathf.Sign(diffY) * movementSpeed * Time.deltaTime;
                float updatedX = transform.position.x + changeX;
                float updatedY = transform.position.y + changeY;

                // Snaps to the target when a step would overshoot. For example, with 0.02 left on
                // x and a 0.05 step, updatedX becomes target.x. This also catches a zero gap,
                // where Mathf.Sign returns 1.
                if (Mathf.Abs(transform.position.x - updatedX) > Mathf.Abs(transform.position.x - target.x))
                {
                    updatedX = target.x;
                }

                if (Mathf.Abs(transform.position.y - updatedY) > Mathf.Abs(transform.position.y - target.y))
                {
                    updatedY = target.y;
                }

                // The two-argument constructor sets z to 0.
                transform.position = new Vector3(updatedX, updatedY);

                if (isFinished)
                {
                    float distance = Vector2.Distance(transform.position, target);
                    // Within half a unit of the exit point, the enemy leaves the scene.
                    if (distance <= 0.5f)
                    {
                        if (!hasExited && !GameManager.instance.GetPlayer().GetComponent<Character>().isDead)
                        {
                            GameManager.instance.SpawnEnemy();
                            GameManager.instance.SpawnEnemy();
                            transform.gameObject.SetActive(false);
                        }

                        transform.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public override void CoinPickup(GameObject coin)
    {
        Coin coinScript = coin.GetComponent<Coin>();
        purse += coinScript.GetValue();

        GameManager.instance.PlayEnemyCoinCollect();
        coinScript.Hooray();

        // With fill 4 and a starting purse of 1, three value-1 coins trigger the exit.
        if (purse >= fill)
        {
            isFinished = true;
            RunAway();
        }

    }

    /// <summary>
    /// Marks the enemy as exited, spawns one enemy after 0.25 s and another after a further 1 s,
    /// then deactivates.
    /// </summary>
    private IEnumerator CallForHelp()
    {
        hasExited = true;

        yield return new WaitForSeconds(0.25f);

        GameManager.instance.SpawnEnemy();

        yield return new WaitForSeconds(1.0f);

        GameManager.instance.SpawnEnemy();
        transform.gameObject.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Chooses the screen edge facing away from the player along the dominant axis. It targets a
    /// point past that edge by half the collider size plus one unit, so the enemy walks fully off
    /// screen. For example, diffX 1 and diffY 3 mean the player is above, so the bottom edge is
    /// chosen.
    /// </summary>
    private void RunAway()
    {
        float diffX = GameManager.instance.GetPlayer().transform.position.x - transform.position.x;
        float diffY = GameManager.instance.GetPlayer().transform.position.y - transform.position.y;

        Bounds bounds = GetComponent<SphereCollider>().bounds;

        if (diffY >= 0 && Mathf.Abs(diffY) >= Mathf.Abs(diffX))
        {
            Vector3 tempPos = Camera.main.ScreenToWorldPoint(new Vector3(Random.Range(0, Screen.width), 0, 0));
            target = new Vector3(tempPos.x, tempPos.y - (bounds.size.y / 2) - 1.0f, transform.position.z);
        }
        else if (diffY < 0 && Mathf.Abs(diffY) >= Mathf.Abs(diffX))
        {
            Vector3 tempPos = Camera.main.ScreenToWorldPoint(new Vector3(Random.Range(0, Screen.width), Screen.height, 0));
            target = new Vector3(tempPos.x, tempPos.y + (bounds.size.y / 2) + 1.0f, transform.position.z);
        }
        else if (diffX < 0 && Mathf.Abs(diffY) < Mathf.Abs(diffX))
        {
            Vector3 tempPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Random.Range(0, Screen.height), 0));
            target = new Vector3(tempPos.x + (bounds.size.x / 2) + 1.0f, tempPos.y, transform.position.z);
        }
        else
        {
            Vector3 tempPos = Camera.main.ScreenToWorldPoint(new Vector3(0, Random.Range(0, Screen.height), 0));
            target = new Vector3(tempPos.x - (bounds.size.x / 2) - 1.0f, tempPos.y, transform.position.z);
        }
    }

    public override void YouDied()
    {
        GameManager.instance.PlayEnemyDeath();

        // Sorts 50 below its standing order, so the body draws behind characters near the same
        // height.
        GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(transform.position.y * 100) * -1 - 50;

        fistLeft.SetActive(false);
        fistRight.SetActive(false);
        legs.SetActive(false);

        animator.SetBool("isDead", true);
        isDead = true;
        GameManager.instance.SetEnemies();
        GameManager.instance.SetCharacters();
        GameManager.instance.AddKill(1);

        // Spawns a replacement when GetEnemies reports none left.
        if (GameManager.instance.GetEnemies().Count == 0)
        {
            GameManager.instance.SpawnEnemy();
        }

        /* Drop coins */
        for (int i = 0; i < purse; i++)
        {
            DropCoin();
        }
    }

    /// <summary>
    /// Applies the same dead visuals as YouDied but without sound, GameManager updates, kill credit
    /// or coin drops.
    /// </summary>
    public void KillMe()
    {
        GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(transform.position.y * 100) * -1 - 50;

        fistLeft.SetActive(false);
        fistRight.SetActive(false);
        legs.SetActive(false);

        animator.SetBool("isDead", true);

        isDead = true;
    }
}
