// The start: loads the scene, reads one command a line from standard input, runs the frames it asks
// for and prints what the screen shows, until the input ends or the game quits.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Host
{
    static readonly (Color color, string name)[] colorNames =
    {
        (Color.white, "white"), (Color.red, "red"), (Color.green, "green"), (Color.blue, "blue"),
        (Color.yellow, "yellow"), (Color.cyan, "cyan"), (Color.magenta, "magenta"), (Color.gray, "gray")
    };

    public static void Main()
    {
        var scene = Scene.Load();
        // Ends when input runs out or Application.isPlaying turns false; isPlaying is tested
        // first, so no line is read after a command quits the game.
        for (string line; Application.isPlaying && (line = Console.ReadLine()) != null;)
        {
            if (line.Trim().Length > 0)
            {
                // Blank lines are skipped without echo; any other line is echoed, then answered
                // with the screen or "unknown command".
                Console.WriteLine("> " + line);
                Console.WriteLine(Do(scene, line) ? Screen(scene) : "unknown command");
            }
        }
    }

    /// <summary>Plays one command; false when it is not one.</summary>
    public static bool Do(Scene scene, string command)
    {
        // Splits on spaces only, collapsing runs of them; Main passes only non-blank lines, so
        // words[0] exists, and each case reads its later words by position.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            // The name must match a KeyCode member with its case, e.g. "key Space", or the command
            // is unknown; one frame runs at once because Input clears presses at the end of each
            // frame.
            case "key" when Enum.TryParse<KeyCode>(words[1], out var key):
                Input.PressKey(key);
                Engine.Frame();
                return true;
            case "axis":
                // No frame runs here: the value holds for later frames until it is set again.
                Input.SetAxis(words[1], Number(words[2]));
                return true;
            case "wait":
                // Seconds become whole frames, e.g. "wait 1" at fixedDeltaTime 0.02 runs 50 frames
                // whatever the time scale; zero or less runs none, and quitting stops the loop
                // early.
                for (int i = (int)Math.Round(Number(words[1]) / Time.fixedDeltaTime); i > 0 && Application.isPlaying; i--)
                {
                    Engine.Frame();
                }
                return true;
            case "click":
                Engine.Click(new Vector2(Number(words[1]), Number(words[2])));
                return true;
            // An unknown name makes the command unknown; a known button whose panel is inactive
            // does nothing yet still answers with the screen.
            case "button" when scene.buttons.TryGetValue(words[1], out var button):
                if (button.panel.activeInHierarchy)
                {
                    button.click();
                }
                return true;
            case "buy":
                // With the upgrade window closed or no matching property, no button is active, so
                // nothing is bought, yet the command still succeeds.
                scene.upgradeButtons.FirstOrDefault(b => b.propertyName == words[1] && b.gameObject.activeInHierarchy)?.BuyUpgrade();
                return true;
            case "seed":
                // The same seed followed by the same commands replays the same random rolls.
                UnityEngine.Random.InitState(int.Parse(words[1]));
                return true;
        }
        return false;
    }

    public static string Screen(Scene scene)
    {
        var rocket = scene.rocket;
        var hud = scene.hud;
        var text = new StringBuilder();
        var windows = new[] { ("menu", scene.menu), ("HUD", hud.gameObject), ("restart window", scene.restartWindow), ("upgrade window", scene.upgradeWindow) };
        // Only active windows are named, in this order.
        text.AppendLine($"open: {string.Join(", ", windows.Where(w => w.Item2.activeInHierarchy).Select(w => w.Item1))}; time scale {Time.timeScale}");
        text.AppendLine($"HUD: money {hud._money.text}, distance {hud._distance.text}, HP bar {hud.HPMeter.sizeDelta.y:F0}, fuel bar {hud.FuelMeter.sizeDelta.y:F0}, gold icon {(hud.goldImage.enabled ? "on" : "off")}");
        var powerups = new[] { ("drill", rocket.drillPowerup), ("shield", rocket.shieldPowerup), ("speed", rocket.speedPowerup), ("money", rocket.moneyPowerup) };
        text.AppendLine($"rocket{(rocket.GetComponent<SpriteRenderer>().enabled ? "" : " (hidden)")}, {Name(rocket.GetComponent<SpriteRenderer>().color)}: at {(Vector2)rocket.transform.position}, speed {rocket.GetComponent<Rigidbody2D>().velocity.magnitude:F2}, heading {rocket.transform.eulerAngles.z:F0}, power-ups: {string.Join(" ", powerups.Where(p => p.Item2).Select(p => p.Item1).DefaultIfEmpty("none"))}");
        if (scene.slider.gameObject.activeInHierarchy)
        {
            text.AppendLine($"starter slider: power {scene.slider.power:F2}");
        }
        var source = scene.music.GetComponent<AudioSource>();
        scene.menuUI.mixer.GetFloat("MusicVolume", out var musicVolume);
        scene.menuUI.mixer.GetFloat("SFXVolume", out var sfxVolume);
        text.AppendLine($"music: {source.clip?.name ?? "none"} at {source.time:F2} s; MusicVolume {musicVolume} (icon {Name(scene.menuUI.musicImage.color)}), SFXVolume {sfxVolume} (icon {Name(scene.menuUI.sfxImage.color)})");
        // Counts every visible child of the generator, nearest to the rocket first, and describes
        // only the first three.
        var rocks = scene.generator.transform.Cast<Transform>().Where(t => t.GetComponent<SpriteRenderer>().enabled)
            .OrderBy(t => Vector2.Distance(t.position, rocket.transform.position)).ToList();
        text.AppendLine($"rocks: {rocks.Count}{string.Concat(rocks.Take(3).Select(t => $"; {(Vector2)t.position} size {t.GetComponent<Asteroid>().size} {Name(t.GetComponent<SpriteRenderer>().color)}"))}");
        if (scene.restartWindow.activeInHierarchy)
        {
            text.AppendLine("results: " + scene.upgradeUI._resultTMP.text.Replace("\n", "; "));
        }
        if (scene.upgradeWindow.activeInHierarchy)
        {
            text.AppendLine("upgrades: " + string.Join(", ", scene.upgradeButtons.Select(b => $"{b.propertyName} level {b.level} ({b.costTMP.text})")));
        }
        return text.ToString();
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// Colors not in colorNames print as red, green and blue to two decimals, e.g. (1, 0.5, 0) as
    /// "(1.00, 0.50, 0.00)", with alpha left out.
    /// </summary>
    static string Name(Color color) => colorNames.Where(c => c.color == color).Select(c => c.name).DefaultIfEmpty($"({color.r:F2}, {color.g:F2}, {color.b:F2})").First();
}
