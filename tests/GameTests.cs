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
/// The game scene, played through the scene that example/ builds.
/// </summary>
public class GameTests
{
    private static Variables Vars => Variables.Instance;
    private static AppManager App => AppManager.Instance;
    private static SolviraGeneratorUI Ui => SolviraGenerator.Instance.Ui;

    /// <summary>
    /// The game scene in this mode, at 100 BPM with the first 8 notes of Ode to Joy, its keys old
    /// enough to strike.
    /// </summary>
    private static void Load(Variables.GameMode mode)
    {
        // Build index 1 is the game scene.
        Host.Load(1);
        Vars.Mode = mode;
        Vars.BeatsPerMinute = 100;
        Ui.Sliders["Max number of notes"].RawValue = 8;
        // Keys just built do not sound when struck; two seconds ages them.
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

    /// <summary>
    /// Beats to whole frames at the host's frame time.
    /// </summary>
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
        // Capped at 2000 frames so a sheet that never fills fails the assert instead of hanging.
        for (int i = 0; i < 2000 && SheetManager.Instance.SheetNotes.childCount < notes; i++)
        {
            Player.Frame();
        }
        Assert.True(SheetManager.Instance.SheetNotes.childCount >= notes);
    }

    /// <summary>
    /// Once the sheet shows the notes, strikes each as it falls due, with both sticks in turn;
    /// wrong[i] strikes another key instead, late[i] strikes that many frames late.
    /// </summary>
    private static void PlayBack(List<MelodyElement> notes, int[] late = null, bool[] wrong = null, Action<int> beforeStrike = null)
    {
        WaitForSheet(notes.Count);
        int wait = 0;
        for (int i = 0; i < notes.Count; i++)
        {
            int delay = late == null ? 0 : late[i];
            // A delay also pushes back every later strike, since each wait is counted from the
            // last strike.
            RunFrames(wait + delay);
            beforeStrike?.Invoke(i);
            PianoNote key = Key(notes[i]);
            if (wrong != null && wrong[i])
            {
                // The first key that is not the right one.
                key = Host.Keys().First(k => k != key);
            }
            // Even notes with the left stick, odd with the right.
            Strike(key, i % 2 == 0 ? "left" : "right");
            // Two frames come off the wait for Strike's own frames.
            wait = Frames(notes[i].ElementDuration) - 2;
        }
    }

    /// <summary>
    /// Pitches of every one-shot the key's AudioSource has played.
    /// </summary>
    private static List<float> Pitches(PianoNote key) => key.GetComponent<AudioSource>().OneShots.Select(s => s.pitch).ToList();

    [Fact]
    public void PianoKeysFollowTheGradientTheCurveAndTheirSettings()
    {
        Load(Variables.GameMode.Legacy);
        PianoNote[] keys = Host.Keys();
        Gradient gradient = Field<Gradient>(PianoManager.Instance, "rainbowGradient");
        for (int i = 0; i < keys.Length; i++)
        {
            // i / count, so the last key stops short of the gradient's end.
            Assert.Equal(gradient.Evaluate((float)i / keys.Length), keys[i].Render.material.color);
            Vector3 p = keys[i].transform.position;
            Assert.Equal(Vars.Height + Vars.VerticalSize, p.y, 3);
            // The key's near edge sits Distance minus its depth from the vertical axis.
            Assert.Equal(Vars.Distance - keys[i].Coll.bounds.size.z, Radius(keys[i]), 3);
        }

        Ui.Dropdowns["Music"].value = (int)Variables.Song.Kalinka;
        Player.Run(0.5f);
        // Changing the song rebuilds the keys; the old ones compare equal to null once destroyed.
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
        // Size notes at 50 halves the depth set before.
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
        // An offset change turns the existing keys about the vertical axis within one frame,
        // without rebuilding them.
        Assert.True(Quaternion.AngleAxis(30, Vector3.up) * before == keys[0].transform.position);

        // Past the widgets' ranges: a flat curvature still lays the keys out, and a song with no
        // melody file builds no keys without blocking the next build.
        SolviraDataBinding.Instance.enabled = false;
        Vars.CurvatureAngle = 0;
        PianoManager.Instance.GeneratePiano();
        Player.Run(0.5f);
        Assert.All(Host.Keys(), k => Assert.False(float.IsNaN(k.transform.position.x)));
        // 99 names no song.
        Vars.Music = (Variables.Song)99;
        PianoManager.Instance.GeneratePiano();
        Player.Run(0.5f);
        Assert.Empty(Host.Keys());
        Vars.Music = Variables.Song.Kalinka;
        PianoManager.Instance.GeneratePiano();
        Player.Run(0.5f);
        Assert.NotEmpty(Host.Keys());
    }

