/*
 * Builds each scene's objects in code and sets their fields before any script runs. Engine.Load
 * calls a builder and only afterwards runs Awake, so every reference set here is in place when the
 * scripts wake. Game creates the managers, three drop points, an obstacle template, the ninja with
 * its hidden shield, a detector below the lanes, and a score board with its buttons. Reward
 * creates a gift button, a hidden shield, a hidden loading panel with a status text, and a close
 * button. The helpers make named objects at world positions, text labels, and buttons that call a
 * given action on click.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects that each scene holds, and wires their fields as the scene would:
/// the game scene is build index 0, the reward scene build index 1. Art is a blank named Sprite.
/// </summary>
public static class Scenes
{
    public static void Game()
    {
        var manager = Make("Manager");
        manager.AddComponent<AdmobMan>();
        var audio = manager.AddComponent<AudioMan>();
        // Each sound gets its own child object, and AddComponent copies the object's name, so a
        // source's name tells which sound it is.
        audio.PopAS = Make("Pop", parent: manager.transform).AddComponent<AudioSource>();
        audio.NinjaAS = Make("Ninja", parent: manager.transform).AddComponent<AudioSource>();
        audio.SwordAS = Make("Sword", parent: manager.transform).AddComponent<AudioSource>();
        manager.AddComponent<NativeCommunicator>();
        manager.AddComponent<RewardADMan>();

        var dropper = Make("ObstacleDropper").AddComponent<ObstacleDropper>();
        // The drop points sit at x -2, 0 and 2, all at y 6, well above the ninja at y -3.
        dropper.ObstacleDropperLeft = Make("DropperLeft", -2, 6).transform;
        dropper.ObstacleDropperMid = Make("DropperMid", 0, 6).transform;
        dropper.ObstacleDropperRight = Make("DropperRight", 2, 6).transform;
        dropper.ObstacleDropperParent = Make("Obstacles").transform;
        var obstacle = Make("Obstacle");
        obstacle.AddComponent<SpriteRenderer>();
        // RIGI points at this object's own body; Instantiate redirects such fields to the clone's
        // components, so each dropped obstacle moves its own Rigidbody2D.
        obstacle.AddComponent<ObstacleMan>().RIGI = obstacle.AddComponent<Rigidbody2D>();
        // With the ninja's box also 0.8, physics counts a touch when the two centres are less than
        // (0.8 + 0.8) / 2 = 0.8 apart on both axes.
        obstacle.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        // The template is removed from the engine's object list, so it gets no frames, physics or
        // FindObjectsOfType results; only its clones do.
        dropper.ObstaclePrefab = Engine.Prefab(obstacle);
        dropper.Bomb = Art("Bomb");
        dropper.Ninja_Star = Art("Ninja_Star");
        dropper.Shield = Art("Shield");
        dropper.ScoreText = Label("Score", "0 M");
        dropper.LeftButton_IMG = StartButton("Left", () => dropper.StartGame(-1));
        dropper.RightButton_IMG = StartButton("Right", () => dropper.StartGame(1));
        dropper.BigShield = Make("BigShield");
        dropper.BigShield.AddComponent<SpriteRenderer>().sprite = dropper.Shield;
        dropper.BigShield.SetActive(false);

        var ninja = Make("Ninja", 0, -3).AddComponent<NinjaMan>();
        ninja.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        // Make sets the parent first, so the world position (0, -3) gives a local offset of zero,
        // and the shield follows the ninja wherever it moves.
        ninja.ShieldObj = Make("NinjaShield", 0, -3, ninja.transform);
        ninja.ShieldIMG = ninja.ShieldObj.AddComponent<SpriteRenderer>();
        ninja.ShieldObj.AddComponent<Animator>();
        ninja.ShieldObj.SetActive(false);
        ninja.GreenShield = Art("GreenShield");
        ninja.YellowShield = Art("YellowShield");

        var detector = Make("Detector", 0, -6);
        detector.AddComponent<ObstacleDetector>();
        // Against a 0.8 obstacle, this 6 by 1 box overlaps when |dx| < 3.4 and |dy| < 0.9, so it
        // covers all three lanes at once.
        detector.AddComponent<BoxCollider2D>().size = new Vector2(6, 1);

        var board = Make("ScoreBoard").AddComponent<ScoreBoardMan>();
        // The labels and buttons are children of the board, so hiding the board hides them all
        // through activeInHierarchy.
        board.UILastScore = Label("LastScore", "0 M", board.transform);
        board.UIHighestScore = Label("HighestScore", "Highest 0 M", board.transform);
        Button("Play", board.CallInitGameMethod, board.transform);
        Button("Share", board.CallShareMethod, board.transform);
        // NativeCommunicator.Intence is read when the button is pressed, not now; no Awake has run
        // while this builder executes.
        Button("Rate", () => NativeCommunicator.Intence.OpenAndroidMarket(), board.transform);
        Button("Mail", () => NativeCommunicator.Intence.StartEmailActivity(), board.transform);
        Button("Policy", () => NativeCommunicator.Intence.OpenPP(), board.transform);

        Make("Shuriken", -3, 7).AddComponent<Rotate>().Speed = 2;
        Make("Cloud", 3, 7).AddComponent<ShakeMe>();
    }

    public static void Reward()
    {
        var scene = Make("RewardScene").AddComponent<RewardSceneMan>();
        scene.GiftObj = Button("Gift", scene.OnPressGift).gameObject;
        scene.Shield = Make("Shield");
        scene.Shield.AddComponent<SpriteRenderer>().sprite = Art("Shield");
        scene.Shield.SetActive(false);
        scene.MianPanel = Make("LoadingPanel");
        // The status text is a child of the panel, so it stays hidden until the panel is shown.
        scene.StatusText = Label("Status", "", scene.MianPanel.transform);
        scene.MianPanel.SetActive(false);
        Button("Close", () => scene.CloseRewardScene(true));
    }

    static GameObject Make(string name, float x = 0, float y = 0, Transform parent = null)
    {
        var o = new GameObject(name);
        // The parent is set before the position, so the x and y given are world coordinates,
        // converted into an offset from the parent.
        o.transform.parent = parent;
        o.transform.position = new Vector3(x, y);
        return o;
    }

    static Sprite Art(string name) => new Sprite { name = name };

    static Text Label(string name, string text, Transform parent = null)
    {
        var label = Make(name, parent: parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Button(string name, UnityAction click, Transform parent = null)
    {
        var o = Make(name, parent: parent);
        o.AddComponent<Image>();
        var button = o.AddComponent<Button>();
        // AddComponent gives the Button the object's name, which is the name the host's press
        // command matches.
        button.onClick.AddListener(click);
        return button;
    }

    /// <summary>A start button: its image is off until a round starts.</summary>
    static Image StartButton(string name, UnityAction click)
    {
        var button = Button(name, click);
        button.gameObject.AddComponent<Animator>();
        var image = button.gameObject.GetComponent<Image>();
        // With the Image disabled, Engine.Up treats the button as down: pressing it fails and
        // Screen leaves it out until a script enables the image.
        image.enabled = false;
        return image;
    }
}
