/*
 * Runs the engine inside the test process and drives it with Player.Command. Run captures whatever
 * the commands print. Assets are registered once per class, and each test gets its own data folder
 * and normal gravity. The tests cover camera data handed to the table shader, tilting and throwing
 * in "Roll", how the "TestVectors" scene lays out every side, which face a die reports, impact
 * sounds, the saved dice set, the fifty-line history and wallpaper wrap-around.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The Roll and TestVectors scenes, the die reading and the rules beneath the table, run in this process.
public class EngineTests
{
    static EngineTests() { Program.RegisterAssets(); }

    public EngineTests()
    {
        Application.persistentDataPath = Game.Folder();
        // Gravity is reset here because EveryKindReadsTheSideThatFacesUp sets it to zero.
        Physics.gravity = new Vector3(0, -9.81f, 0);
    }

    static string Run(params string[] commands)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // Console.Out is swapped only for the duration of the commands and restored in finally
        // even if a command throws, so later output goes back to the real console.
        try { foreach (string c in commands) Player.Command(c); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    static int[] Values() { return GameObject.Find("cubes").transform.Cast<Transform>().Select(t => t.GetComponent<DiceScript>().value).ToArray(); }

    [Fact]
    public void CameraSpyHandsTheCameraPositionToTheTable()
    {
        Run("load Roll", "frames 1");
        Camera.main.transform.position = new Vector3(1, 2, 3);
        Run("frames 1");
        Vector4 v = GameObject.Find("PlaneTable").renderer.material.GetVector("cameraPos");
        // The fourth part, w, stays 0.
        Assert.Equal(new[] { 1f, 2, 3, 0 }, new[] { v.x, v.y, v.z, v.w });
    }

    [Fact]
    public void TheRollSceneTiltsThrowsAndSums()
    {
        Run("load Roll", "frames 300");
        Transform table = GameObject.Find("PlaneTable").transform;
        // Holding the up arrow for 30 frames tilts the table more than a little; 300 more frames
        // bring it back level.
        Run("hold UpArrow 30");
        Assert.InRange(Vector3.Dot(table.rotation * Vector3.up, Vector3.up), 0, 0.99f);
        Run("frames 300");
        Assert.InRange(Vector3.Dot(table.rotation * Vector3.up, Vector3.up), 0.9999f, 1);
        string[] before = GameObject.Find("cubes").transform.Cast<Transform>().Select(t => t.position.ToString()).ToArray();
        string screen = Run("key Space", "frames 400", "screen");
        // After Space and 400 frames no die is where it was, so every die was thrown.
        Assert.DoesNotContain(GameObject.Find("cubes").transform.Cast<Transform>(), t => before.Contains(t.position.ToString()));
        // The last screen line is the label showing the sum of the dice's values.
        Assert.Equal("Label label \"" + Values().Sum() + "\" (50, 50, 300, 200)", screen.Trim().Split('\n').Last());
    }

    [Fact]
    public void TestVectorsTurnsEverySideForward()
    {
        Run("load TestVectors", "frames 50");
        var prefabs = Resources.LoadAll("Models/Prefabs", typeof(GameObject)).Cast<GameObject>().ToArray();
        for (int x = 0; x < prefabs.Length; x++)
        {
            var sides = prefabs[x].GetComponent<DiceScript>().GetSides();
            for (int y = 0; y < sides.Length; y++)
            {
                GameObject copy = GameObject.Find(prefabs[x].name + "(Clone) " + sides[y].Key);
                // Prefab x, side y lands at (3x, 3y, 0), one column per kind and one row per side.
                Assert.Equal(new Vector3(3 * x, 3 * y, 0).ToString(), copy.transform.position.ToString());
                Assert.InRange(Vector3.Dot(copy.transform.rotation * sides[y].Value.normalized, Vector3.forward), 0.9999f, 1.0001f);
                Assert.True(copy.rigidbody.isKinematic);
            }
        }
        // One copy per side of every kind, 82 in all.
        Assert.Equal(82, Run("look").Split('\n').Count(l => l.Contains("(Clone) ")));
    }

    [Fact]
    public void EveryKindReadsTheSideThatFacesUp()
    {
        // With no gravity the dice stay as placed, so the face read after 30 frames is the one
        // that was turned up.
        Physics.gravity = Vector3.zero;
        Run("load none");
        var expected = new Dictionary<GameObject, int>();
        var prefabs = Resources.LoadAll("Models/Prefabs", typeof(GameObject)).Cast<GameObject>().ToArray();
        for (int x = 0; x < prefabs.Length; x++)
            foreach (var side in prefabs[x].GetComponent<DiceScript>().GetSides())
            {
                GameObject die = (GameObject)UnityEngine.Object.Instantiate(prefabs[x]);
                // expected.Count gives every die its own row, so no two dice touch.
                die.transform.position = new Vector3(3 * x, 3 * expected.Count, 0);
                // This turns the side's vector to point straight up.
                die.transform.rotation = Quaternion.FromToRotation(side.Value, Vector3.up);
                expected[die] = side.Key;
            }
        Run("frames 30");
        Assert.All(expected, e => Assert.Equal(e.Value.ToString(), e.Key.name));
        // The d10_100 dice report 0 to 90 in steps of ten, in the order their sides are listed.
        Assert.Equal(new[] { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90 }, expected.Where(e => e.Key.GetComponent<Dice_d10_100>() != null).Select(e => e.Key.GetComponent<DiceScript>().value));
    }

    [Fact]
    public void ImpactsSoundLouderForHarderHitsWhenSoundIsOn()
    {
        // Sound is a static flag, so it is set back to false before this test ends.
        GameBehavior.Sound = true;
        var volumes = Regex.Matches(Run("load Roll", "frames 300"), "sound rollSound volume ([\\d.]+)").Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToList();
        Assert.True(volumes.Count >= 3);
        // The first impact is louder than the last, because the dice hit harder when they first
        // drop.
        Assert.True(volumes.First() > volumes.Last());
        GameBehavior.Sound = false;
        Assert.DoesNotContain("sound", Run("load Roll", "frames 300"));
    }

    [Fact]
    public void TheSavedSetDropsWhatItCannotRead()
    {
        // "x" cannot be read, and "7" has no material part, so both are dropped.
        PlayerPrefs.SetString("rolls", "3.1,x,0.2,7");
        var status = new GameStatus();
        Assert.Equal(new[] { "3.1", "0.2" }, status.GetAllStones().Select(s => s.PrefabId + "." + s.MaterialId));
        // Reading the set rewrites the saved string without the dropped entries.
        Assert.Equal("3.1,0.2", PlayerPrefs.GetString("rolls", null));
        status.Add(new StoneClass(8, 3));
        Assert.Equal("3.1,0.2,8.3", PlayerPrefs.GetString("rolls", null));
    }

    [Fact]
    public void TheHistoryKeepsTheNewestFiftyAcrossARestart()
    {
        var log = new Logging();
        // 52 lines go into a history of 50, so the two oldest are dropped.
        for (int i = 1; i <= 52; i++) log.AddLine("line: " + i);
        var lines = log.GetLines();
        Assert.Equal(50, lines.Count);
        Assert.Equal(new[] { "line: 52", "line: 3" }, new[] { lines[0][1], lines[49][1] });
        // Each entry is a pair of a timestamp and the text.
        Assert.Matches(@"^\d\d\.\d\d\.\d\d \d?\d:\d\d$", lines[0][0]);
        var restarted = new Logging();
        Assert.Equal(lines.Select(l => l[1]), restarted.GetLines().Select(l => l[1]));
        restarted.AddLine("");
        // An empty line is still stored, and a new Logging reads it back first.
        Assert.Equal("", new Logging().GetLines()[0][1]);
        restarted.Clear();
        Assert.Empty(new Logging().GetLines());
    }

    [Fact]
    public void TheWallpaperWrapsBothWays()
    {
        var preload = new Preload();
        preload.CurrentWallpaper = -1;
        // Going below 0 wraps to 2, so there are three wallpapers.
        Assert.Equal(2, preload.CurrentWallpaper);
        preload.CurrentWallpaper = 3;
        // Going past 2 wraps to 0, and the index is saved under "wallpaper".
        Assert.Equal(0, PlayerPrefs.GetInt("wallpaper", -1));
    }
}