    private static float Radius(PianoNote key) => new Vector3(key.transform.position.x, 0f, key.transform.position.z).magnitude;

    private static double Span()
    {
        Vector3 first = Host.Keys()[0].transform.position;
        Vector3 last = Host.Keys().Last().transform.position;
        return Math.Atan2(last.x, last.z) - Math.Atan2(first.x, first.z);
    }

    /// <summary>
    /// Equal-tempered ratio: 12 semitones double it, and octave × 12 + note = 48 gives 1.
    /// </summary>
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
        // Before the song the first key is previewed: indicator at 0.35 alpha, tilted to 350°,
        // that is -10°.
        Assert.Equal(0.35f, first.Indicator.color.a, 3);
        Assert.Equal(350f, first.transform.GetChild(0).localEulerAngles.x, 1);
        // The game first plays the melody itself: each key sounds once per note of it, at its own
        // pitch.
        Player.Run(BeatsToSeconds(notes.Count - 1));
        foreach (PianoNote key in Host.Keys())
        {
            Assert.Equal(notes.Count(n => Key(n) == key), Pitches(key).Count);
            Assert.All(Pitches(key), p => Assert.Equal(Pitch(key), p, 4));
        }

        List<SheetNote> sheet = new List<SheetNote>();
        float size = 0f;
        // Note 2 comes 6 frames late, note 3 45 frames late, note 5 on the wrong key.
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
        // 1310: five on-time notes at 200, 190 for 6 frames late, 120 for 45 late, 0 for the wrong
        // key.
        Assert.Equal(200 * 5 + 190 + 120, App.Score);
        // The wrong note's image shrinks to 0.15 of its size; the last note's grows to 2.5.
        Assert.Equal(size * 0.15f, sheet[5].Img.transform.localScale.x, 4);
        Assert.Equal(size * 2.5f, sheet[7].Img.transform.localScale.x, 4);
        Transform board = SheetManager.Instance.transform.Find("SheetCanvas/SheetScore");
        // Progress runs from 0.02 over 0.97 of the bar: 1310 of 1600, 8 notes × 200.
        Assert.Equal(0.02f + 1310f / 1600f * 0.97f, ((RectTransform)board.Find("Progress")).anchorMax.x, 4);
        Assert.All(Milestones(), m => Assert.Equal(0.8f, m.color.a, 3));
        Assert.Equal("1310", board.Find("Score").GetComponent<Text>().text);

        GameObject win = Field<GameObject>(App, "WinFX");
        // The win effect starts between 0.8 and 1.2 s after the end; with the pause toggle on,
        // play stops by 2.2 s.
        Assert.False(win.activeSelf);
        Player.Run(0.4f);
        Assert.True(win.activeSelf);
        Player.Run(1f);
        Assert.False(App.IsPlaying);
        Assert.False(UIManager.Instance.ButtonPause.gameObject.activeSelf);

