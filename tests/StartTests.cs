using System.Linq;
using LorreNix.Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheStartQuitsAtTheLicenceCheck()
    {
        // Clears the quit flag a previous test may have left set.
        Player.Reset();
        string log = Host.Output(() => Assert.Equal(0, Program.Main(new string[0])));
        Assert.True(Player.HasQuit);
        Assert.Contains("There is no valid key found on this computer!", log);
        Assert.Contains("closed with no key", log);
        // Time.time over deltaTime equal to 1 means the run stopped after a single frame.
        Assert.Equal(1, Time.time / Time.deltaTime, 3);
    }

    [Fact]
    public void BehindTheGateStartLoadsTheGameAndQuitEndsTheRun()
    {
        Host.Load(0);
        Transform buttons = Host.Find<MainMenu>().transform.Find("Buttons");
        buttons.Find("Start").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        // The button's scene load takes effect only on the next frame.
        Player.Frame();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Host.Find<AppManager>());

        Host.Load(0);
        Host.Find<MainMenu>().transform.Find("Buttons/Quit").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Player.Frame();
        Assert.True(Player.HasQuit);
    }

    [Fact]
    public void TheGameBuildsOneKeyPerSemitoneOfTheSong()
    {
        Host.Load(1);
        Variables.Instance.Music = Variables.Song.FrereJacques;
        PianoManager.Instance.GeneratePiano();
        Player.Run(1f);
        Melody melody = new Melody();
        melody.LoadMelodyFromFile("Melodies/FrereJacques");
        melody.CalculateMinMaxNotes(out Melody.Note minNote, out Melody.Octave minOctave, out Melody.Note maxNote, out Melody.Octave maxOctave);
        PianoNote[] keys = Host.Keys();
        // Keys span the lowest to the highest note inclusive, at twelve semitones to an octave. A
        // span from 48 to 55 needs 8 keys.
        Assert.Equal((int)maxOctave * 12 + (int)maxNote - ((int)minOctave * 12 + (int)minNote) + 1, keys.Length);
        Assert.Equal((minNote, minOctave), (keys[0].KeyNote, keys[0].KeyOctave));
        Assert.Equal((maxNote, maxOctave), (keys.Last().KeyNote, keys.Last().KeyOctave));
        Assert.All(keys, k => Assert.NotNull(k.Indicator));
        Assert.All(keys, k => Assert.NotNull(k.Coll));
        // Distinct collider centres mean no two keys sit in the same place.
        Assert.Equal(keys.Length, keys.Select(k => k.Coll.bounds.center).Distinct().Count());
    }
}
