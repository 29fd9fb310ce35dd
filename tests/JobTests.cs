/*
 * Runs the game end to end with xUnit: each test loads a fresh Scene, seeds UnityEngine.Random
 * with 1 and drives play through text commands that Host.Do must accept, such as button presses,
 * keys, axes, clicks, purchases and waits. Between commands a test may set rocket fields, move the
 * rocket or spawn rocks from the generator's prefabs directly. It then reads back health, money,
 * windows, HUD texts, audio clips and Time.timeScale. Parallel runs are switched off for the
 * assembly because Time.timeScale and the random seed are static and shared by every test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of the game, each through the example's own scene and commands.</summary>
public class JobTests
{
    /// <summary>
    /// The seed is set after Scene.Load and before any command, so the random draws made during
    /// play repeat from run to run.
    /// </summary>
    static Scene Start(params string[] commands)
    {
        var scene = Scene.Load();
        UnityEngine.Random.InitState(1);
        Play(scene, commands);
        return scene;
    }

    /// <summary>
    /// Each command must make Host.Do return true; one that does not fails the test with the
    /// command text as the message, and the commands after it never run.
    /// </summary>
    static void Play(Scene scene, params string[] commands)
    {
        foreach (var command in commands)
        {
            Assert.True(Host.Do(scene, command), command);
        }
    }

    /// <summary>Launches at a slider power under 0.5: no boost, the rocket stays at the start.</summary>
    static Scene Launched() => Start("button play", "wait 0.2", "key Space", "wait 0.1");

    static Rigidbody2D Body(Scene scene) => scene.rocket.GetComponent<Rigidbody2D>();

    /// <summary>A rock of the generator's tier, three units above the rocket, ready to split after a second.</summary>
    static Asteroid Rock(Scene scene, int tier)
    {
        var position = scene.rocket.transform.position + new Vector3(0, 3, 0);
        // Parenting to the generator puts the rock among the generator's children, where the shard
        // checks below look.
        var rock = Object.Instantiate(scene.generator.objectsToSpawn[tier], position, Quaternion.Euler(0, 0, 0), scene.generator.transform);
        Play(scene, "wait 1.1");
        return rock.GetComponent<Asteroid>();
    }

    static void Throw(Scene scene, Asteroid rock, float speed)
    {
        // Sends the rock straight down toward the rocket three units below it; at speed 5 it moves
        // 2.5 units in the half-second wait and at 25 it moves 12.5, if nothing else changes its
        // velocity.
        rock.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -speed);
        Play(scene, "wait 0.5");
    }

    /// <summary>Both mixer volumes and both icons of the menu are at these values.</summary>
    static void AssertSound(Scene scene, float volume, Color icon)
    {
        foreach (var name in new[] { "MusicVolume", "SFXVolume" })
        {
            // Muted groups are expected at exactly -80 and unmuted ones at exactly 0, as the next
            // test shows.
            scene.menuUI.mixer.GetFloat(name, out var value);
            Assert.Equal(volume, value);
        }
        Assert.Equal(icon, scene.menuUI.musicImage.color);
        Assert.Equal(icon, scene.menuUI.sfxImage.color);
    }

    [Fact]
    public void MenuOpensHidesTheRocketPausesResumesAndQuits()
    {
        // With no commands given, the menu is up and the rocket's sprite is hidden.
        var scene = Start();
        Assert.True(scene.menu.activeSelf);
        Assert.False(scene.rocket.GetComponent<SpriteRenderer>().enabled);

        // Play closes the menu and shows the rocket; Space launches, and the Vertical axis left at
        // 1 keeps thrusting.
        Play(scene, "button play", "key Space", "axis Vertical 1", "wait 0.5");
        Assert.False(scene.menu.activeSelf);
        Assert.True(scene.rocket.GetComponent<SpriteRenderer>().enabled);

        // The position is taken right after Escape, so the half-second wait that follows must
        // leave it unchanged while timeScale is 0.
        Play(scene, "key Escape");
        var position = scene.rocket.transform.position;
        Play(scene, "wait 0.5");
        Assert.True(scene.menu.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(position, scene.rocket.transform.position);

        // Play from the paused menu restores timeScale 1 without a new launch, and the rocket
        // climbs again because Vertical was never set back from 1.
        Play(scene, "button play", "wait 0.1");
        Assert.Equal(1, Time.timeScale);
        Assert.True(scene.rocket.isLaunched);
        Assert.True(scene.rocket.transform.position.y > position.y);

        // Quit is pressed on the menu that Escape reopened, and it must end play.
        Play(scene, "key Escape", "button quit");
        Assert.False(Application.isPlaying);
    }

    [Fact]
    public void MenuAndHudSoundButtonsMuteAndGreyTheirIconsAndHudPauses()
    {
        // Each sound button toggles: the first press mutes both groups to -80 with grey icons, a
        // second press returns them to 0 and white, and the HUD copies of the buttons mute the
        // same way during play.
        var scene = Start("button music", "button sfx");
        AssertSound(scene, -80, Color.gray);
        Play(scene, "button music", "button sfx");
        AssertSound(scene, 0, Color.white);
        Play(scene, "button play", "button hud-music", "button hud-sfx");
        AssertSound(scene, -80, Color.gray);

        // The HUD pause button opens the same menu and stops time.
        Play(scene, "button pause");
        Assert.True(scene.menu.activeSelf);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void LaunchAtHalfPowerOrMoreBoostsStraightUpWithPowerUps()
    {
        // Before launch the slider's power follows its curve read at the music's playback time,
        // checked to three decimals after 0.8 seconds.
        var scene = Start("button play", "wait 0.8");
        Assert.Equal(scene.slider.curve.Evaluate(scene.music.GetComponent<AudioSource>().time), scene.slider.power, 3);

        // With power at 0.5 or more, the launch hides the slider, sets the upward velocity to
        // StartSpeed times power and turns on isLauncing and all three power-ups, with the camera
        // kept on the rocket.
        Play(scene, "key Space", "wait 0.1");
        var power = scene.slider.power;
        Assert.True(power >= 0.5f);
        Assert.False(scene.slider.gameObject.activeSelf);
        Assert.Equal(scene.rocket.StartSpeed * power, Body(scene).velocity.y, 3);
        Assert.True(scene.rocket.isLauncing && scene.rocket.drillPowerup && scene.rocket.shieldPowerup && scene.rocket.speedPowerup);
        Assert.True(Vector2.Distance(scene.camera.transform.position, scene.rocket.transform.position) < 1);

        // Three seconds later isLauncing and every power-up are off again.
        Play(scene, "wait 3");
        Assert.False(scene.rocket.isLauncing || scene.rocket.drillPowerup || scene.rocket.shieldPowerup || scene.rocket.speedPowerup);
    }

    [Fact]
    public void LaunchUnderHalfPowerGivesNoBoost()
    {
        // The launch still counts without a boost: the rocket is launched but has no flags and
        // stands still.
        var scene = Launched();
        Assert.True(scene.slider.power < 0.5f);
        Assert.True(scene.rocket.isLaunched);
        Assert.False(scene.rocket.isLauncing || scene.rocket.drillPowerup || scene.rocket.shieldPowerup || scene.rocket.speedPowerup);
        Assert.Equal(Vector2.zero, Body(scene).velocity);
    }

    [Fact]
    public void FlightTurnsThrustsCapsBrakesAndDies()
    {
        var scene = Launched();
        // The first step of each wait still has the input of the frame before.
        Play(scene, "axis Horizontal 1", "wait 0.5");
        // Horizontal +1 turns clockwise: the angle goes below zero and eulerAngles wraps it into 0
        // to 360, so a turn of 24 × Agility degrees, say 120 for Agility 5, reads as 240.
        Assert.Equal(360 - 24 * scene.rocket.Agility, scene.rocket.transform.eulerAngles.z, 2);

        Play(scene, "axis Horizontal 0", "axis Vertical 1", "wait 2");
        var velocity = Body(scene).velocity;
        // Two seconds of full thrust leave the speed at the MaxSpeed cap and the velocity along
        // transform.up, to three decimals; fuel must read 100 − 99 × 0.2 = 80.2.
        Assert.Equal(scene.rocket.MaxSpeed, velocity.magnitude, 3);
        Assert.Equal(0, Vector2.Distance(velocity.normalized, scene.rocket.transform.up), 3);
        Assert.Equal(100 - 99 * 0.2f, scene.rocket.fuel, 2);
        // The camera trails within five units, and after the turn the flight has carried it past x
        // = 20.
        Assert.True(Vector2.Distance(scene.camera.transform.position, scene.rocket.transform.position) < 5);
        Assert.True(scene.camera.transform.position.x > 20);

        Play(scene, "axis Vertical -1", "wait 0.5");
        // Half a second on Vertical -1 must bring the speed under half of MaxSpeed.
        Assert.True(Body(scene).velocity.magnitude < scene.rocket.MaxSpeed / 2);

        // Empty fuel does not end the run at once: the sprite is still shown 0.1 seconds later and
        // is hidden two seconds after that.
        scene.rocket.fuel = 0;
        Play(scene, "wait 0.1");
        Assert.True(scene.rocket.GetComponent<SpriteRenderer>().enabled);
        Play(scene, "wait 2");
        Assert.False(scene.rocket.GetComponent<SpriteRenderer>().enabled);

        scene = Launched();
        // Key R on a fresh run hides the rocket at once and sets health to 0.
        Play(scene, "key R");
        Assert.False(scene.rocket.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(0, scene.rocket.health);
    }

    [Fact]
    public void HitsTakeHealthUnlessShieldedAndDeathOpensTheResults()
    {
        var scene = Start("button play");
        // A tier-0 rock at speed 5 takes health from 100 to 90.
        Throw(scene, Rock(scene, 0), 5);
        Assert.Equal(90, scene.rocket.health);

        // Cyan shields the rocket, so the same hit leaves health at 90.
        scene.rocket.PowerUp(Color.cyan);
        Throw(scene, Rock(scene, 0), 5);
        Assert.Equal(90, scene.rocket.health);

        // The five-second wait lets the shield lapse, since the hit that follows at 10 health must
        // kill.
        Play(scene, "wait 5");
        scene.rocket.health = 10;
        Throw(scene, Rock(scene, 0), 5);
        Assert.False(scene.rocket.GetComponent<SpriteRenderer>().enabled);
        Assert.True(scene.restartWindow.activeSelf);
        Play(scene, "wait 1.2");
        // After 1.2 seconds the results window sits at local y 0.
        Assert.Equal(0, scene.restartWindow.transform.localPosition.y, 3);
        // The rocket never left the start, so the first result shows 3000 with the record mark, no
        // rocks, no money and time 0.
        Assert.Equal("расстояние: 3000 <color=green>рекорд</color>\nастероиды: 0\nзаработано: 0\nвремя: 0", scene.upgradeUI._resultTMP.text);

        // A worse run in between leaves the best distance the record to beat.
        foreach (var (y, record) in new[] { (1000, true), (500, false), (800, false) })
        {
            // Heights 1000, 500 and 800 give HUD-style distances of 2000, 2500 and 2200; only the
            // first beats the best so far, and 2200 is no record because it is set against 2000,
            // not against the 2500 just before it.
            Play(scene, "button restart", "key Space", "wait 0.1");
            scene.rocket.transform.position = new Vector3(0, y, 0);
            Play(scene, "wait 0.02", "key R");
            Assert.Equal(record, scene.upgradeUI._resultTMP.text.Contains("рекорд"));
        }
    }

    [Fact]
    public void DamageIsNeverUnderOne()
    {
        var scene = Start("button play");
        // Armor 20 is at least the 10 that a tier-0 hit takes without armour, yet the hit still
        // costs 1.
        scene.rocket.Armor = 20;
        Throw(scene, Rock(scene, 0), 5);
        Assert.Equal(99, scene.rocket.health);
    }

    [Fact]
    public void HardHitsAndClicksSplitRocksIntoSmallerShards()
    {
        var scene = Launched();
        // A tier-1 rock hit at speed 25 breaks into two shards of size 1 and mass 1 under the
        // generator; the broken rock hides its sprite while its Break sound plays, and it pays 1
        // money and adds 1 to the asteroid count.
        var rock = Rock(scene, 1);
        Throw(scene, rock, 25);
        var shards = scene.generator.transform.Cast<Transform>().Where(t => t.name.EndsWith("(shard)")).ToList();
        Assert.Equal(2, shards.Count);
        Assert.All(shards, t => Assert.Equal(1, t.GetComponent<Asteroid>().size));
        Assert.All(shards, t => Assert.Equal(1, t.GetComponent<Rigidbody2D>().mass));
        Assert.False(rock.GetComponent<SpriteRenderer>().enabled);
        Assert.True(rock.GetComponent<AudioSource>().isPlaying);
        Assert.StartsWith("Break", rock.GetComponent<AudioSource>().clip.name);
        Assert.Equal(1, scene.rocket.Money);
        Assert.Equal(1, scene.upgradeUI.asteroidStat);

        var clicked = Rock(scene, 0);
        // A click at a rock's world position breaks it the same way, raising money and the count
        // to 2.
        Play(scene, $"click {clicked.transform.position.x} {clicked.transform.position.y}");
        Assert.False(clicked.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(2, scene.rocket.Money);
        Assert.Equal(2, scene.upgradeUI.asteroidStat);

        var red = Rock(scene, 0);
        // A red rock broken by the rocket gives the drill power-up.
        red.GetComponent<SpriteRenderer>().color = Color.red;
        Throw(scene, red, 25);
        Assert.True(scene.rocket.drillPowerup);
    }

    [Fact]
    public void AGreenRockHealsTheRocketUpToHundred()
    {
        var scene = Launched();
        // Cyan keeps the hits from costing health, so only the green rock's effect shows: plus 10,
        // capped at 100, so 50 becomes 60 and 95 becomes 100.
        scene.rocket.PowerUp(Color.cyan);
        foreach (var (health, healed) in new[] { (50, 60), (95, 100) })
        {
            scene.rocket.health = health;
            var green = Rock(scene, 0);
            green.GetComponent<SpriteRenderer>().color = Color.green;
            Throw(scene, green, 25);
            Assert.Equal(healed, scene.rocket.health);
        }
    }

    [Fact]
    public void ARockTooHeavyForTheHitStaysWhole()
    {
        var scene = Launched();
        var rock = Rock(scene, 2);
        // A tier-2 rock at the same speed stays whole, pays nothing and costs the unshielded
        // rocket 10 health.
        Throw(scene, rock, 25);
        Assert.True(rock.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(0, scene.rocket.Money);
        Assert.Equal(90, scene.rocket.health);
    }

    [Fact]
    public void RocksSpawnInTheRingFromTheUnlockedTierAndFarOnesGo()
    {
        var scene = Launched();
        // At height 100 a full wave of objectSpawnCount rocks appears 15 to 27.5 units from the
        // rocket, all of size 1.
        scene.rocket.transform.position = new Vector3(0, 100, 0);
        Play(scene, "wait 0.6");
        var rocks = scene.generator.transform.Cast<Transform>().ToList();
        Assert.Equal(scene.generator.objectSpawnCount, rocks.Count);
        Assert.All(rocks, t => Assert.InRange(Vector2.Distance(t.position, new Vector2(0, 100)), 15, 27.5f));
        Assert.All(rocks, t => Assert.Equal(1, t.GetComponent<Asteroid>().size));

        // At height 700 the count is the same, so the rocks left behind are gone, and the new ones
        // are of size 2 or 3.
        scene.rocket.transform.position = new Vector3(0, 700, 0);
        Play(scene, "wait 0.6");
        rocks = scene.generator.transform.Cast<Transform>().ToList();
        Assert.Equal(scene.generator.objectSpawnCount, rocks.Count);
        Assert.All(rocks, t => Assert.InRange(t.GetComponent<Asteroid>().size, 2, 3));

        // ResetGame empties the generator within 0.1 seconds.
        scene.rocket.ResetGame();
        Play(scene, "wait 0.1");
        Assert.Equal(0, scene.generator.transform.childCount);
    }

    [Fact]
    public void HudFollowsTheRocketAndPulsesGoldWhileMoneyIsDoubled()
    {
        var scene = Start("button play", "wait 0.1");
        // At the start the HUD distance reads 3000, the same figure the first results show.
        Assert.Equal("3000", scene.hud._distance.text);
        (scene.rocket.Money, scene.rocket.health, scene.rocket.fuel) = (7, 40, 50);
        scene.rocket.transform.position = new Vector3(0, 1000, 0);
        scene.rocket.PowerUp(Color.yellow);
        // Health 40 and fuel 50 both scale at 5 HUD units per point, giving meters of 200 and 250;
        // height 1000 lowers the distance to 2000.
        Play(scene, "wait 0.3");
        Assert.Equal("7", scene.hud._money.text);
        Assert.Equal("2000", scene.hud._distance.text);
        Assert.Equal(200, scene.hud.HPMeter.sizeDelta.y);
        Assert.Equal(250, scene.hud.FuelMeter.sizeDelta.y);
        // Yellow shows the gold image pulsing above scale 1; five seconds later it is off and back
        // at scale 1.
        Assert.True(scene.hud.goldImage.enabled);
        Assert.True(scene.hud.goldImage.transform.localScale.x > 1);

        Play(scene, "wait 5");
        Assert.False(scene.hud.goldImage.enabled);
        Assert.Equal(1, scene.hud.goldImage.transform.localScale.x);
    }

    /// <summary>
    /// Single throws unless exactly one button has the property name.
    /// </summary>
    static UpgradeButton Button(Scene scene, string property) => scene.upgradeButtons.Single(b => b.propertyName == property);

    [Fact]
    public void BuyingRaisesThePropertyForItsCostAndColourShowsNextRun()
    {
        var scene = Launched();
        Play(scene, "key R", "button to-upgrades");
        // With 25 money the first speed purchase costs 10: MaxSpeed goes from 20 to 21, money to
        // 15, the cost to 15 and the level to 1.
        scene.rocket.Money = 25;
        Play(scene, "buy speed");
        Assert.Equal((21f, 15, 15, 1, "Цена: 15"), (scene.rocket.MaxSpeed, scene.rocket.Money, Button(scene, "speed").cost, Button(scene, "speed").level, Button(scene, "speed").costTMP.text));
        // Of the next two purchases only one goes through: 15 pays for the second, leaving 0, and
        // the third is refused while Host.Do still reports success; the cost then reads 22.
        Play(scene, "buy speed", "buy speed");
        Assert.Equal((22f, 0, 22, 2), (scene.rocket.MaxSpeed, scene.rocket.Money, Button(scene, "speed").cost, Button(scene, "speed").level));

        // The colour bought now shows as red only after the upgrade window closes and the next run
        // begins.
        Play(scene, "buy color", "button close", "wait 0.1");
        Assert.Equal(Color.red, scene.rocket.GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void UpgradeLevelStopsAtTen()
    {
        var scene = Launched();
        Play(scene, "key R", "button to-upgrades");
        scene.rocket.Money = 100000;
        // Twelve purchases with ample money stop at level 10, and Armor stops at 10 with it.
        Play(scene, Enumerable.Repeat("buy armor", 12).ToArray());
        Assert.Equal(10, Button(scene, "armor").level);
        Assert.Equal(10, scene.rocket.Armor);
    }

    [Fact]
    public void WindowsAfterDeathPauseAndStartANewRun()
    {
        var scene = Launched();
        // After death the upgrade window replaces the restart window, and time stops while it is
        // open.
        Play(scene, "axis Vertical 1", "wait 1", "key R", "wait 1", "button to-upgrades");
        Assert.True(scene.upgradeWindow.activeSelf);
        Assert.False(scene.restartWindow.activeSelf);
        Assert.Equal(0, Time.timeScale);

        // Closing the upgrade window resumes time and puts back a fresh rocket: full health and
        // fuel, at the origin, not launched, with the slider shown.
        Play(scene, "button close", "wait 0.1");
        Assert.False(scene.upgradeWindow.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal((100, 100f, Vector3.zero, false), (scene.rocket.health, scene.rocket.fuel, scene.rocket.transform.position, scene.rocket.isLaunched));
        Assert.True(scene.slider.gameObject.activeSelf);

        // Restart from the results also brings back an unlaunched rocket and hides the results.
        Play(scene, "key Space", "wait 0.1", "key R", "button restart", "wait 0.1");
        Assert.False(scene.restartWindow.activeSelf);
        Assert.False(scene.rocket.isLaunched);

        // During a run the upgrades button works as a toggle: the first press opens the window and
        // stops time, and the second closes it and resumes.
        Play(scene, "key Space", "axis Vertical 1", "wait 0.5", "button upgrades");
        Assert.True(scene.upgradeWindow.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(Vector3.zero, scene.rocket.transform.position);
        Play(scene, "button upgrades");
        Assert.False(scene.upgradeWindow.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void MusicFollowsTheRun()
    {
        var scene = Start();
        var source = scene.music.GetComponent<AudioSource>();
        // The music moves from the Menu clip to Starter on play and to Game on launch, where
        // playback starts at one of four set times.
        Assert.Equal("Menu", source.clip.name);
        Play(scene, "button play", "wait 0.1");
        Assert.Equal("Starter", source.clip.name);
        Play(scene, "key Space", "wait 0.02");
        Assert.Equal("Game", source.clip.name);
        Assert.Contains(source.time, new[] { 0, 25.47f, 84.7f, 110.11f });

        // Near height 2990 the End clip takes over.
        scene.rocket.transform.position = new Vector3(0, 2990, 0);
        Play(scene, "wait 0.1");
        Assert.Equal("End", source.clip.name);
    }

    [Fact]
    public void GoalCompassAndParallax()
    {
        var scene = Launched();
        // Near the goal the music's end flag is set; thrust there uses no fuel, and the results
        // open after two seconds, not after one.
        scene.rocket.transform.position = new Vector3(0, 2990, 0);
        Play(scene, "wait 0.1");
        Assert.True(scene.music.isEnd);
        Play(scene, "axis Vertical 1", "wait 1");
        Assert.Equal(100, scene.rocket.fuel);
        Assert.False(scene.restartWindow.activeSelf);
        Play(scene, "wait 1");
        Assert.True(scene.restartWindow.activeSelf);
        Assert.StartsWith("расстояние: ", scene.upgradeUI._resultTMP.text);

        scene.rocket.transform.position = new Vector3(100, 3000, 0);
        Body(scene).velocity = Vector2.zero;
        Play(scene, "axis Vertical 0", "wait 0.1");
        // At (100, 3000) with no velocity, the rocket's fifth child turns to 90 degrees in world
        // terms, checked to whole degrees.
        Assert.Equal(90, scene.rocket.transform.GetChild(4).eulerAngles.z, 0);
        var background = scene.background.transform.position;
        Assert.True(background.x > 1);
        // The background has moved past x = 1, and its texture's x offset is its x position
        // divided by 100, so x = 50 would give 0.5.
        Assert.Equal(background.x / 100, scene.background.GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex").x, 3);
    }
}
