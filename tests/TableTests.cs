/*
 * Drives the main table scene in a child Game process, with dice set up in the saved prefs. Rest
 * waits long enough for thrown dice to settle before anything is read. EmptySpot picks a point
 * away from every die, so a tap there rolls instead of hitting a die. The tests check the first
 * throw, rolling by tap, key and shake, locking, dragging, removing dice, the sound toggle, pause
 * and wallpaper, the history screen, the select scene and ads.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The table (scene "main"), driven by typed commands.
public class TableTests
{
    /// <summary>
    /// TwoDice is kind 2 in material 0 and kind 8 in material 2.
    /// </summary>
    const string Rest = "frames 500", TwoDice = "rolls=2.0,8.2";

    // A spot on the table between the button rows, away from every die.
    static string EmptySpot(Game g)
    {
        var spots = new[] { new[] { 100, 200 }, new[] { 380, 200 }, new[] { 100, 600 }, new[] { 380, 600 } };
        var dice = g.Dice();
        // Each spot is scored by the squared distance to its nearest die, and the highest score
        // wins; a die at (110, 210) gives (100, 200) a score of 200, so another spot is chosen.
        var spot = spots.OrderByDescending(s => dice.Min(d => (d.ScreenX - s[0]) * (d.ScreenX - s[0]) + (d.ScreenY - s[1]) * (d.ScreenY - s[1]))).First();
        return "tap " + spot[0] + " " + spot[1];
    }

    [Fact]
    public void OpenThrowsTheSavedSetAndLogsTheTotal()
    {
        using (var g = new Game(Game.Folder(TwoDice)))
        {
            g.Do(Rest);
            var dice = g.Dice();
            // Dice come back in the order they were saved.
            Assert.Equal(new[] { "0", "2" }, dice.Select(d => d.Material));
            // A die at rest sits between 0.45 and 0.55 above the table.
            Assert.All(dice, d => Assert.InRange(d.Y, 0.45f, 0.55f));
            // Kinds 2 and 8 are read as six-sided and twenty-sided here.
            Assert.InRange(dice[0].Value, 1, 6);
            Assert.InRange(dice[1].Value, 1, 20);
            int total = dice[0].Value + dice[1].Value;
            Assert.Contains("Box score_box.H2 \"" + total + "\"", g.Screen());
            // Opening the table throws once, and that throw logs one history line ending "a + b =
            // total".
            Assert.EndsWith(":" + dice[0].Value + " + " + dice[1].Value + " = " + total, Assert.Single(g.History()));
        }
    }

    [Fact]
    public void TapSpaceAndShakeRollAgain()
    {
        using (var g = new Game(Game.Folder(TwoDice)))
        {
            g.Do(Rest);
            // Each of the tap, the held Space key and the two shakes adds one history line, five
            // in all with the first throw.
            g.Do(EmptySpot(g), Rest);
            Assert.Equal(2, g.History().Length);
            g.Do("hold Space 5", Rest);
            Assert.Equal(3, g.History().Length);
            g.Do("shake", Rest);
            g.Do("shake", Rest);
            var totals = g.History().Select(l => l.Split('=')[1]).ToList();
            Assert.Equal(5, totals.Count);
            // Totals must not all match, so the rolls are not fixed.
            Assert.True(totals.Distinct().Count() > 1);
        }
    }

    [Fact]
    public void ALockedDieStaysPutOnRolls()
    {
        using (var g = new Game(Game.Folder(TwoDice)))
        {
            g.Do(Rest);
            Die locked = g.Dice()[1];
            // Tapping a die toggles its lock.
            g.Do(locked.Tap);
            Assert.Contains("[lock]", g.Screen());
            g.Do(EmptySpot(g), locked.Tap, Rest);
            Assert.Equal(2, g.History().Length);
            // A locked die keeps its exact position through a roll.
            Assert.Equal(locked.Position, g.Dice()[1].Position);
            Assert.Contains("[lock]", g.Screen());
            g.Do(locked.Tap);
            Assert.DoesNotContain("[lock]", g.Screen());
        }
    }

    [Fact]
    public void DraggingMovesADie()
    {
        using (var g = new Game(Game.Folder("rolls=2.0")))
        {
            g.Do(Rest);
            Die die = g.Dice()[0];
            // After the drag, the die settles near the point where the touch lifted.
            g.Do("touch " + die.ScreenX + " " + die.ScreenY, "move 250 500", "move 240 600", "lift", "frames 200");
            die = g.Dice()[0];
            Assert.InRange(die.ScreenX, 220, 260);
            Assert.InRange(die.ScreenY, 570, 630);
            Assert.InRange(die.Y, 0.45f, 0.55f);
        }
    }

    [Fact]
    public void RemovingDiceTakesThemFromTheSavedSet()
    {
        using (var g = new Game(Game.Folder("rolls=2.0,8.2,1.1")))
        {
            // Escape cancels the remove mode that "minus" opened.
            g.Do(Rest, "click minus", "key Escape");
            Assert.Contains("Button minus", g.Screen());
            // Each "x" takes the first die in the set, so "2.0" goes first.
            Assert.Contains("sound click volume 0.4", string.Join("\n", g.Do("click minus", "click x")));
            Assert.Equal(2, g.Dice().Count);
            Assert.Contains("rolls=8.2,1.1", g.Prefs());
            g.Do("click x 3", "frames 1");
            Assert.Contains("Button minus", g.Screen());
            // The last two dice go, which leaves an empty saved string.
            g.Do("click minus", "click x", "click x", "frames 1");
            Assert.Empty(g.Dice());
            Assert.Contains("rolls=\n", g.Prefs());
            Assert.Contains("Button minus", g.Screen());
        }
    }

    [Fact]
    public void TheSoundToggleIsRemembered()
    {
        string data = Game.Folder("rolls=2.0");
        using (var g = new Game(data))
        {
            Assert.Contains(g.Do(Rest), l => l.StartsWith("sound rollSound volume"));
            // The choice is saved, so the next run starts with sound off.
            g.Do("click sound", "frames 1");
            Assert.Contains("Toggle(off) sound", g.Screen());
        }
        using (var g = new Game(data))
        {
            Assert.DoesNotContain(g.Do(Rest), l => l.StartsWith("sound rollSound"));
            Assert.Contains("Toggle(off) sound", g.Screen());
            g.Do("click sound");
            // Switching sound back on makes the next roll play its sound.
            Assert.Contains(g.Do(EmptySpot(g), Rest), l => l.StartsWith("sound rollSound"));
        }
    }

    [Fact]
    public void PauseStopsTimeAndStepsTheWallpaper()
    {
        string data = Game.Folder("rolls=2.0");
        using (var g = new Game(data))
        {
            // Pausing right at the start freezes the first die in mid-air.
            g.Do("click pause");
            string midair = g.Dice()[0].Position;
            g.Do("frames 50");
            Assert.Equal(midair, g.Dice()[0].Position);
            // "More games" is disabled when the catalog file cannot be read.
            Assert.Contains("Button button \"More games\" (120, 345, 240, 72) disabled", g.Screen());
            g.Do("click More games", "click <<");
            // The plane's material shows the chosen wallpaper.
            Assert.Contains(g.Do("look"), l => l.StartsWith("plane ") && l.EndsWith("material wallpaper1"));
            g.Do("click >>", "click >>");
            Assert.Contains(g.Do("look"), l => l.StartsWith("plane ") && l.EndsWith("material wallpaper2"));
            g.Do("click Back", "frames 50");
            Assert.NotEqual(midair, g.Dice()[0].Position);
        }
        string catalog = Path.Combine(data, "catalog.xml");
        // Even a catalog with an empty root is enough to enable "More games".
        File.WriteAllText(catalog, "<root/>");
        using (var g = new Game(data, "--catalog", "file://" + catalog))
        {
            // The wallpaper chosen in the first run is kept after the restart.
            Assert.Contains(g.Do("frames 2", "look"), l => l.StartsWith("plane ") && l.EndsWith("material wallpaper2"));
            g.Do("click pause", "click More games", "frames 1");
            Assert.Contains(g.Do("look"), l => l.StartsWith("GameBrowser "));
        }
    }

    [Fact]
    public void HistoryListsTheRollsNewestFirstAndClears()
    {
        using (var g = new Game(Game.Folder("rolls=8.2")))
        {
            g.Do(Rest);
            g.Do(EmptySpot(g), Rest, "click stat", "frames 1");
            string screen = g.Screen();
            var totals = Regex.Matches(screen, "stat.H2 \"(.*?)\"").Select(m => m.Groups[1].Value);
            // The stats screen shows the totals in the same order as the history file lines.
            Assert.Equal(g.History().Select(l => l.Split(':')[1]), totals);
            Assert.Equal(2, Regex.Matches(screen, "stat_text \"\\d\\d\\.\\d\\d\\.\\d\\d \\d?\\d:\\d\\d\"").Count);
            g.Do("click back", "frames 1");
            Assert.Contains("Button minus", g.Screen());
            // "x" on the stats screen clears the history, on screen and in the file.
            g.Do("click stat", "click x", "frames 1");
            Assert.DoesNotContain("stat.H2", g.Screen());
            Assert.Empty(g.History());
            g.Do("key Escape");
            Assert.Contains("Button minus", g.Screen());
        }
    }

    [Fact]
    public void PlusOpensTheSelectScene()
    {
        using (var g = new Game(Game.Folder()))
            Assert.Contains(g.Do("click plus", "look"), l => l.StartsWith("Selector "));
    }

    [Fact]
    public void AdsAreSetUpOnceOnMobile()
    {
        using (var g = new Game(Game.Folder(), "--platform", "Android"))
        {
            // On Android the first frame sets up a bottom banner and enables it.
            Assert.Equal(new[] { "ads: set up BANNER at BOTTOM CENTER_HORIZONTAL", "ads: enabled" }, g.Do("frames 1"));
            // Opening the select scene hides the banner, and going back shows it.
            Assert.Equal(new[] { "ads: hidden", "ads: hidden", "ads: shown" }, g.Do("click plus", "click back", "frames 1"));
        }
        using (var g = new Game(Game.Folder(), "--platform", "WindowsEditor"))
            Assert.DoesNotContain(g.Do("frames 1", "click plus", "click back", "frames 1"), l => l.StartsWith("ads:"));
    }
}
