// One test a job of the game, played through the example's scenes and commands,
// then the rules the jobs rest on that no job test passes through.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    private readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        Program.Start();
    }

    private void Play(params string[] commands)
    {
        foreach (string command in commands) Program.Run(command, output);
    }

    // Opens "Game" from the menu's play button and runs its first frame.
    private Player StartGame()
    {
        Play("mouse 224 160", "click left", "frames 1");
        return GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
    }

    // Points the mouse at a world point: the camera at rest shows 64 pixels a unit around 0,0.
    private void Aim(Vector3 point) => Play(System.FormattableString.Invariant($"mouse {480 + point.x * 64} {320 + point.y * 64}"));

    // Runs frames with the player's invulnerability held from its start, so that no enemy lands a
    // punch on it.
    private void Shielded(Player player, float seconds) => RunUntil(() => false, seconds, player);

    private void RunUntil(System.Func<bool> done, float seconds, Player shielded = null)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++)
        {
            if (shielded != null) Shield(shielded);
            Play("frames 1");
        }
    }

    private static void Shield(Player player)
    {
        player.isInvuln = true;
        typeof(Player).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(player, 0f);
    }

    private static bool OffScreen(Vector3 p) => Mathf.Abs(p.x) > 7.5f || Mathf.Abs(p.y) > 5;

    private static Enemy[] Enemies() => GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.GetComponent<Enemy>()).ToArray();

    private static Transform Child(Component owner, string name) =>
        Enumerable.Range(0, owner.transform.childCount).Select(owner.transform.GetChild).First(t => t.gameObject.name == name);

    private static int Flying() => Engine.Active<Coin>().Count(c => c.isFlying);

    [Fact]
    public void MenuSetsTheWindowPointsTheFistsAndOpensTheGame()
    {
        Play("mouse 736 160", "frames 1");
        Assert.Equal((960, 640), (Screen.width, Screen.height));
        Assert.Equal(new Vector3(0.4f, -0.15f, 0), GameObject.FindGameObjectWithTag("LeftHand").transform.localPosition);
        Assert.Equal(new Vector3(0.4f, 0.15f, 0), GameObject.FindGameObjectWithTag("RightHand").transform.localPosition);
        Play("mouse 224 160", "frames 1");
        Assert.Equal(new Vector3(-0.4f, -0.15f, 0), GameObject.FindGameObjectWithTag("LeftHand").transform.localPosition);
        Play("click left");
        Assert.Equal("Game", Engine.sceneName);
    }

    [Fact]
    public void ControlsReturnToTheMenuOnEscapeAndOnAClick()
    {
        Play("mouse 736 160", "click left");
        Assert.Equal("Controls", Engine.sceneName);
        Play("escape");
        Assert.Equal("Menu", Engine.sceneName);
        Play("click left");
        Assert.Equal("Controls", Engine.sceneName);
        Play("mouse 100 600", "click left");
        Assert.Equal("Menu", Engine.sceneName);
    }

    [Fact]
    public void RoundLoopsTheMusicAndSendsWavesOfEnemies()
    {
        Player player = StartGame();
        AudioSource music = GameManager.instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.loop && music.clip.name == "song_main");
        Assert.True(OffScreen(Enemies().Single().transform.position), "the first enemy starts outside the screen");

        float start = Time.time;
        var waves = new List<(float, int)>();
        for (int count = 1; Time.time - start < 70;)
        {
            Shielded(player, 1 / 60f);
            if (Enemies().Length != count) waves.Add((Mathf.RoundToInt((Time.time - start) * 10) / 10f, count = Enemies().Length));
        }
        // Waves after 12.5, 12, 11.5, 11 and 10.5 s, of 1, 1, 2, 2 and 2 enemies, and never more than 8.
        Assert.Equal(new[] { (12.5f, 2), (24.5f, 3), (36f, 5), (47f, 7), (57.5f, 8) }, waves);
    }

    [Fact]
    public void AxesMoveThePlayerToTheEdgeAndTheMouseSetsTheFacing()
    {
        Player player = StartGame();
        Play("hold right");
        Shielded(player, 1);
        Assert.Equal(4, player.transform.position.x, 3);
        Shielded(player, 1);
        Assert.Equal(7.5f, player.transform.position.x, 3);
        Play("release right", "hold down");
        Shielded(player, 0.5f);
        Play("release down");
        Assert.Equal(new Vector3(7.5f, -2, 0), player.transform.position);

        Aim(player.transform.position + new Vector3(0, 3, 0));
        Shielded(player, 2 / 60f);
        Assert.Equal("goUp", player.GetComponent<Animator>().lastTrigger);
        Assert.Equal(new Vector3(-0.35f, 0.3f, 0), Child(player, "FistLeft").localPosition);
        Aim(player.transform.position + new Vector3(-3, 0, 0));
        Shielded(player, 2 / 60f);
        Assert.Equal("goLeft", player.GetComponent<Animator>().lastTrigger);
        Assert.Equal(new Vector3(-0.4f, 0.15f, 0), Child(player, "FistRight").localPosition);

        // Lower draws in front: the player at y -2 over the plant at y 3, behind the one at y -3.
        int[] orders = Engine.Objects.Select(o => o.GetComponent<SpriteRenderer>())
            .Where(r => r != null && r.sprite.name is "player" or "plant").Select(r => r.sortingOrder).ToArray();
        Assert.Equal(new[] { 200, -365, 285, 235 }, orders);
        Assert.Equal(new[] { 199, 201 }, new[] { "FistLeft", "FistRight" }.Select(n => Child(player, n).GetComponent<SpriteRenderer>().sortingOrder));
    }

    [Fact]
    public void MouseButtonsThrowTheFistsAndAHitHurtsKnocksBackAndShakes()
    {
        Player player = StartGame();
        Enemy enemy = Enemies().Single();
        Shielded(player, 0.1f);
        enemy.transform.position = new Vector3(2, 0, 0);
        Aim(enemy.transform.position);
        Shielded(player, 2 / 60f);
        Play("click left", "click right");
        RunUntil(() => enemy.health < 3, 0.5f, player);
        Assert.Equal(2, enemy.health);
        Assert.Contains("sound: punch_", output.ToString());
        Assert.NotEqual(new Vector3(0, 0, -10), Camera.main.transform.position);
        float hitAt = enemy.transform.position.x;
        // The right fist lands while the first knockback still rolls, and knocks it back again.
        RunUntil(() => enemy.health < 2, 0.5f, player);
        Assert.Equal(1, enemy.health);
        Shielded(player, 0.25f);
        Assert.True(enemy.transform.position.x > hitAt + 0.4f, "knocked back twice");
        Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
        Assert.Equal(new Vector3(0.4f, -0.15f, 0), Child(player, "FistLeft").localPosition);

        // Aimed far off, the right fist goes no farther than the arm's length, 2, and comes back.
        Aim(new Vector3(-7, -4, 0));
        Shielded(player, 2 / 60f);
        Play("click right");
        float reach = 0;
        for (int i = 0; i < 30; i++, Shielded(player, 1 / 60f)) reach = Mathf.Max(reach, Child(player, "FistRight").localPosition.magnitude);
        Assert.Equal(2, reach, 3);
        Assert.Equal(new Vector3(-0.4f, 0.15f, 0), Child(player, "FistRight").localPosition);
    }

    [Fact]
    public void EnemyChasesAndPunchesThePlayerAndDiesDroppingItsPurse()
    {
        Player player = StartGame();
        RunUntil(() => player.health < 40, 10);
        Assert.Equal(39, player.health);

        Enemy enemy = Enemies().Single();
        typeof(Enemy).GetField("purse", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(enemy, 2);
        int flying = 0;
        for (int i = 0; i < 20 && !enemy.isDead; i++)
        {
            flying = Flying();
            Aim(enemy.transform.position);
            Shielded(player, 2 / 60f);
            Play(i % 2 == 0 ? "click left" : "click right");
            Shielded(player, 0.4f);
        }
        Assert.True(enemy.isDead);
        Assert.Contains("sound: enemy_death_", output.ToString());
        Assert.Equal(1, typeof(GameManager).GetField("killCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameManager.instance));
        Assert.Equal(flying + 2, Flying());
        Assert.Single(Enemies(), e => !e.isDead);
    }

    [Fact]
    public void EnemyWithAFullPurseRunsOffAndBringsTwoMore()
    {
        Player player = StartGame();
        Enemy enemy = Enemies().Single();
        RunUntil(() => Vector2.Distance(enemy.transform.position, player.transform.position) < 1.4f, 10, player);

        // Four coins thrown with Space beyond the enemy, where it goes for them.
        Vector3 away = enemy.transform.position - player.transform.position;
        Aim(enemy.transform.position + away * (1.5f / away.magnitude));
        Play("frames 1", "space", "space", "space", "space");
        Assert.Equal(36, player.health);
        RunUntil(() => !enemy.gameObject.activeSelf, 20, player);
        Assert.Contains("sound: enemy_coin", output.ToString());
        Assert.True(OffScreen(enemy.transform.position), "left the screen");
        Assert.Equal(2, Enemies().Length);
    }

    [Fact]
    public void CoinsAreHealthLostOnAHitPickedUpByTouchAndThrownWithSpace()
    {
        Player player = StartGame();
        RunUntil(() => player.health < 40, 10);
        Assert.Equal(39, player.health);
        Assert.Equal(1, Flying());
        Assert.True(player.isInvuln);
        // Blinking while invulnerable, which no punch gets through, for 0.65 s.
        var alphas = new List<float>();
        for (int i = 0; i < 60 && player.isInvuln; i++, Play("frames 1")) alphas.Add(player.GetComponent<SpriteRenderer>().color.a);
        Assert.InRange(alphas.Count, 39, 41);
        Assert.Contains(0.4f, alphas);
        Assert.Equal(1, player.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(39, player.health);

        // Space throws a coin to the mouse; once landed, walking onto it takes it back.
        Aim(player.transform.position + new Vector3(0, 2, 0));
        Shield(player);
        Play("space");
        Assert.Equal(38, player.health);
        Coin coin = Engine.Active<Coin>().OrderBy(c => Vector3.Distance(c.transform.position, player.transform.position)).First();
        RunUntil(() => coin.isActive, 9, player);
        Play("hold up");
        RunUntil(() => player.health == 39, 1, player);
        Play("release up");
        Assert.Matches("sound: coin_[12]", output.ToString());
        Shielded(player, 1);
        Assert.False(coin.isActive || coin.isFlying);
        Assert.True(coin.GetComponent<SpriteRenderer>().color.a <= 0, "faded");

        player.health = 1;
        Play("space");
        Assert.Equal(1, player.health);
    }

    [Fact]
    public void HealthBarShowsAnIconForEveryThreeCoins()
    {
        StartGame();
        string Icons() => string.Concat(Enumerable.Range(0, 15).Select(i => HealthBar.instance.transform.GetChild(i))
            .Select(t => t.gameObject.activeSelf ? t.GetComponent<SpriteRenderer>().sprite.name.Substring(7, 1) : "-"));
        Assert.Equal(new string('g', 13) + "b-", Icons());
        HealthBar.instance.UpdateHealth(45, 7);
        Assert.Equal("ggb" + new string('-', 12), Icons());
        HealthBar.instance.UpdateHealth(45, 3);
        Assert.Equal("g" + new string('-', 14), Icons());
        HealthBar.instance.UpdateHealth(45, 0);
        Assert.Equal(new string('-', 15), Icons());
    }

    [Fact]
    public void ExactlyFortyFiveCoinsWinTheRound()
    {
        Player player = StartGame();
        Shielded(player, 6);
        player.health = 45;
        Aim(player.transform.position);
        Play("space");
        Assert.Equal(44, player.health);
        Play("frames 1");
        Assert.Equal(45, player.health);
        Assert.Contains("sound: victory", output.ToString());
        Assert.All(Enemies(), e => Assert.True(e.isDead));
        int enemies = Enemies().Length;
        Shielded(player, 13);
        Assert.Equal(enemies, Enemies().Length);
        Assert.Equal(1, GameObject.FindGameObjectWithTag("Win").GetComponent<SpriteRenderer>().color.a, 3);
    }

    [Fact]
    public void NoCoinsLeftLosesTheRound()
    {
        Player player = StartGame();
        player.health = 1;
        RunUntil(() => player.isDead, 10);
        Assert.Equal(0, player.health);
        Assert.Contains("sound: death", output.ToString());
        Assert.Contains("isDead", player.GetComponent<Animator>().trueBools);
        Assert.False(Child(player, "Legs").gameObject.activeSelf);
        Enemy enemy = Enemies().Single();
        Play("seconds 13");
        Assert.Equal(1, GameObject.FindGameObjectWithTag("Lose").GetComponent<SpriteRenderer>().color.a, 3);
        Assert.False(enemy.gameObject.activeSelf);
        Assert.True(OffScreen(enemy.transform.position), "ran off");
        Assert.Empty(Enemies());
    }

    [Fact]
    public void EscapeOpensTheMenuAndRRestartsTheRound()
    {
        StartGame();
        Play("escape");
        Assert.Equal("Menu", Engine.sceneName);
        Player player = StartGame();
        GameManager first = GameManager.instance;
        HealthBar bar = HealthBar.instance;
        Play("r", "frames 1");
        Assert.Equal("Game", Engine.sceneName);
        Assert.True(GameManager.instance != first && HealthBar.instance != bar && GameManager.instance && HealthBar.instance);
        Assert.False(player);

        player = GameManager.instance.GetPlayer().GetComponent<Player>();
        RunUntil(() => player.health < 40, 10);
        Assert.Equal(39, player.health);
        Assert.Equal(1, Flying());
    }
}
