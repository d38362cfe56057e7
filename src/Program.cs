/*
 * The start: registers the placeholder assets with Resources, builds each scene by name (what the
 * scene files would hold), reads the settings and runs the player on the typed commands.
 * Settings: [scene] --data DIR (persistentDataPath) --platform NAME --catalog URL (GameBrowser.XmlPath).
 */
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Each entry adds one die component to a cube; RegisterAssets runs them in this order and
    /// names each prefab after the component it adds.
    /// </summary>
    static readonly Func<GameObject, DiceScript>[] dice =
    {
        g => g.AddComponent<Dice_d2>(), g => g.AddComponent<Dice_d4>(), g => g.AddComponent<Dice_d6>(),
        g => g.AddComponent<Dice_d8>(), g => g.AddComponent<Dice_d10_0>(), g => g.AddComponent<Dice_d10_1>(),
        g => g.AddComponent<Dice_d10_100>(), g => g.AddComponent<Dice_d12>(), g => g.AddComponent<Dice_d20>()
    };

    public static void Main(string[] args)
    {
        string scene = "main";
        // The default data folder is dice-table under the user's local application data, and
        // --data replaces it.
        Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dice-table");
        GameBrowser.XmlPath = "http://127.0.0.1:8000/game_browser.xml";
        // Each option takes the next argument as its value by advancing i. Any other argument
        // becomes the scene name, so when there are several bare words the last one wins. A
        // --platform value goes through Enum.Parse, which throws on a name that RuntimePlatform
        // lacks.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data") Application.persistentDataPath = args[++i];
            else if (args[i] == "--platform") Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i]);
            else if (args[i] == "--catalog") GameBrowser.XmlPath = args[++i];
            else scene = args[i];
        }
        // Registration has to come first: it installs Build as Player.SceneBuilder and fills
        // Resources, which the Roll scene loads its dice from.
        RegisterAssets();
        Player.Run(scene, Console.In);
    }

    // Blank placeholders for the art, sounds and skins the scenes load.
    public static void RegisterAssets()
    {
        Player.SceneBuilder = Build;
        foreach (var addScript in dice)
        {
            GameObject prefab = GameObject.CreatePrimitive(PrimitiveType.Cube);
            prefab.AddComponent<Rigidbody>();
            prefab.renderer.materials = new[] { new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Diffuse")) };
            // The type name minus its first five characters names the prefab, so Dice_d10_100 is
            // stored at Models/Prefabs/d10_100. Resources.Add also takes the cube out of
            // Player.Objects, so only Instantiate copies of it appear in a scene.
            prefab.name = addScript(prefab).GetType().Name.Substring(5);
            Resources.Add("Models/Prefabs/" + prefab.name, prefab);
        }
        // The four schemes are named 0 to 3, and their colours shift with i / 3f. Scheme 0 has
        // _Color (0, 0.5, 1) and _symbol_color (1, 1, 0). Scheme 3 swaps the red and blue ends,
        // giving (1, 0.5, 0) and (0, 1, 1).
        for (int i = 0; i < 4; i++)
        {
            Material scheme = new Material(Shader.Find("Diffuse")) { name = i.ToString() };
            scheme.SetColor("_Color", new Color(i / 3f, 0.5f, 1 - i / 3f));
            scheme.SetColor("_symbol_color", new Color(1 - i / 3f, 1, i / 3f));
            Resources.Add("Materials/Custom/" + i, scheme);
        }
        for (int i = 0; i < 3; i++) Resources.Add("Textures/wallpapers/wallpaper" + i, new Texture2D(4, 4) { name = "wallpaper" + i });
        Resources.Add("rollSound", new AudioClip { name = "rollSound" });
        Resources.Add("click", new AudioClip { name = "click" });
        Resources.Add("Textures/icon/lock", new Texture2D(4, 4) { name = "lock" });
        Resources.Add("Textures/icon/stat_dot", new Texture2D(4, 4) { name = "stat_dot" });
        Resources.Add("BrowserSkin/browserSkin", new GUISkin());
    }

    /// <summary>
    /// Builds a scene's objects from its name; a name that is not listed only prints a message and
    /// builds nothing.
    /// </summary>
    static void Build(string scene)
    {
        switch (scene)
        {
            case "main":
                // The camera sits 12 units up, turned 90 degrees about x so it looks straight down
                // on the table.
                MainCamera(new Vector3(0, 12, 0), Quaternion.Euler(90, 0, 0));
                Table();
                // Walls at x = ±3 and z = ±5 bound a 6 by 10 area; the Roll scene's Walls(5, 5)
                // gives 10 by 10.
                Walls(3, 5);
                Plane("plane", new Vector3(0, -1, 0), Quaternion.identity);
                new GameObject("cubes").transform.position = new Vector3(0, 3, 0);
                new GameObject("TouchHelper").AddComponent<TouchHelper>();
                new GameObject("GameBehavior").AddComponent<GameBehavior>().skin = new GUISkin();
                break;
            case "select":
                MainCamera(new Vector3(0, 9, -20), Quaternion.identity);
                Plane("plane", new Vector3(0, 9, 10), Quaternion.Euler(-90, 0, 0));
                new GameObject("TouchHelper").AddComponent<TouchHelper>();
                new GameObject("Selector").AddComponent<Selector>().skin = new GUISkin();
                break;
            case "GameBrowser":
                MainCamera(Vector3.zero, Quaternion.identity);
                new GameObject("TouchHelper").AddComponent<TouchHelper>();
                new GameObject("GameBrowser").AddComponent<GameBrowser>();
                break;
            case "Roll":
                MainCamera(new Vector3(0, 12, 0), Quaternion.Euler(90, 0, 0));
                Table();
                Walls(5, 5);
                Transform cubes = new GameObject("cubes").transform;
                string[] kinds = { "d6", "d6", "d20" };
                for (int i = 0; i < kinds.Length; i++)
                {
                    // Load finds the prefab that RegisterAssets stored under this name; a kind
                    // with no prefab gives null, and Instantiate then throws.
                    GameObject die = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Models/Prefabs/" + kinds[i]));
                    // The parent is set before the position, so the position is taken in world
                    // terms: i * 2 - 2 puts the three dice at x = -2, 0 and 2, 3 units up.
                    die.transform.parent = cubes;
                    die.transform.position = new Vector3(i * 2 - 2, 3, 0);
                }
                new GameObject("Roll").AddComponent<Roll>();
                break;
            case "TestVectors":
                MainCamera(new Vector3(12, 28, -70), Quaternion.identity);
                new GameObject("TestVectors").AddComponent<TestVectors>();
                break;
            default:
                Console.WriteLine("no scene " + scene);
                break;
        }
    }

    static void MainCamera(Vector3 position, Quaternion rotation)
    {
        Transform camera = new GameObject("Main Camera").AddComponent<Camera>().transform;
        camera.position = position;
        camera.rotation = rotation;
    }

    static void Table()
    {
        GameObject table = Plane("PlaneTable", Vector3.zero, Quaternion.identity);
        table.layer = 8;
        table.AddComponent<CameraSpy>();
    }

    // Unseen walls at the table's edges keep the dice on it.
    static void Walls(float x, float z)
    {
        // Each plane's up side is turned to face the table's centre: the one at -x is rolled -90
        // degrees so its up side points along +x, and likewise for the others.
        Plane("wall", new Vector3(-x, 0, 0), Quaternion.Euler(0, 0, -90));
        Plane("wall", new Vector3(x, 0, 0), Quaternion.Euler(0, 0, 90));
        Plane("wall", new Vector3(0, 0, -z), Quaternion.Euler(90, 0, 0));
        Plane("wall", new Vector3(0, 0, z), Quaternion.Euler(-90, 0, 0));
    }

    static GameObject Plane(string name, Vector3 position, Quaternion rotation)
    {
        GameObject plane = GameObject.CreatePrimitive(PrimitiveType.Plane);
        plane.name = name;
        plane.transform.position = position;
        plane.transform.rotation = rotation;
        return plane;
    }
}
