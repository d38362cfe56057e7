/*
 * Drives the "select" scene in a child Game process: dragging the carousel, the arrows that change
 * material, and adding a die with "plus". Carousel waits 100 frames, then reads back every
 * carousel die and which one is raised. The last test restarts on the same folder to show that the
 * kind, material and set are kept.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

// Choosing a die (scene "select"), driven by typed commands.
public class SelectTests
{
    // Every die in the carousel, "name material", and the current one (raised to y = 13).
    static List<string> Carousel(Game g, out string current)
    {
        // 100 frames give the carousel time to settle before it is read.
        var lines = g.Do("frames 100", "look").Where(l => l.Contains("(Clone)")).ToList();
        // The raised die is the only one at y 13; its name is the text before the first "(".
        current = lines.Single(l => l.Contains(", 13, 0)")).Split('(')[0];
        // The last word of each look line is its material.
        return lines.Select(l => l.Split('(')[0] + " " + l.Split(' ').Last()).ToList();
    }

    [Fact]
    public void ADragMovesTheCarousel()
    {
        using (var g = new Game(Game.Folder(), "select"))
        {
            string current;
            // Nine kinds, all in material 0, and d2 comes first.
            Assert.Equal(new[] { "d2", "d4", "d6", "d8", "d10_0", "d10_1", "d10_100", "d12", "d20" }.Select(d => d + " 0"), Carousel(g, out current));
            Assert.Equal("d2", current);
            // A drag of 150 pixels to the left moves the carousel on by one.
            g.Do("touch 300 400", "move 250 400", "move 200 400", "move 150 400", "lift");
            Carousel(g, out current);
            Assert.Equal("d4", current);
        }
    }

    [Fact]
    public void TheArrowsCycleTheSchemes()
    {
        using (var g = new Game(Game.Folder(), "select"))
        {
            string current;
            g.Do("click up_arrow");
            // From material 0, the up arrow goes to 3, and two presses of the down arrow go from 3
            // to 1, so the materials wrap at both ends.
            Assert.All(Carousel(g, out current), d => Assert.EndsWith(" 3", d));
            g.Do("click down_arrow", "click down_arrow");
            Assert.All(Carousel(g, out current), d => Assert.EndsWith(" 1", d));
        }
    }

    [Fact]
    public void ChoosingAddsTheDieToTheTable()
    {
        // The folder starts with one die saved, kind 2 and material 0.
        string data = Game.Folder("rolls=2.0");
        using (var g = new Game(data, "select"))
        {
            // The drag picks d4, kind 1, and the down arrow picks material 1, so plus adds "1.1".
            g.Do("frames 2", "touch 300 400", "move 150 400", "lift", "frames 100", "click down_arrow", "frames 1", "click plus", "frames 1");
            Assert.Equal(new[] { "0", "1" }, g.Dice().Select(d => d.Material));
            // The chosen kind and material are saved next to the set.
            Assert.Contains("rolls=2.0,1.1\nstone_type=1\nstone_material=1", g.Prefs());
        }
        using (var g = new Game(data, "select"))
        {
            string current;
            Assert.All(Carousel(g, out current), d => Assert.EndsWith(" 1", d));
            // A restart brings back the last kind and material.
            Assert.Equal("d4", current);
            g.Do("click back", "frames 1");
            Assert.Equal(2, g.Dice().Count);
            // Escape leaves the select scene without adding a die.
            g.Do("click plus", "key Escape", "frames 1");
            Assert.Equal(2, g.Dice().Count);
            // The up arrow goes from material 1 back to 0, and a tap on the raised die at the
            // centre adds it, so "1.0" is saved.
            g.Do("click plus", "click up_arrow", "frames 1", "tap 240 400", "frames 1");
            Assert.Equal(new[] { "0", "1", "0" }, g.Dice().Select(d => d.Material));
            Assert.Contains("rolls=2.0,1.1,1.0\nstone_type=1\nstone_material=1", g.Prefs());
        }
    }
}