        Ui.Toggles["Pause between songs"].isOn = false;
        UIManager.Instance.ButtonStart.onClick.Invoke();
        Player.Frame();
        // Start resets the score within one frame.
        Assert.Equal(0, App.Score);
        PlayBack(notes);
        Player.Run(8.2f);
        // Without the pause another song follows, and its first note is played by the game 1.8 s
        // later.
        Assert.NotEqual(Variables.Song.HymneALaJoie, Vars.Music);
        Melody next = new Melody();
        next.LoadMelodyFromFile("Melodies/" + Vars.Music);
        Player.Run(1.8f);
        Assert.True(App.IsPlaying);
        Assert.Equal(Pitch(Key(next.MusicalScore[0])), Pitches(Key(next.MusicalScore[0])).Single(), 4);
    }

    [Fact]
    public void StepByStepTeachesTheMelodyInGrowingSegments()
    {
        Load(Variables.GameMode.StepByStep);
        List<MelodyElement> notes = PianoManager.Instance.PianoMelody.MusicalScore.ToList();
        // Segments of 1 to 8 notes: 36 notes at 200 each, 7200.
        Assert.Equal(8 * 9 / 2 * 200, App.MaxSongScore());
        UIManager.Instance.ButtonStart.onClick.Invoke();
        for (int k = 1; k <= 3; k++)
        {
            Dictionary<PianoNote, int> heard = Host.Keys().ToDictionary(key => key, key => Pitches(key).Count);
            List<MelodyElement> segment = notes.Take(k).ToList();
            PlayBack(segment, beforeStrike: i =>
            {
                if (i == 0)
                {
                    // Each segment is first played by the game: by the first strike each key has
                    // sounded once more per note of the segment.
                    Assert.All(Host.Keys(), key => Assert.Equal(heard[key] + segment.Count(n => Key(n) == key), Pitches(key).Count));
                }
            });
        }
        Player.Run(0.1f);
        // 1 + 2 + 3 = 6 notes struck, all on time: 6 × 200 = 1200.
        Assert.Equal(6, App.NbrNotesTotal);
        Assert.Equal((1200, 1200), (App.Score, App.ScoreMax));
        Player.Run(0.3f);
        Assert.Equal(0.02f + 1200f / 7200f * 0.97f, ((RectTransform)SheetManager.Instance.transform.Find("SheetCanvas/SheetScore/Progress")).anchorMax.x, 4);
    }

    [Fact]
    public void FreeModeSoundsAndLightsStruckKeysAndDisablesStart()
    {
        Load(Variables.GameMode.Free);
        // Free mode has no song to start.
        Assert.False(UIManager.Instance.ButtonStart.interactable);
        PianoNote key = Host.Keys()[2];
        Strike(key);
        var shot = key.GetComponent<AudioSource>().OneShots.Single();
        Assert.NotNull(shot.clip);
        Assert.Equal(Pitch(key), shot.pitch, 4);
        Player.Run(0.2f);
        // The struck key lights in ColorGood plus that offset, and is back to its own colour 1.2 s
        // after.
        Assert.Equal(App.ColorGood + new Color(0, 4, 0, 1), key.Render.material.color);
        Player.Run(1f);
        Assert.Equal(key.KeyColor, key.Render.material.color);
    }

    [Fact]
    public void AStickMovingDownThroughAKeyCountsOnceAndVibratesItsHand()
    {
        Host.Load(1);
        Vars.Mode = Variables.GameMode.Free;
        Player.Run(0.5f);
        PianoNote key = Host.Keys()[3];
        // Keys 0.5 s old: a strike sounds nothing.
        Strike(key);
        Assert.Empty(Pitches(key));
        Player.Run(1.5f);

        Strike(key);
        Assert.Equal(Pitch(key), Pitches(key).Single(), 4);
        // The right stick straight after: the key does not sound again.
        Strike(key, "right");
        Assert.Single(Pitches(key));
        Player.Run(0.3f);
        Transform stick = Stick("left");
        Bounds b = key.Coll.bounds;
        stick.position = b.center + Vector3.up;
        Player.Frame();
        stick.position = b.center + Vector3.up * (b.extents.y + 0.05f);
        Player.Frame();
        Assert.Single(Pitches(key));
        // A slow descent through the key over 26 frames counts once.
        for (int i = 0; i <= 25; i++)
        {
            stick.position = b.center + Vector3.up * (b.extents.y - i * b.size.y / 25f);
            Player.Frame();
        }
        Assert.Equal(2, Pitches(key).Count);

        // Dragged down across two keys, sweeping over both on every frame: each sounds once.
        Player.Run(0.4f);
        PianoNote next = Host.Keys()[4];
        stick.position = b.center + Vector3.up;
        Player.Frame();
        stick.position = b.center + Vector3.up * (b.extents.y + 0.05f);
        Player.Frame();
        for (int i = 0; i <= 25; i++)
        {
            // Each frame the stick alternates between the two keys while going down.
            stick.position = (i % 2 == 0 ? b.center : next.Coll.bounds.center) + Vector3.up * (b.extents.y - i * b.size.y / 25f);
            Player.Frame();
        }
        Assert.Equal((3, 1), (Pitches(key).Count, Pitches(next).Count));
        Player.Run(0.4f);
        // Every counted hit sent 0.75 to the left hand; the right stick's uncounted strike sent
        // none.
        Assert.NotEmpty(InputDevices.Impulses(XRNode.LeftHand));
        Assert.All(InputDevices.Impulses(XRNode.LeftHand), a => Assert.Equal(0.75f, a));
        Assert.Empty(InputDevices.Impulses(XRNode.RightHand));
    }

    [Fact]
    public void PauseStopsTheSongClearsTheSheetAndSpaceOrEnterToggle()
    {
        Load(Variables.GameMode.Legacy);
        List<MelodyElement> notes = PianoManager.Instance.PianoMelody.MusicalScore.ToList();
        // Space starts and stops the song.
        Input.Press(KeyCode.Space);
        Player.Frame();
        Assert.True(App.IsPlaying);
        Assert.True(UIManager.Instance.ButtonPause.gameObject.activeSelf);
        Player.Run(2f);
        Input.Press(KeyCode.Space);
        Player.Frame();
        Assert.False(App.IsPlaying);
        Assert.False(UIManager.Instance.ButtonPause.gameObject.activeSelf);
        int heard = Host.Keys().Sum(k => Pitches(k).Count);
        // No key sounds while stopped.
        Player.Run(6f);
        Assert.Equal(heard, Host.Keys().Sum(k => Pitches(k).Count));

        // Keypad Enter toggles as Space does.
        Input.Press(KeyCode.KeypadEnter);
        Player.Frame();
        Assert.True(App.IsPlaying);
        WaitForSheet(notes.Count);
        Strike(Host.Keys().Last());
        Player.Run(0.2f);
        // Pause clears the sheet and puts every key back to its own colour.
        UIManager.Instance.ButtonPause.onClick.Invoke();
        Player.Run(0.2f);
        Assert.False(App.IsPlaying);
        Assert.False(UIManager.Instance.ButtonPause.gameObject.activeSelf);
        Assert.Equal(0, SheetManager.Instance.SheetNotes.childCount);
        Assert.All(Host.Keys(), k => Assert.Equal(k.KeyColor, k.Render.material.color));
    }

    [Fact]
    public void HiddenNotesShowTheNoticeAndHintTheNextKeyAfterAMiss()
    {
        Load(Variables.GameMode.Legacy);
        Ui.Toggles["Display notes"].isOn = false;
        List<MelodyElement> notes = PianoManager.Instance.PianoMelody.MusicalScore.ToList();
        GameObject notice = Field<GameObject>(App, "NotDisplayed");
        UIManager.Instance.ButtonStart.onClick.Invoke();
        // The notice that notes are hidden shows at start and is gone by 7.4 s.
        Player.Run(0.4f);
        Assert.True(notice.activeSelf);
        Player.Run(7f);
        Assert.False(notice.activeSelf);

        WaitForSheet(notes.Count);
        Strike(Host.Keys().First(k => k != Key(notes[0])));
        PianoNote next = Key(notes[1]);
        Player.Run(0.8f);
        // After a miss the next key is hinted with the preview colour and indicator, until 1.8 s
        // later.
        Assert.Equal(App.ColorPreview + new Color(0, 0, 4, 1), next.Render.material.color);
        Assert.Equal(0.35f, next.Indicator.color.a, 3);
        Player.Run(1f);
        Assert.Equal(next.KeyColor, next.Render.material.color);
    }

    [Fact]
    public void ArrowKeysTurnAndRaiseThePianoWithinBounds()
    {
        Host.Load(1);
        Player.Run(0.5f);
        Input.SetAxis("Horizontal", -1f);
        Player.Run(0.36f);
        // 0.36 s of left arrow turns by -6°, read back as 354°.
        Assert.Equal(-6, Vars.OffsetAngle);
        Assert.Equal(354f, PianoManager.Instance.transform.eulerAngles.y, 2);
        // The offset stops at -180 and 180.
        Vars.OffsetAngle = -174;
        Player.Run(1f);
        Assert.Equal(-180, Vars.OffsetAngle);
        Input.SetAxis("Horizontal", 1f);
        Vars.OffsetAngle = 174;
        Player.Run(1f);
        Assert.Equal(180, Vars.OffsetAngle);
        Input.SetAxis("Horizontal", 0f);

        Input.SetAxis("Vertical", 1f);
        Player.Run(0.36f);
        // 0.36 s of up arrow raises the height to 1.3; it stops at 2 and at 0.2.
        Assert.Equal(1.3f, Vars.Height, 4);
        Assert.Equal(1.3f, PianoManager.Instance.transform.position.y, 4);
        Player.Run(3f);
        Assert.Equal(2f, Vars.Height, 4);
        Input.SetAxis("Vertical", -1f);
        Player.Run(4f);
        Assert.Equal(0.2f, Vars.Height, 4);
    }

    [Fact]
    public void TheSessionEndsAfterItsDurationCountingPausesOnlyInClassicMode()
    {
        Host.Load(1);
        Vars.LimitedDuration = true;
        Vars.SessionDuration = 3;
        // In the default mode the session time runs only after Start: 4 s without it keeps the
        // scene, 3 s after it ends it.
        Player.Run(4f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        UIManager.Instance.ButtonStart.onClick.Invoke();
        Player.Run(2.9f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Player.Run(0.2f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        Host.Load(1);
        Vars.LimitedDuration = true;
        Vars.SessionDuration = 3;
        Vars.Mode = Variables.GameMode.Legacy;
        // In classic mode it runs from load.
        Player.Run(2.9f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Player.Run(0.2f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void EscapeGoesBackToTheMenuOrQuitsWithAGpLock()
    {
        Host.Load(1);
        Input.Press(KeyCode.Escape);
        // Escape in the game goes back to the menu without quitting.
        Player.Run(0.04f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.False(Player.HasQuit);

        // A gp.lock next to the data folder makes Escape quit, firing BeforeApplicationQuit once;
        // it is deleted after so later loads go back to the menu.
        string gpLock = Application.dataPath + "/../gp.lock";
        File.WriteAllText(gpLock, "");
        try
        {
            Host.Load(1);
            int before = 0;
            Host.Find<QuitManager>().BeforeApplicationQuit.AddListener(() => before++);
            Input.Press(KeyCode.Escape);
            Player.Frame();
            Assert.True(Player.HasQuit);
            Assert.Equal(1, before);
        }
        finally
        {
            File.Delete(gpLock);
        }
    }

    [Fact]
    public void ResultsRowsAndTheScoreFollowTheGame()
    {
        Load(Variables.GameMode.Legacy);
        List<MelodyElement> notes = PianoManager.Instance.PianoMelody.MusicalScore.Take(3).ToList();
        UIManager.Instance.ButtonStart.onClick.Invoke();
        // Second note 6 frames late, third on the wrong key.
        PlayBack(notes, new[] { 0, 6, 0 }, new[] { false, false, true });
        Player.Run(0.1f);
        string[] rows = { "Total notes", "Good notes", "Percent good notes", "Score", "Accuracy score", "Rhythm score" };
        // Two of three good is 66 percent, truncated.
        Assert.Equal(new[] { "3", "2", "66", "65", "66", "63" }, rows.Select(r => Ui.Texts[r].text));
        // 200 + 190 + 0 = 390.
        Assert.Equal("390", UIManager.Instance.ScoreIG.text);
    }

    [Fact]
    public void DetailsCountPrecisionAndRhythmUpToTheSongsShare()
    {
        Load(Variables.GameMode.Legacy);
        List<MelodyElement> notes = PianoManager.Instance.PianoMelody.MusicalScore.Take(2).ToList();
        UIManager.Instance.ButtonStart.onClick.Invoke();
        PlayBack(notes, new[] { 0, 6 });
        Player.Run(0.1f);
        DetailsScore details = null;
        Button button = UIManager.Instance.ButtonStart.transform.parent.Find("Details").GetComponent<Button>();
        // Shown twice: each time the panel opens the figures restart at 0 and count up to 25% and
        // 23%.
        for (int shown = 0; shown < 2; shown++)
        {
            button.onClick.Invoke();
            details ??= Host.Find<DetailsScore>();
            Text precision = details.transform.Find("Precision").GetComponent<Text>();
            Text rhythm = details.transform.Find("Rhythm").GetComponent<Text>();
            Assert.Equal(("0", "0"), (precision.text, rhythm.text));
            Player.Run(0.5f);
            Assert.InRange(int.Parse(precision.text.TrimEnd('%')), 1, 24);
            Player.Run(0.6f);
            Assert.Equal(("25%", "23%"), (precision.text, rhythm.text));
            details.gameObject.SetActive(false);
        }
    }

    [Fact]
    public void SettingsOfGroupOneAndNoteSizeLockDuringPlayAndStartFollowsTheMode()
    {
        Host.Load(1);
        Ui.Toggles["Advanced settings"].isOn = true;
        Player.Frame();
        // Group 1's widgets with an enabler, plus Size notes, lock while a song plays; Height and
        // Offset angle stay free.
        List<UIEnabler> locked = Ui.UiGroups[1].Select(o => o.GetComponent<UIEnabler>()).Where(e => e != null).ToList();
        locked.Add(Ui.Sliders["Size notes"].GetComponent<UIEnabler>());
        UIEnabler height = Ui.Sliders["Height"].GetComponent<UIEnabler>();
        UIEnabler offset = Ui.Sliders["Offset angle"].GetComponent<UIEnabler>();
        Assert.All(locked, e => Assert.True(e.Interactable));
        UIManager.Instance.ButtonStart.onClick.Invoke();
        Player.Frame();
        Assert.All(locked, e => Assert.False(e.Interactable));
        Assert.False(Ui.Dropdowns["Music"].interactable);
        Assert.True(height.Interactable && offset.Interactable);
        UIManager.Instance.ButtonPause.onClick.Invoke();
        Player.Frame();
        Assert.All(locked, e => Assert.True(e.Interactable));

        // Free mode disables Start; classic mode enables it again.
        Ui.Dropdowns["Mode"].value = (int)Variables.GameMode.Free;
        Player.Frame();
        Assert.False(UIManager.Instance.ButtonStart.interactable);
        Ui.Dropdowns["Mode"].value = (int)Variables.GameMode.Legacy;
        Player.Frame();
        Assert.True(UIManager.Instance.ButtonStart.interactable);
    }

    [Fact]
    public void RecenterPutsTheHeadAtTheFinalPointAtStartOnCAndOnJoystickButton7()
    {
        Transform head = null;
        Player.Reset();
        Player.AddScene("Menu", Scenes.BuildMenu);
        Player.AddScene("Game", () =>
        {
            Scenes.BuildGame();
            head = Host.Find<ViveControllerCollider>().transform.root.Find("Camera");
            head.localPosition = new Vector3(0.4f, 1.3f, -0.3f);
            head.localEulerAngles = new Vector3(0f, 50f, 0f);
        });
        SceneManager.LoadScene(1);
        Player.Frame();
        // At start the head goes to the origin in x and z, keeping its height, and is turned to
        // yaw 0.
        Assert.True(new Vector3(0f, 1.3f, 0f) == head.position);
        Assert.Equal(0f, head.eulerAngles.y, 3);

        Transform point = Host.Find<ResetView>().FinalPositionPoint;
        point.position = new Vector3(0.5f, 0.5f, 1f);
        foreach (Action press in new Action[] { () => Input.Press(KeyCode.C), () => Input.Press("joystick button 7") })
        {
            head.localPosition += new Vector3(-0.2f, 0f, 0.3f);
            head.localEulerAngles += new Vector3(0f, -70f, 0f);
            press();
            Player.Frame();
            // C and joystick button 7 move it to the point's x and z, at the point's y plus the
            // head's local height: 0.5 + 1.3 = 1.8.
            Assert.True(new Vector3(0.5f, 1.8f, 1f) == head.position);
            Assert.Equal(0f, head.eulerAngles.y, 3);
        }
    }

    [Fact]
    public void AutostartPressesStartAtOnceOrAfterItsCountdown()
    {
        // The timer is static: a new process starts it at 0.
        typeof(PatientManager_AutoStart_Exercice).GetField("arg_autostartTimer", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
        // --autostart alone starts at once and hides the countdown canvas.
        Host.WithArgs(new[] { "Piano", "--autostart" }, () =>
        {
            Host.Load(1);
            Assert.True(App.IsPlaying);
            Assert.False(Host.Find<PatientManager_AutoStart_Exercice>().canvas.activeSelf);
        });

        Host.WithArgs(new[] { "Piano", "--autostart", "2" }, () =>
        {
            Host.Load(1);
            PatientManager_AutoStart_Exercice auto = Host.Find<PatientManager_AutoStart_Exercice>();
            Assert.True(auto.canvas.activeSelf);
            // Whole seconds large, tenths small, after a comma.
            Assert.Equal("<size=200>2</size><size=50>,0</size>", auto.timeBeforeStartText.text);
            Player.Run(0.5f);
            Assert.Equal("<size=200>1</size><size=50>,5</size>", auto.timeBeforeStartText.text);
            // 0.5 of 2 s gone: 0.25 fill.
            Assert.Equal(0.25f, auto.timerClockwise.fillAmount, 3);
            Player.Run(1.4f);
            // Start is pressed between 1.9 and 2.1 s.
            Assert.False(App.IsPlaying);
            Player.Run(0.2f);
            Assert.True(App.IsPlaying);
            Assert.True(UIManager.Instance.ButtonPause.gameObject.activeSelf);
            Assert.False(auto.canvas.activeSelf);
        });
    }

    [Fact]
    public void TheFpsCounterShowsTheFrameRateColouredAgainst90AndFTogglesIt()
    {
        Host.Load(1);
        Text value = Host.Find<FPSCounterPanel>().TextValue;
        Assert.False(value.gameObject.activeSelf);
        Input.Press(KeyCode.F);
        Player.Frame();
        Assert.True(value.gameObject.activeSelf);
        // 50 fps from the host's frame time, below 90, is shown in this colour.
        Assert.Equal("<color=#E38E00>50</color>", value.text);
        Input.Press(KeyCode.F);
        Player.Frame();
        Assert.False(value.gameObject.activeSelf);
    }

    [Fact]
    public void ForcePositionHoldsItsPoseAndOneFpsCounterLivesAcrossScenes()
    {
        Host.Load(1);
        ForcePosition hold = Host.Find<ForcePosition>();
        hold.transform.localPosition += Vector3.one;
        hold.transform.localEulerAngles = new Vector3(0f, 30f, 0f);
        hold.transform.localScale = Vector3.one;
        Player.Frame();
        // ForcePosition puts its stored pose back each frame.
        Assert.True(hold.localPosition == hold.transform.localPosition);
        Assert.True(Quaternion.Euler(hold.localEulerAngles) == hold.transform.localRotation);
        Assert.True(hold.localScale == hold.transform.localScale);

        FPSCounterPanel counter = Host.Find<FPSCounterPanel>();
        Input.Press(KeyCode.F);
        Input.Press(KeyCode.Escape);
        Player.Run(0.04f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Host.Find<LorreNix.Menu.MainMenu>().transform.Find("Buttons/Start").GetComponent<Button>().onClick.Invoke();
        Player.Run(0.04f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        // The same counter survives the trip to the menu and back, still shown; destroying it
        // leaves none.
        Assert.True(counter == Host.Find<FPSCounterPanel>());
        Assert.True(counter.TextValue.gameObject.activeSelf);
        UnityEngine.Object.DestroyImmediate(counter.gameObject);
        Assert.Null(Host.Find<FPSCounterPanel>());
    }

    /// <summary>
    /// Reads a private instance field by name.
    /// </summary>
    private static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// The four milestone images on the score board.
    /// </summary>
    private static IEnumerable<Image> Milestones() => Enumerable.Range(1, 4).Select(i => SheetManager.Instance.transform.Find("SheetCanvas/SheetScore/Milestone" + i).GetComponent<Image>());
}
