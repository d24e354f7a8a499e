using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LorreNix;
using LorreNix.FPSCounter;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;
using static Melody;

/// <summary>
/// The game scene's jobs (13 to 25, 27 to 30), played through the scene that example/ builds.
/// </summary>
public class GameTests
{
    private static Variables Vars => Variables.Instance;
    private static AppManager App => AppManager.Instance;
    private static SolviraGeneratorUI Ui => SolviraGenerator.Instance.Ui;

    /// <summary>
    /// The game scene in this mode, at 100 BPM with 8 notes of the song, keys old enough to strike.
    /// </summary>
    private static void Load(Variables.GameMode mode, Variables.Song song = Variables.Song.HymneALaJoie)
    {
        Host.Load(1);
        Vars.Mode = mode;
        Vars.BeatsPerMinute = 100;
        Ui.Dropdowns["Music"].value = (int)song;
        Ui.Sliders["Max number of notes"].RawValue = 8;
        Player.Run(2f);
    }

    private static Transform Stick(string hand) => Host.Find<ViveControllerCollider>().transform.root.Find("Controller (" + hand + ")/a/b/Stick");

    /// <summary>
    /// Swings the stick down through the key: over it, just above it, then below it, a frame each;
    /// it meets the key on the last frame.
    /// </summary>
    private static void Strike(PianoNote key, string hand = "left")
    {
        Transform stick = Stick(hand);
        Bounds b = key.Coll.bounds;
        stick.position = b.center + Vector3.up;
        Player.Frame();
        stick.position = b.center + Vector3.up * (b.extents.y + 0.05f);
        Player.Frame();
        stick.position = b.center - Vector3.up * (b.extents.y + 0.05f);
        Player.Frame();
    }

    private static PianoNote Key(MelodyElement me) => PianoManager.Instance.GetPianoNote(me.ElementNote, me.ElementOctave);

    private static int Frames(float beats) => (int)Math.Round(BeatsToSeconds(beats) / Time.deltaTime);

