/*
 * Runs the game from console input. Main builds the title scene and passes each typed line to Run,
 * which turns it into input changes, a number of frames or a status printout. Frame runs one
 * engine frame and only then looks at the shared state (title, gameOver, Generator, Players) to
 * swap scenes or extend the level. BuildTitle and BuildLevel each reset that state for their
 * scene; the level is wired together from prefab objects, with private fields filled by
 * reflection.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The start: builds the title and level scenes on the engine stand-in and plays them from typed
/// commands, one a line.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed for any line that matches no command, including an empty line or a number that fails
    /// to parse.
    /// </summary>
    private const string Commands = "Commands: press NAME [VALUE], release NAME, wait N, show";
    private const int PlatformLayer = 8;

    public static PlayerController[] Players = new PlayerController[0];
    public static WorldGenerator Generator;

    private static Animator title;
    private static GameObject[] messages;
    private static GameObject canvas;
    private static bool gameOver;

    public static void Main()
    {
        BuildTitle();

        string line;
        while ((line = Console.ReadLine()) != null)
            Run(line);
    }

    public static void Run(string line)
    {
        // Repeated spaces give no empty words, and an empty line leaves command as "" so it
        // reaches the usage text.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        float value = 1f;

        // A bare press sets 1. A given value is parsed with the invariant culture, so "press Jump
        // 0.5" sets 0.5 whatever the locale, while "press Jump x" prints the usage instead.
        if (command == "press" && (words.Length == 2 || words.Length == 3 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
        {
            // Set stamps the change with the next frame number, so GetButtonDown or GetButtonUp
            // only sees it during the first frame that a later wait runs.
            Input.Set(words[1], value);
        }
        else if (command == "release" && words.Length == 2)
        {
            Input.Set(words[1], 0f);
        }
        else if (command == "wait" && words.Length == 2 && int.TryParse(words[1], out int frames))
        {
            // A count of zero or less runs no frame, so pressed input stays pending.
            for (int i = 0; i < frames; i++)
                Frame();
        }
        else if (command == "show" && words.Length == 1)
        {
            Show();
        }
        else
        {
            Console.WriteLine(Commands);
        }
    }

    /// <summary>
    /// Runs one frame; between frames it swaps scenes and keeps the level ahead of the players.
    /// </summary>
    private static void Frame()
    {
        // Scene changes are checked after the whole frame, so a StartLevel or GameOver raised
        // mid-frame never unloads objects that are still being updated.
        PlayerLoop.RunFrame();

        // In Unity the title's exit animation loads the level once StartLevel is set.
        if (title != null && title.GetBool("StartLevel"))
        {
            // Unloading first removes the title objects, and BuildLevel sets title to null so this
            // branch does not fire again.
            PlayerLoop.UnloadScene();
            BuildLevel();
        }
        else if (gameOver)
        {
            PlayerLoop.UnloadScene();
            BuildTitle();
        }
        else if (Generator != null && Players.Max(player => player.transform.position.x) > Generator.WorldEndPoint - 20f)
        {
            Generator.Generate();
        }
    }

    private static void Show()
    {
        if (title != null)
        {
            foreach (GameObject message in messages.Where(message => message.activeSelf))
                Console.WriteLine("Title: " + message.name);
        }

        // Each player's UI appears in its first frame, in the order the players were made.
        for (int i = 0; i < Players.Length && i < canvas.transform.childCount; i++)
        {
            PlayerController player = Players[i];
            Transform ui = canvas.transform.GetChild(i);
            // Child 0 is the name text, so the range starts at 1. With four children it checks
            // indices 1 to 3, the charge icons.
            int icons = Enumerable.Range(1, ui.childCount - 1).Count(icon => ui.GetChild(icon).gameObject.activeSelf);
            Animator anim = player.GetComponent<Animator>();
            // Lists the set animator bools in this fixed order, for example " Dash Swim".
            string pose = string.Concat(new[] { "Dash", "Swim", "Stumble", "Tackle" }.Where(anim.GetBool).Select(name => " " + name));

            // The Vector2 cast drops z and prints two decimals.
            Console.WriteLine(ui.GetComponentInChildren<TextMeshProUGUI>().text + ": position " + (Vector2)player.transform.position
                + " velocity " + player.GetComponent<Rigidbody2D>().velocity + " charges " + player.DimensionCharges + " icons " + icons + pose);
        }
        Console.WriteLine("World: " + GameController.worldState);
    }

    public static void BuildTitle()
    {
        Console.WriteLine("-- Title --");
        // Clearing these stops Frame and Show from reaching objects of the unloaded level.
        Players = new PlayerController[0];
        Generator = null;
        // Without this reset, Frame would rebuild the title again on every frame.
        gameOver = false;

        new GameObject("Main Camera").AddComponent<Camera>();
        AddAudio();

        GameObject titleObject = new GameObject("Title");
        title = titleObject.AddComponent<Animator>();
        title.Play("Title scene - idle animation");
        TitleController controller = titleObject.AddComponent<TitleController>();
        // Each assignment fills a controller field and the array at once, so Show can list
        // whichever message is active.
        messages = new[]
        {
            controller.WelcomeMessage = new GameObject("Welcome"),
            controller.Player1WonMessage = new GameObject("Player 1 won"),
            controller.Player2WonMessage = new GameObject("Player 2 won")
        };
    }

    private static void BuildLevel()
    {
        Console.WriteLine("-- Level --");
        // Clearing title keeps Frame from rebuilding the level on the next frame.
        title = null;
        // Naming layer 8 lets NameToLayer("Platform") find the same layer that groundMask and the
        // parts use.
        LayerMask.layerNames[PlatformLayer] = "Platform";

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraShake2D>();
        PlayerLoseController lose = camera.AddComponent<PlayerLoseController>();
        lose.GameOver = new UnityEvent();
        // The listener only sets a flag; Frame does the unload once the frame has finished.
        lose.GameOver.AddListener(() => gameOver = true);

        AddAudio();
        canvas = new GameObject("Canvas");

        // Prefabs sit under an inactive object, so they never run themselves.
        GameObject prefabs = new GameObject("Prefabs");
        // Only this parent is inactive, so a copy put under another parent becomes active and
        // wakes.
        prefabs.SetActive(false);

        GameObject ui = new GameObject("Player UI");
        ui.AddComponent<RectTransform>();
        ui.transform.SetParent(prefabs.transform);
        Child(ui, "Name").AddComponent<TextMeshProUGUI>();
        PlayerUI playerUI = ui.AddComponent<PlayerUI>();
        Set(playerUI, "offset", new Vector3(0f, 1.5f));
        // Three icons match the three charge children that Show counts.
        Set(playerUI, "charges", new[] { Child(ui, "Charge"), Child(ui, "Charge"), Child(ui, "Charge") });

        Generator = new GameObject("World Generator").AddComponent<WorldGenerator>();
        // The starting part is 30 long; the two random parts below are 20 each.
        Generator.StartWorldPartPrefab = Part(prefabs, 30f);

        GameObject pickupPart = Part(prefabs, 20f);
        GameObject pickup = Child(pickupPart, "Pickup");
        pickup.transform.localPosition = new Vector3(10f, 0f);
        pickup.AddComponent<BoxCollider2D>().isTrigger = true;
        pickup.AddComponent<Pickup>();
        SpawnRandomizer randomizer = pickup.AddComponent<SpawnRandomizer>();
        randomizer.RandomizeScale = true;
        randomizer.RandomizeY = true;
        randomizer.MinimumY = -6f;
        randomizer.MaximumY = -3f;

        // The bouncy pad lies flush in the ground, so a runner comes down onto it.
        GameObject bouncePart = Part(prefabs, 20f);
        GameObject bouncy = Child(bouncePart, "Bouncy");
        // On the ground layer, so the player's groundMask counts the pad as floor.
        bouncy.layer = PlatformLayer;
        bouncy.transform.localPosition = new Vector3(10f, 0.25f);
        BoxCollider2D pad = bouncy.AddComponent<BoxCollider2D>();
        pad.size = new Vector2(4f, 0.5f);
        pad.sharedMaterial = new PhysicsMaterial2D { bounciness = 1f };
        Generator.WorldPartsPrefabs = new[] { pickupPart, bouncePart };

        // P1 starts just ahead, within reach of P2's dash collider but not of its trigger.
        Players = new[] { Player(1, 1.2f, ui), Player(0, 0f, ui) };
        // Players[0] has playerNumber 1, so Player1 here is P1.
        lose.Player1 = Players[0].transform;
        lose.Player2 = Players[1].transform;
    }

    /// <summary>
    /// Player number 1 is P1 on the first controller; number 0 is P2 on the keyboard.
    /// </summary>
    private static PlayerController Player(int number, float x, GameObject ui)
    {
        GameObject body = new GameObject("Player " + number) { tag = "Player" };
        body.transform.position = new Vector3(x, -6.5f);
        body.AddComponent<Rigidbody2D>().mass = 2f;
        body.AddComponent<Animator>();
        CircleCollider2D baseCollider = body.AddComponent<CircleCollider2D>();
        baseCollider.offset = new Vector2(0f, -0.5f);
        // Beside the solid colliders, so that tackles are seen.
        body.AddComponent<CircleCollider2D>().isTrigger = true;

        PlayerController player = body.AddComponent<PlayerController>();
        player.playerNumber = number;
        player.uiPrefab = ui;
        player.graphics = Child(body, "Graphics").transform;
        player.rotObj = Child(body, "Rotation").transform;
        player.shockAnim = Child(body, "Shock").AddComponent<Animator>();
        player.maxSwimY = -3f;
        // Bit 8, the value 256, selects only the Platform layer.
        player.groundMask = 1 << PlatformLayer;
        Set(player, "baseCollider", baseCollider);
        // Upright body 1 by 2; the dash capsule is 2 by 1 and lowered 0.5; the swim capsule is 2
        // by 1 and centred.
        Set(player, "normalCollider", Capsule(body, 1f, 2f, 0f));
        Set(player, "dashCollider", Capsule(body, 2f, 1f, -0.5f));
        Set(player, "swimCollider", Capsule(body, 2f, 1f, 0f));
        // Rises linearly from 0.2 to 1 over one unit of time and stays at 1 after that;
        // Evaluate(0.5) gives 0.6.
        Set(player, "stumbleCurve", new AnimationCurve(new Keyframe(0f, 0.2f), new Keyframe(1f, 1f)));
        return player;
    }

    private static CapsuleCollider2D Capsule(GameObject body, float width, float height, float y)
    {
        CapsuleCollider2D capsule = body.AddComponent<CapsuleCollider2D>();
        capsule.size = new Vector2(width, height);
        capsule.offset = new Vector2(0f, y);
        return capsule;
    }

    /// <summary>
    /// A level part: ground on the "Platform" layer from its origin to length.
    /// </summary>
    private static GameObject Part(GameObject prefabs, float length)
    {
        GameObject part = Child(prefabs, "World Part");
        part.layer = PlatformLayer;
        part.AddComponent<WorldPart>();
        BoxCollider2D ground = part.AddComponent<BoxCollider2D>();
        // Centring the box at half the length makes it span from 0 to length; for 20 the centre is
        // 10.
        ground.offset = new Vector2(length / 2f, 0f);
        ground.size = new Vector2(length, 1f);
        return part;
    }

    private static void AddAudio()
    {
        GameObject audio = new GameObject("Audio");
        audio.AddComponent<AudioSource>();
        AudioController controller = audio.AddComponent<AudioController>();
        // Each GameAudio value gets a clip named after it, so playing any defined value prints
        // "Sound: " and that name.
        foreach (GameAudio sound in Enum.GetValues(typeof(GameAudio)))
            controller.Sounds.Add(new AudioController.Sound { Audio = sound, Clip = new AudioClip { name = sound.ToString() } });
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // A new object sits at the origin, so keeping its world position leaves its local position
        // at zero.
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>
    /// Fills a private [SerializeField] field, as the editor's saved scene would.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        // Only instance fields declared non-public on the target's own type are found; any other
        // name gives null and the call throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
