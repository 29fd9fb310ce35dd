// The game's scene, built in code as the engine would load it: the objects that the scripts look up,
// with plain settings and blank art and clips.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the objects in code and keeps the references that Host needs to send commands and to
/// print the screen.
/// </summary>
public class Scene
{
    public Rocket rocket;
    public LevelGenerator generator;
    public StarterSlider slider;
    public MusicManager music;
    public MainMenuUI menuUI;
    public IngameUI hud;
    public UpgradeUI upgradeUI;
    public GameObject menu, restartWindow, upgradeWindow, goal, background, camera;
    /// <summary>
    /// Kept in creation order; Host's buy takes the first active button with the named property.
    /// </summary>
    public readonly List<UpgradeButton> upgradeButtons = new List<UpgradeButton>();
    /// <summary>
    /// Maps a command word to its action and to the panel that must be active in the hierarchy for
    /// Host to run it.
    /// </summary>
    public readonly Dictionary<string, (GameObject panel, Action click)> buttons = new Dictionary<string, (GameObject, Action)>();

    /// <summary>Starts a new scene and runs its first frame: the game opens on the menu with the rocket hidden.</summary>
    public static Scene Load()
    {
        // Runs first so the engine's lists, clock, time scale and input are cleared before any
        // object of this scene is made.
        Engine.NewScene();
        var scene = new Scene();
        // World before canvas: the canvas's goal events use the goal, rocket and music built here.
        scene.BuildWorld();
        scene.BuildCanvas();
        // This frame runs Start on the new behaviours, before any command arrives.
        Engine.Frame();
        return scene;
    }

    void BuildWorld()
    {
        camera = Make("Main Camera", null);
        camera.transform.position = new Vector3(0, 0, -10);
        background = Make("Background", camera.transform);
        background.transform.localPosition = new Vector3(0, 0, 10);
        background.AddComponent<MeshRenderer>();
        background.AddComponent<Parallax>().offsetMultiplier = 1;

        var musicObject = Make("MusicManager", null);
        musicObject.AddComponent<AudioSource>();
        music = musicObject.AddComponent<MusicManager>();
        (music.MenuMusic, music.StarterMusic, music.GameMusic, music.EndMusic) = (Clip("Menu"), Clip("Starter"), Clip("Game"), Clip("End"));

        // The rocket must exist before the camera follow and the generator, which both take its
        // transform.
        BuildRocket();
        var follow = camera.AddComponent<CameraMovement>();
        (follow.rocket, follow.lerpSpeed) = (rocket.transform, 0.1f);

        generator = Make("LevelGenerator", null).AddComponent<LevelGenerator>();
        generator.rocket = rocket.transform;
        (generator.tickFreq, generator.gridScale, generator.objectSpawnCount, generator.maxObjects) = (0.5f, 5, 3, 30);
        (generator.createDistance, generator.destroyDistance, generator.newLayerDistance) = (15, 40, 300);
        // Three rock templates of sizes 1, 2 and 3 with masses 1, 2 and 4.
        generator.objectsToSpawn = new[] { Rock(1, 1), Rock(2, 2), Rock(3, 4) };

        goal = Make("Goal", null);
        // The goal sits 3000 units up the y axis, with a 20-unit trigger around it.
        goal.transform.position = new Vector3(0, 3000, 0);
        var area = goal.AddComponent<CircleCollider2D>();
        (area.isTrigger, area.radius) = (true, 20);
        // Child 4 is the Compass, the fifth child BuildRocket makes after Trail, Drill, Shield and
        // MoneySound; changing that order breaks this lookup.
        rocket.transform.GetChild(4).GetComponent<Compass>().target = goal.transform;
    }

    void BuildRocket()
    {
        var rocketObject = Make("Rocket", null);
        rocketObject.tag = "Asteroid";
        // The sprite starts off, so Host prints the rocket as hidden until a script enables it.
        rocketObject.AddComponent<SpriteRenderer>().enabled = false;
        rocketObject.AddComponent<Rigidbody2D>();
        // In the stub physics this capsule counts as a circle of radius 0.75, half its longer
        // side.
        rocketObject.AddComponent<CapsuleCollider2D>().size = new Vector2(0.5f, 1.5f);
        rocketObject.AddComponent<Animator>();
        rocketObject.AddComponent<ParticleSystem>();
        rocketObject.AddComponent<AudioSource>();
        rocket = rocketObject.AddComponent<Rocket>();
        (rocket.StartSpeed, rocket.Speed, rocket.MaxSpeed, rocket.Agility) = (40, 0.04f, 20, 3);
        (rocket.Penetration, rocket.DrillScale, rocket.PowerupTime, rocket.SpriteColor) = (1, 1, 5, Color.white);
        (rocket.health, rocket.fuel) = (100, 100);

        var trail = Make("Trail", rocketObject.transform);
        trail.AddComponent<TrailRenderer>();
        trail.AddComponent<AudioSource>();
        var drill = Make("Drill", rocketObject.transform);
        drill.transform.localPosition = new Vector3(0, 0.9f, 0);
        drill.AddComponent<SpriteRenderer>();
        drill.AddComponent<AudioSource>();
        drill.AddComponent<Drill>();
        var shield = Make("Shield", rocketObject.transform);
        shield.AddComponent<SpriteRenderer>().enabled = false;
        shield.AddComponent<AudioSource>();
        Make("MoneySound", rocketObject.transform).AddComponent<AudioSource>();
        Make("Compass", rocketObject.transform).AddComponent<Compass>();
    }