    private static void RunFrames(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Player.Frame();
        }
    }

    private static void WaitForSheet(int notes)
    {
        for (int i = 0; i < 2000 && SheetManager.Instance.SheetNotes.childCount != notes; i++)
        {
            Player.Frame();
        }
        Assert.Equal(notes, SheetManager.Instance.SheetNotes.childCount);
    }

    /// <summary>
    /// Once the sheet shows the notes, strikes each as it falls due, with both sticks in turn;
    /// wrong[i] strikes the next key up instead, late[i] strikes that many frames late.
    /// </summary>
    private static void PlayBack(List<MelodyElement> notes, int[] late = null, bool[] wrong = null, Action<int> beforeStrike = null)
    {
        WaitForSheet(notes.Count);
        int wait = 0;
        for (int i = 0; i < notes.Count; i++)
        {
            int delay = late == null ? 0 : late[i];
            RunFrames(wait + delay);
            beforeStrike?.Invoke(i);
            PianoNote key = Key(notes[i]);
            if (wrong != null && wrong[i])
            {
                key = Host.Keys().First(k => k != key);
            }
            Strike(key, i % 2 == 0 ? "left" : "right");
            wait = Frames(notes[i].ElementDuration) - 2;
        }
    }

    private static List<float> Pitches(PianoNote key) => key.GetComponent<AudioSource>().OneShots.Select(s => s.pitch).ToList();

    [Fact]
    public void PianoKeysFollowTheGradientTheCurveAndTheirSettings()
    {
        Load(Variables.GameMode.Legacy);
        PianoNote[] keys = Host.Keys();
        Gradient gradient = Field<Gradient>(PianoManager.Instance, "rainbowGradient");
        for (int i = 0; i < keys.Length; i++)
        {
            Assert.Equal(gradient.Evaluate((float)i / keys.Length), keys[i].Render.material.color);
            Vector3 p = keys[i].transform.position;
            Assert.Equal(Vars.Height + Vars.VerticalSize, p.y, 3);
            Assert.Equal(Vars.Distance - keys[i].Coll.bounds.size.z, Radius(keys[i]), 3);
        }

        Ui.Dropdowns["Music"].value = (int)Variables.Song.Kalinka;
        Player.Run(0.5f);
        Assert.True(keys[0] == null);
        Assert.Equal(Octave.Octave_5, Host.Keys().Last().KeyOctave);

        keys = Host.Keys();
        double span = Span();
        Ui.Sliders["Curvature angle"].RawValue = 70;
        Player.Run(0.5f);
        Assert.True(keys[0] == null);
        Assert.True(Span() < span * 0.7);

        int count = Host.Keys().Length;
        Ui.Sliders["Max number of notes"].RawValue = 20;
        Player.Run(0.5f);
        Assert.True(Host.Keys().Length > count);

        float depth = Host.Keys()[0].Coll.size.z;
        Ui.Sliders["Size notes"].RawValue = 50;
        Player.Run(0.5f);
        Assert.Equal(depth / 2f, Host.Keys()[0].Coll.size.z, 4);

        Vars.SolidColor = true;
        Ui.Sliders["Distance"].RawValue = 1.5f;
        Player.Run(0.5f);
        Assert.All(Host.Keys(), k => Assert.Equal(Color.white, k.Render.material.color));
        Assert.All(Host.Keys(), k => Assert.Equal(1.5f - k.Coll.bounds.size.z, Radius(k), 3));

        keys = Host.Keys();
        Vector3 before = keys[0].transform.position;
        Ui.Sliders["Offset angle"].RawValue = 30;
        Player.Frame();
        Assert.True(Quaternion.AngleAxis(30, Vector3.up) * before == keys[0].transform.position);
    }

    private static float Radius(PianoNote key) => new Vector3(key.transform.position.x, 0f, key.transform.position.z).magnitude;

    private static double Span()
    {
        Vector3 first = Host.Keys()[0].transform.position;
        Vector3 last = Host.Keys().Last().transform.position;
        return Math.Atan2(last.x, last.z) - Math.Atan2(first.x, first.z);
    }

    private static float Pitch(PianoNote key) => Mathf.Pow(2f, ((int)key.KeyOctave * 12 + (int)key.KeyNote - 48) / 12f);

    [Fact]
    public void ClassicModePlaysTheMelodyScoresThePlayerAndPausesOrGoesOnToTheNextSong()
    {
        Load(Variables.GameMode.Legacy);
        Ui.Toggles["Pause between songs"].isOn = true;
        List<MelodyElement> notes = PianoManager.Instance.PianoMelody.MusicalScore.ToList();
        PianoNote first = Key(notes[0]);
        UIManager.Instance.ButtonStart.onClick.Invoke();
        Player.Run(2f);
        Assert.Equal(0.35f, first.Indicator.color.a, 3);
        Assert.Equal(350f, first.transform.GetChild(0).localEulerAngles.x, 1);
        Player.Run(BeatsToSeconds(notes.Count - 1));
        foreach (PianoNote key in Host.Keys())
        {
            Assert.Equal(notes.Count(n => Key(n) == key), Pitches(key).Count);
            Assert.All(Pitches(key), p => Assert.Equal(Pitch(key), p, 4));
        }

        List<SheetNote> sheet = new List<SheetNote>();
        float size = 0f;
        int[] late = { 0, 0, 6, 45, 0, 0, 0, 0 };
        bool[] wrong = { false, false, false, false, false, true, false, false };
        PlayBack(notes, late, wrong, i =>
        {
            if (i == 0)
            {
                sheet = SheetManager.Instance.SheetNotes.Cast<Transform>().Select(t => t.GetComponent<SheetNote>()).ToList();
                size = sheet[0].Img.transform.localScale.x;
            }
            if (i == 1)
            {
                Assert.Equal(new[] { true, false, false, false }, Milestones().Select(m => m.color.a > 0.5f));
            }
            if (i == 3)
            {
                Assert.True(sheet[3].LateBeats > 0.5f);
                Assert.True(sheet[3].Img.color.r > 0.5f);
            }
            if (i == 4)
            {
                Assert.Contains("+120", SheetManager.Instance.SheetNotesScores.Cast<Transform>().Select(t => t.GetComponent<Text>().text));
            }
        });
        Player.Run(0.8f);
        Assert.Equal(200 * 5 + 190 + 120, App.Score);
        Assert.Equal(size * 0.15f, sheet[5].Img.transform.localScale.x, 4);
        Assert.Equal(size * 2.5f, sheet[7].Img.transform.localScale.x, 4);
        Transform board = SheetManager.Instance.transform.Find("SheetCanvas/SheetScore");
        Assert.Equal(0.02f + 1310f / 1600f * 0.97f, ((RectTransform)board.Find("Progress")).anchorMax.x, 4);
        Assert.All(Milestones(), m => Assert.Equal(0.8f, m.color.a, 3));
        Assert.Equal("1310", board.Find("Score").GetComponent<Text>().text);

        GameObject win = Field<GameObject>(App, "WinFX");
        Assert.False(win.activeSelf);
        Player.Run(0.4f);
        Assert.True(win.activeSelf);
        Player.Run(1f);
        Assert.False(App.IsPlaying);
        Assert.False(UIManager.Instance.ButtonPause.gameObject.activeSelf);

        Ui.Toggles["Pause between songs"].isOn = false;
        UIManager.Instance.ButtonStart.onClick.Invoke();
        Player.Frame();
        Assert.Equal(0, App.Score);
        PlayBack(notes);
        Player.Run(8.2f);
        Assert.NotEqual(Variables.Song.HymneALaJoie, Vars.Music);
        Melody next = new Melody();
        next.LoadMelodyFromFile("Melodies/" + Vars.Music);
        Player.Run(1.8f);
        Assert.True(App.IsPlaying);
        Assert.Equal(Pitch(Key(next.MusicalScore[0])), Pitches(Key(next.MusicalScore[0])).Single(), 4);
    }

    private static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    private static IEnumerable<Image> Milestones() => Enumerable.Range(1, 4).Select(i => SheetManager.Instance.transform.Find("SheetCanvas/SheetScore/Milestone" + i).GetComponent<Image>());
}
