/*
 * Drives the game from the console: Main builds the scenes through Start, prints the first screen,
 * then passes each non-blank input line to Run and prints its reply. Run turns a command (press,
 * tap, touch, key, wait or network) into engine frames and answers with Screen, a one-line
 * snapshot of what is active. A command it cannot parse runs no frame.
 */
using System;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The game's start: loads the game scene on the engine stand-in, then plays one typed command a line
/// and prints what the screen shows after it.
/// </summary>
public static class Host
{
    public static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0) Console.WriteLine(Run(line));
        }
    }

    public static void Start()
    {
        Application.isEditor = true;
        Engine.Start(Scenes.Game, Scenes.Reward);
        // Loading only runs Awake; this frame runs the scripts' Start methods, so the first
        // printed screen already shows the game set up.
        Engine.Frame();
    }

    /// <summary>Plays one command; what it does not know changes nothing.</summary>
    public static string Run(string command)
    {
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.FirstOrDefault(), name = words.ElementAtOrDefault(1);
        float x = 0, y = 0;
        var key = KeyCode.Escape;
        if (verb == "press" && !Engine.Press(name)) return $"no button {name} is up";
        if (verb == "tap" && !MobileAds.Tap(name)) return $"no {name} ad is shown";
        // For example, touch 0 -3 becomes one Began touch at (0, -3). A key given as a number such
        // as 7 passes Enum.TryParse, so IsDefined turns away numbers that name no key. wait 1 runs
        // round(1 / 0.02) = 50 frames.
        if (verb == "touch" && words.Length == 3 && float.TryParse(name, out x) && float.TryParse(words[2], out y))
            Engine.Frame(new Touch { position = new Vector2(x, y), phase = TouchPhase.Began });
        else if (verb == "key" && words.Length == 2 && Enum.TryParse(name, out key) && Enum.IsDefined(key))
            Engine.Frame(key: key);
        else if (verb == "wait" && words.Length == 2 && float.TryParse(name, out x)) Engine.Run(x);
        else if (verb == "network" && (name == "on" || name == "off"))
        {
            MobileAds.NetworkOn = name == "on";
            Engine.Frame();
        }
        else if (verb == "press" || verb == "tap") Engine.Frame();
        else return "unknown command: " + command;
        return Screen();
    }

    /// <summary>The scene, the ninja's lane, the texts and buttons up, what else is shown and what falls.</summary>
    public static string Screen()
    {
        var line = "scene " + SceneManager.GetActiveScene().buildIndex;
        if (NinjaMan.Intence != null) line += " | ninja " + Lane(NinjaMan.Intence.transform.position.x);
        line += " | texts " + string.Join(", ", Object.FindObjectsOfType<Text>().Select(t => $"\"{t.text}\""));
        // Only objects active with all their parents are listed, because FindObjectsOfType skips
        // the rest. Buttons are further filtered by Engine.Up, the same test that press uses.
        line += " | buttons " + string.Join(" ", Object.FindObjectsOfType<Button>().Where(Engine.Up).Select(b => b.name));
        var sprites = Object.FindObjectsOfType<SpriteRenderer>();
        // A sprite without a Rigidbody2D counts as scenery or UI; one with a body is listed under
        // falling, with the lane of its x.
        line += " | shown " + string.Join(" ", sprites.Where(s => s.gameObject.GetComponent<Rigidbody2D>() == null).Select(s => $"{s.name}:{s.sprite.name}"));
        line += " | falling " + string.Join(" ", sprites.Where(s => s.gameObject.GetComponent<Rigidbody2D>() != null).Select(s => $"{s.sprite.name}@{Lane(s.transform.position.x)}"));
        return line;
    }

    /// <summary>
    /// The comparison is exact: x names a lane only when it equals one of NinjaMan's three dropper
    /// x values; otherwise the raw number is printed.
    /// </summary>
    static string Lane(float x) =>
        x == NinjaMan.ObstacleDropperLeftPos.x ? "left" : x == NinjaMan.ObstacleDropperMidPos.x ? "middle" : x == NinjaMan.ObstacleDropperRightPos.x ? "right" : x.ToString();
}
