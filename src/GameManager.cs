/*
 * Runs one game scene as a singleton: it plays the music and sound effects, spawns enemies in
 * timed waves, keeps cached lists of live enemies, characters and collectible coins, and fades in
 * the win or lose screen. Awake finds the tagged screens, player, enemies and coins in the scene
 * and measures the screen in world units. Start then begins the music, spawns one enemy and starts
 * the Wave coroutine, which keeps scheduling itself while the player lives. Other scripts call the
 * Play methods for sounds, the Set methods to rebuild the lists after changes, and Win or Lose to
 * end the round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; a later GameManager destroys its own object in Awake, so
    /// other scripts reach the live one through this field.
    /// </summary>
    public static GameManager instance = null;

    [SerializeField] private AudioClip songMain;
    [SerializeField] private AudioClip sndMenuSelect;
    [SerializeField] private AudioClip sndDeath;
    [SerializeField] private AudioClip sndVictory;

    /// <summary>
    /// Each Play method picks one clip from its array at random, so each array needs at least one
    /// clip.
    /// </summary>
    [SerializeField] private AudioClip[] sndPunches;
    [SerializeField] private AudioClip[] sndCoinCollect;
    [SerializeField] private AudioClip[] sndEnemyCoinCollect;
    [SerializeField] private AudioClip[] sndEnemyDeath;

    [SerializeField] private Transform coin;
    [SerializeField] private AnimationCurve fadeCurve;

    private AudioSource audioSource;
    private GameObject player;
    private GameObject winScreen;
    private GameObject loseScreen;

    /// <summary>
    /// SpawnEnemy picks from these prefabs, and each must carry a SphereCollider because its bounds
    /// set the spawn offset.
    /// </summary>
    [SerializeField] private List<GameObject> enemyTypes = new List<GameObject>();
    /// <summary>
    /// Enemies holds live enemies only, characters holds those enemies plus the player, and coins
    /// holds collectible coins; each list is rebuilt by its Set method.
    /// </summary>
    private List<GameObject> enemies = new List<GameObject>();
    private List<GameObject> characters = new List<GameObject>();
    private List<GameObject> coins = new List<GameObject>();

    private int killCount = 0;

    /// <summary>
    /// World-space bottom-left and top-right corners of the view, filled in Awake and used by
    /// Player to clamp movement.
    /// </summary>
    public Vector2 screenMin;
    public Vector2 screenMax;

    /// <summary>
    /// The first wave waits 12.5 s, and each wave shortens the wait by 0.5 s down to minTimer.
    /// </summary>
    private int spawnCount = 1;
    private float spawnTimer = 12.5f;
    private float minTimer = 7.5f;

    private int wave = 0;

    /// <summary>
    /// Set by Win so that SpawnEnemy adds no more enemies once the round is won.
    /// </summary>
    private bool won = false;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        audioSource = GetComponent<AudioSource>();

        // Both screens must exist with a SpriteRenderer; alpha is zeroed so they start hidden and
        // their fades begin from transparent.
        winScreen = GameObject.FindGameObjectWithTag("Win");
        loseScreen = GameObject.FindGameObjectWithTag("Lose");

        Color win = winScreen.GetComponent<SpriteRenderer>().color;
        Color lose = loseScreen.GetComponent<SpriteRenderer>().color;

        win.a = 0;
        lose.a = 0;

        winScreen.GetComponent<SpriteRenderer>().color = win;
        loseScreen.GetComponent<SpriteRenderer>().color = lose;

        // SetCharacters copies the enemy list and adds the player, so it must run after SetEnemies
        // and after player is found.
        SetEnemies();

        player = GameObject.FindGameObjectWithTag("Player");
        SetCharacters();
        SetCoins();

        // Screen pixel (0,0) and (width,height) map to the view's corners in world units.
        screenMin = Camera.main.ScreenToWorldPoint(new Vector2(0, 0));
        screenMax = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
    }

    private void Start()
    {
        audioSource.Stop();
        audioSource.loop = true;
        audioSource.clip = songMain;
        audioSource.volume = 0.5f;
        audioSource.Play();

        // The first enemy comes at once; the Wave coroutine first waits spawnTimer before its
        // first wave.
        SpawnEnemy();
        StartCoroutine(Wave());
    }

    // Update is called once per frame
    void Update()
    {
        // Cancel returns to the Menu scene and R reloads the Game scene, both at any time.
        if (Input.GetButtonDown("Cancel"))
        {
            SceneManager.LoadScene("Menu");
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            SceneManager.LoadScene("Game");
        }
    }

    IEnumerator Wave()
    {
        // The wait uses spawnTimer as it stood before this wave shortens it, so the waits run
        // 12.5, 12.0, and so on down to 7.5 s.
        yield return new WaitForSeconds(spawnTimer);

        if (!player.GetComponent<Character>().isDead)
        {
            wave++;
            spawnTimer -= 0.5f;
            spawnTimer = Mathf.Max(spawnTimer, minTimer);

            // wave / 3 is integer division, so waves 1 and 2 spawn 1 enemy, waves 3 to 5 spawn 2,
            // and wave 6 onward spawns 3 after the cap.
            spawnCount = Mathf.FloorToInt(wave / 3) + 1;
            spawnCount = Mathf.Min(spawnCount, 3);

            for (int i = 0; i < spawnCount; i++)
                SpawnEnemy();

            // A fresh coroutine starts each wave; once the player is dead no new one starts and
            // spawning stops.
            StartCoroutine(Wave());
        }
    }

    public void PlayMenuSelect()
    {
        audioSource.PlayOneShot(sndMenuSelect, 0.5f);
    }

    public void PlayDeath()
    {
        // Volume is drawn between 0.25 and 0.3 on each play, and the other effects below use the
        // same range.
        audioSource.PlayOneShot(sndDeath, UnityEngine.Random.Range(0.25f, 0.3f));
    }

    public void PlayPunch()
    {
        audioSource.PlayOneShot(sndPunches[UnityEngine.Random.Range(0, sndPunches.Length)], UnityEngine.Random.Range(0.25f, 0.3f));
    }

    public void PlayCoinCollect()
    {
        audioSource.PlayOneShot(sndCoinCollect[UnityEngine.Random.Range(0, sndCoinCollect.Length)], UnityEngine.Random.Range(0.25f, 0.3f));
    }

    public void PlayEnemyCoinCollect()
    {
        audioSource.PlayOneShot(sndEnemyCoinCollect[UnityEngine.Random.Range(0, sndEnemyCoinCollect.Length)], UnityEngine.Random.Range(0.25f, 0.3f));
    }

    public void PlayEnemyDeath()
    {
        audioSource.PlayOneShot(sndEnemyDeath[UnityEngine.Random.Range(0, sndEnemyDeath.Length)], UnityEngine.Random.Range(0.25f, 0.3f));
    }

    /// <summary>
    /// These getters return the cached lists themselves, not copies.
    /// </summary>
    public List<GameObject> GetCharacters()
    {
        return characters;
    }

    public List<GameObject> GetEnemies()
    {
        return enemies;
    }

    public List<GameObject> GetCoins()
    {
        return coins;
    }

    /// <summary>
    /// A new list replaces characters, so a list obtained earlier from GetCharacters keeps its old
    /// contents.
    /// </summary>
    public void SetCharacters()
    {
        List<GameObject> temp = new List<GameObject>();

        temp.AddRange(enemies);
        temp.Add(player);

        characters = temp;
    }

    /// <summary>
    /// The same enemies list is cleared and refilled, so references obtained from GetEnemies see
    /// the new contents; dead or inactive enemies are left out.
    /// </summary>
    public void SetEnemies()
    {
        enemies.Clear();
        GameObject[] temp = GameObject.FindGameObjectsWithTag("Enemy");

        foreach (GameObject gm in temp)
        {
            if (gm.activeSelf && !gm.GetComponent<Character>().isDead)
                enemies.Add(gm);
        }
    }

    public void SetCoins()
    {
        coins.Clear();
        GameObject[] temp = GameObject.FindGameObjectsWithTag("Coin");

        foreach (GameObject gm in temp)
        {
            // A coin is listed only if its object is active, its Coin is active and it is not in
            // flight.
            if (gm.activeSelf && gm.GetComponent<Coin>().isActive && !gm.GetComponent<Coin>().isFlying)
                coins.Add(gm);
        }
    }

    public void SpawnEnemy()
    {
        // The cap of 8 is checked against the cached list, so it only holds as well as that list
        // is current.
        if (enemies.Count < 8 && !won)
        {
            GameObject enemy = enemyTypes[Random.Range(0, enemyTypes.Count)];

            Vector3 position;

            // One of four screen edges is picked at random: 0 bottom, 1 top, 2 right, 3 left.
            switch (Random.Range(0, 4))
            {
                case 0:
                    position = Camera.main.ScreenToWorldPoint(new Vector3(Random.Range(0, Screen.width), 0));
                    // The point is pushed past the edge by half the collider's size plus one unit
                    // so the enemy appears just off screen, at the manager's own z.
                    position = new Vector3(position.x, position.y - enemy.GetComponent<SphereCollider>().bounds.size.y / 2 - 1, transform.position.z);
                    break;
                case 1:
                    position = Camera.main.ScreenToWorldPoint(new Vector3(Random.Range(0, Screen.width), Screen.height));
                    position = new Vector3(position.x, position.y + enemy.GetComponent<SphereCollider>().bounds.size.y / 2 + 1, transform.position.z);
                    break;
                case 2:
                    position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Random.Range(0, Screen.height)));
                    position = new Vector3(position.x + enemy.GetComponent<SphereCollider>().bounds.size.x / 2 + 1, position.y, transform.position.z);
                    break;
                case 3:
                default:
                    position = Camera.main.ScreenToWorldPoint(new Vector3(0, Random.Range(0, Screen.height)));
                    position = new Vector3(position.x - enemy.GetComponent<SphereCollider>().bounds.size.x / 2 - 1, position.y, transform.position.z);
                    break;
            }

            Instantiate(enemy.transform, position, Quaternion.identity);
            // The lists are rebuilt from the scene after the new enemy is created.
            SetEnemies();
            SetCharacters();
        }
    }

    public GameObject AddCoin(Vector3 pos)
    {
        // Creates a new coin from the coin prefab at pos; Player uses it when no spare coin is
        // found.
        return Instantiate(coin, pos, Quaternion.identity).gameObject;
    }

    public void RemoveEnemy(GameObject enemy)
    {
        // Only the enemy list changes; characters keeps the enemy until SetCharacters runs.
        enemies.Remove(enemy);
    }

    public GameObject GetPlayer()
    {
        return player;
    }

    public void AddKill(int num)
    {
        // Adds num to the running kill tally.
        killCount += num;
    }

    public void Lose()
    {
        StartCoroutine(LoseScreen());
    }

    IEnumerator LoseScreen()
    {
        // t is elapsed time over the 2 s fade, held at 1 after that, and the screen's alpha is
        // fadeCurve at t times 10.
        bool done = false;
        float startTime = Time.time;
        float t = 0;
        float fadeTime = 2.0f;

        while (!done)
        {
            t = Time.time - startTime;

            if (t < fadeTime)
            {
                t /= fadeTime;
            }
            else
            {
                t = 1;
            }

            Color col = loseScreen.GetComponent<SpriteRenderer>().color;
            // One second in, t is 0.5 and alpha becomes fadeCurve(0.5) times 10.
            col.a = fadeCurve.Evaluate(t) * 10;
            loseScreen.GetComponent<SpriteRenderer>().color = col;

            yield return new WaitForEndOfFrame();

            // The check follows the yield, so the frame with t at 1 is drawn before the loop
            // stops.
            if (t == 1)
            {
                done = true;
            }
        }
    }

    public void Win()
    {
        // won is set first so SpawnEnemy makes no more enemies while the win plays out.
        won = true;
        audioSource.PlayOneShot(sndVictory, 0.5f);

        // KillMe is called on each enemy in the cached list.
        for (int i = 0; i < enemies.Count; i++)
        {
            enemies[i].GetComponent<Enemy>().KillMe();
        }

        StartCoroutine(WinScreen());
    }

    IEnumerator WinScreen()
    {
        // Same fade as LoseScreen, applied to the win screen.
        bool done = false;
        float startTime = Time.time;
        float t = 0;
        float fadeTime = 2.0f;

        while (!done)
        {
            t = Time.time - startTime;

            if (t < fadeTime)
            {
                t /= fadeTime;
            }
            else
            {
                t = 1;
            }

            Color col = winScreen.GetComponent<SpriteRenderer>().color;
            col.a = fadeCurve.Evaluate(t) * 10;
            winScreen.GetComponent<SpriteRenderer>().color = col;

            yield return new WaitForEndOfFrame();

            if (t == 1)
            {
                done = true;
            }
        }
    }
}
