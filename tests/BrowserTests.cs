/*
 * Checks the "GameBrowser" scene against catalogs built on disk for each test. Catalog writes
 * three small image files and a catalog.xml into the data folder, and Entry and ThreeGames build
 * the game entries it wraps. Each test starts the game through Game with "--catalog" pointing at
 * that file, steps frames so the catalog can load, and reads back the printed screen, the scene
 * list or the links that were opened.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// More games (scene "GameBrowser") over catalogs written into a temporary folder.
public class BrowserTests
{
    static string Catalog(string data, string games)
    {
        // One file is written per size, named "WIDTHxHEIGHT.png", so the sizes used in Entry must
        // be among these three.
        foreach (var size in new[] { new[] { 128, 64 }, new[] { 64, 64 }, new[] { 64, 128 } })
        {
            // Each file is only 24 bytes: a fixed 8-byte signature, then the two size numbers at
            // offsets 19 and 23; the byte cast keeps only values up to 255.
            byte[] png = new byte[24];
            new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }.CopyTo(png, 0);
            png[19] = (byte)size[0];
            png[23] = (byte)size[1];
            File.WriteAllBytes(Path.Combine(data, size[0] + "x" + size[1] + ".png"), png);
        }
        string file = Path.Combine(data, "catalog.xml");
        // Every "IMG" in the entries becomes a file URL into the data folder, so "IMG64x64.png"
        // points at the file written above.
        File.WriteAllText(file, "<root>" + games.Replace("IMG", "file://" + data + "/") + "</root>");
        return "file://" + file;
    }

    static string Entry(int id, string img, string extra = "")
    {
        return string.Format("<game id=\"{0}\" img=\"IMG{1}.png\" link_android=\"market://{0}\" link_ios=\"itms://{0}\" name=\"Game {0}\"{2}>About {0}</game>", id, img, extra);
    }

    /// <summary>
    /// Ids are listed out of order (3, 1, 2) so the first test can show that the browser sorts
    /// them.
    /// </summary>
    static string ThreeGames { get { return "<games>" + Entry(3, "64x128") + Entry(1, "128x64") + Entry(2, "64x64") + "</games>"; } }

    [Fact]
    public void TheCatalogListsItsGamesById()
    {
        string data = Game.Folder();
        using (var g = new Game(data, "GameBrowser", "--catalog", Catalog(data, ThreeGames)))
        {
            g.Do("frames 10");
            string screen = g.Screen();
            // The names come back in order 1, 2, 3 although the catalog lists 3 first.
            Assert.Equal(new[] { "Game 1", "Game 2", "Game 3" }, Regex.Matches(screen, "nameLabel \"(.*?)\"").Select(m => m.Groups[1].Value));
            // Each image is drawn 480 wide, and its height follows its shape: 128x64 gives 240,
            // 64x64 gives 480 and 64x128 gives 960.
            Assert.Equal(new[] { "128x64.png] (0, 21, 480, 240)", "64x64.png] (0, 315, 480, 480)", "64x128.png] (0, 850, 480, 960)" },
                Regex.Matches(screen, "Texture  \\[(.*)").Select(m => m.Groups[1].Value));
            Assert.Contains("Label label \"About 2\"", screen);
        }
    }

    [Fact]
    public void BrokenCatalogsShowNoGames()
    {
        string data = Game.Folder();
        // A root with no games element is reported as "Wrong xml".
        using (var g = new Game(data, "GameBrowser", "--catalog", Catalog(data, "<other/>")))
            Assert.Contains("Label label \"Wrong xml\"", string.Join("\n", g.Do("frames 10", "screen")));
        using (var g = new Game(data, "GameBrowser", "--catalog", "file://" + data + "/missing.xml"))
        {
            var lines = g.Do("frames 10", "screen");
            Assert.Contains(lines, l => l.StartsWith("exception: WWW download had an error:"));
            Assert.DoesNotContain(lines, l => l.Contains("nameLabel"));
        }
        // Game 2 loses its iOS link, which makes it fail to read: the browser logs a warning and
        // still lists games 1 and 3.
        string games = "<games>" + Entry(1, "128x64") + Entry(2, "64x64").Replace(" link_ios=\"itms://2\"", "") + Entry(3, "64x128") + "</games>";
        using (var g = new Game(data, "GameBrowser", "--catalog", Catalog(data, games)))
        {
            var lines = g.Do("frames 10", "screen");
            Assert.Contains(lines, l => l.StartsWith("warning: Error in ReadGames"));
            Assert.Equal(new[] { "Game 1", "Game 3" }, lines.Where(l => l.Contains("nameLabel")).Select(l => Regex.Match(l, "\"(.*)\"").Groups[1].Value));
        }
        // No "none.png" file exists, so only the second game's texture shows.
        using (var g = new Game(data, "GameBrowser", "--catalog", Catalog(data, "<games>" + Entry(1, "none") + Entry(2, "64x64") + "</games>")))
            Assert.Contains("Texture  [64x64.png]", string.Join("\n", g.Do("frames 10", "screen")));
    }

    [Fact]
    public void ATapOpensTheStoreLinkForThePlatform()
    {
        string data = Game.Folder(), catalog = Catalog(data, ThreeGames);
        // Each row is a platform and the link a tap should open; null means the editor opens
        // nothing.
        foreach (var platform in new[] { new[] { "Android", "open market://2" }, new[] { "IPhonePlayer", "open itms://2" }, new[] { "WindowsEditor", null } })
            using (var g = new Game(data, "GameBrowser", "--catalog", catalog, "--platform", platform[0]))
            {
                // A tap at (240, 480) lands on the second game, so the opened link ends in 2.
                var opened = g.Do("frames 10", "tap 240 480").Where(l => l.StartsWith("open")).ToArray();
                Assert.Equal(platform[1] == null ? new string[0] : new[] { platform[1] }, opened);
            }
        using (var g = new Game(data, "GameBrowser", "--catalog", catalog))
        {
            // A downward drag of 400 pixels scrolls the list, which leaves the first name label at
            // a negative y.
            g.Do("frames 10", "touch 240 100", "move 240 300", "move 240 500", "lift", "frames 2");
            Assert.Contains("nameLabel \"Game 1\" (0, -", g.Screen());
            // Both the Back button and the Escape key return to the "GameBehavior" scene.
            g.Do("click Back", "frames 1");
            Assert.Contains(g.Do("look"), l => l.StartsWith("GameBehavior "));
            g.Do("load GameBrowser", "frames 10", "key Escape", "frames 1");
            Assert.Contains(g.Do("look"), l => l.StartsWith("GameBehavior "));
        }
    }
}