    /// <summary>
    /// Builds a prefab rock of the given size and body mass; its Asteroid gets one blank sprite and
    /// its SoundRandomizer two blank break clips.
    /// </summary>
    static GameObject Rock(int size, float mass)
    {
        var rock = new GameObject("Rock" + size) { isPrefab = true, tag = "Asteroid" };
        rock.AddComponent<SpriteRenderer>();
        rock.AddComponent<Rigidbody2D>().mass = mass;
        rock.AddComponent<CircleCollider2D>().radius = 1;
        rock.AddComponent<Animator>();
        rock.AddComponent<AudioSource>();
        rock.AddComponent<SoundRandomizer>().sounds = new[] { Clip("Break1"), Clip("Break2") };
        var asteroid = rock.AddComponent<Asteroid>();
        (asteroid.size, asteroid.sprites) = (size, new[] { new Sprite() });
        Make("Particles", rock.transform).AddComponent<ParticleSystem>();
        return rock;
    }

    void BuildCanvas()
    {
        var canvas = Make("Canvas", null);
        menuUI = canvas.AddComponent<MainMenuUI>();
        menu = Make("Menu", canvas.transform);
        (menuUI.menu, menuUI.mixer) = (menu.transform, new AudioMixer());
        menuUI.mixer.SetFloat("MusicVolume", 0);
        menuUI.mixer.SetFloat("SFXVolume", 0);
        menuUI.musicImage = Make("MusicIcon", menu.transform).AddComponent<Image>();
        menuUI.sfxImage = Make("SFXIcon", menu.transform).AddComponent<Image>();

        slider = Make("StarterSlider", canvas.transform, typeof(RectTransform)).AddComponent<StarterSlider>();
        slider.bpm = 120;
        // PingPong at both ends makes the curve run back and forth between its keys instead of
        // holding past them.
        slider.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)) { preWrapMode = WrapMode.PingPong, postWrapMode = WrapMode.PingPong };

        // Upgrade UI first, because the HUD holds a reference to it and the goal events call its
        // OpenRestart.
        BuildUpgradeUI(canvas.transform);
        BuildHud(canvas.transform);
        BuildGoalEvents();

        // Each button runs only while its panel is active; restart and close share NewRun.
        buttons["play"] = (menu, menuUI.StartGame);
        buttons["quit"] = (menu, menuUI.ExitGame);
        buttons["music"] = (menu, menuUI.ToggleMusic);
        buttons["sfx"] = (menu, menuUI.ToggleSFX);
        buttons["pause"] = (hud.gameObject, hud.OpenPause);
        buttons["hud-music"] = (hud.gameObject, hud.ToggleMusic);
        buttons["hud-sfx"] = (hud.gameObject, hud.ToggleSFX);
        buttons["upgrades"] = (hud.gameObject, hud.OpenUpgrade);
        buttons["restart"] = (restartWindow, NewRun);
        buttons["to-upgrades"] = (restartWindow, upgradeUI.OpenUpgrade);
        buttons["close"] = (upgradeWindow, NewRun);
    }

    /// <summary>
    /// Starts another run: the rocket resets first, then UpgradeUI.CloseAll runs.
    /// </summary>
    void NewRun()
    {
        rocket.ResetGame();
        upgradeUI.CloseAll();
    }

    void BuildHud(Transform canvas)
    {
        hud = Make("HUD", canvas).AddComponent<IngameUI>();
        hud._upgrade = upgradeUI;
        hud._money = Make("Money", hud.transform).AddComponent<TextMeshProUGUI>();
        hud._distance = Make("Distance", hud.transform).AddComponent<TextMeshProUGUI>();
        // Made with a RectTransform so the cast of its transform holds; Host prints each meter's
        // sizeDelta.y as the bar.
        hud.HPMeter = (RectTransform)Make("HPMeter", hud.transform, typeof(RectTransform)).transform;
        hud.FuelMeter = (RectTransform)Make("FuelMeter", hud.transform, typeof(RectTransform)).transform;
        var gold = Make("GoldIcon", hud.transform);
        gold.AddComponent<Image>().color = Color.yellow;
        // The gold icon's animation scales toward 1.3 on a curve that ping-pongs after its end, at
        // speed 2; Host reports the icon on or off by this component's enabled flag.
        hud.goldImage = Animate(gold, "_scale", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)) { postWrapMode = WrapMode.PingPong }, 2);
        hud.goldImage.scaleVector = new Vector3(1.3f, 1.3f, 1);
    }

    void BuildUpgradeUI(Transform canvas)
    {
        var upgrades = Make("Upgrades", canvas);
        upgrades.AddComponent<AudioSource>();
        upgradeUI = upgrades.AddComponent<UpgradeUI>();

        restartWindow = Make("RestartWindow", upgrades.transform);
        restartWindow.transform.localPosition = new Vector3(0, 1500, 0);
        var slide = Animate(restartWindow, "_move", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)), 1);
        (slide.ToPoint, slide.moveVector, slide.PlayOnStart) = (true, Vector3.zero, false);
        upgradeUI._restartWindow = restartWindow.transform;
        upgradeUI._resultTMP = Make("Results", restartWindow.transform).AddComponent<TextMeshProUGUI>();
        // The restart window starts closed, so Host lists it only after something activates it.
        restartWindow.SetActive(false);

        upgradeWindow = Make("UpgradeWindow", upgrades.transform);
        upgradeUI._upgradeWindow = upgradeWindow.transform;
        foreach (var name in new[] { "speed", "starter", "agility", "armor", "penetration", "money", "drillScale", "fuel", "powerupTime" })
        {
            // Nine upgrades cost 10 at first with 1.5 as cost multiplier and add 1 per level,
            // except agility, which adds 0.005, and drillScale, which adds 0.2.
            AddUpgradeButton(name, 10, 1.5f, name == "agility" ? 0.005f : name == "drillScale" ? 0.2f : 1);
        }
        // Color starts at cost 0 with multiplier 1 and adds 6.
        AddUpgradeButton("color", 0, 1, 6);
        upgradeWindow.SetActive(false);
    }

    /// <summary>
    /// Each button is a child of the upgrade window, so it is active in the hierarchy, and buyable
    /// by Host, only while that window is open.
    /// </summary>
    void AddUpgradeButton(string property, int cost, float costMultiply, float valueAdd)
    {
        var buttonObject = Make(property, upgradeWindow.transform);
        Make("Icon", buttonObject.transform).AddComponent<Image>();
        var button = buttonObject.AddComponent<UpgradeButton>();
        (button.propertyName, button.cost, button.costMultiply, button.valueAdd) = (property, cost, costMultiply, valueAdd);
        button.slider = Make("Slider", buttonObject.transform).transform;
        button.slider.localScale = new Vector3(0, 1, 1);
        button.costTMP = Make("Cost", buttonObject.transform).AddComponent<TextMeshProUGUI>();
        // The label is the text before the cost number, e.g. cost 10 gives the label then 10; Host
        // prints this text beside each level.
        button.costTMP.text = "Цена: " + cost;
        upgradeButtons.Add(button);
    }

    /// <summary>
    /// Reaching the goal sets the music's end flag and starts the timer from its StartTime of 2;
    /// the timer's event opens the restart window.
    /// </summary>
    void BuildGoalEvents()
    {
        var timer = goal.AddComponent<TimerEvent>();
        (timer.StartTime, timer.events) = (2, new UnityEvent());
        timer.events.AddListener(upgradeUI.OpenRestart);
        var trigger = goal.AddComponent<ObjectTrigger>();
        (trigger.obj, trigger._mode, trigger._Events) = (rocket.transform, ObjectTrigger.Mode.Enter, new UnityEvent());
        // The two listeners run in the order they are added.
        trigger._Events.AddListener(() => music.isEnd = true);
        trigger._Events.AddListener(() => timer.Activate(timer.StartTime));
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        // A null parent leaves the object at the root; listed component types are added as the
        // object is made.
        var gameObject = new GameObject(name, components);
        gameObject.transform.parent = parent;
        return gameObject;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>A SimpleAnimation that plays one curve ("_move", "_rotate" or "_scale") and keeps the others flat.</summary>
    static SimpleAnimation Animate(GameObject target, string part, AnimationCurve curve, float speed)
    {
        var animation = target.AddComponent<SimpleAnimation>();
        foreach (var name in new[] { "_move", "_rotate", "_scale" })
        {
            // Curves are set through private fields named by part, e.g. "_scale" gives
            // "_scaleCurve" and "_scaleSpeedMultiplier"; the two parts not chosen get empty
            // curves.
            Serialize(animation, name + "Curve", name == part ? curve : new AnimationCurve());
        }
        // A name with no private instance field of that name makes GetField return null, so
        // SetValue throws.
        Serialize(animation, part + "SpeedMultiplier", speed);
        return animation;
    }

    /// <summary>Sets a private [SerializeField] field, as the engine does when it loads a scene.</summary>
    static void Serialize(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
