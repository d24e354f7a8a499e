using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using static Melody;

/// <summary>
/// The rules the game rests on: the note score, the step-by-step segments and maximum, the
/// score percentages and the shuffle of songs.
/// </summary>
public class ScoreRuleTests
{
    private static AppManager App => AppManager.Instance;

    private static object Call(string method, params object[] args)
    {
        // The private methods are reached by name through reflection. Renaming one breaks these
        // tests only at run time.
        return typeof(AppManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(App, args);
    }

    [Fact]
    public void ANoteScoresZeroOnAWrongKeyElseAHundredPlusATimingBonusCutToTens()
    {
        Host.Load(1);
        MelodyElement mi = new MelodyElement(Note.Mi, Octave.Octave_4, 1f);
        // Note and octave must both match. Either one wrong scores 0 whatever the timing.
        Assert.Equal(0, App.CalculateScore(mi, 2f, Note.Fa, Octave.Octave_4, 2f));
        Assert.Equal(0, App.CalculateScore(mi, 2f, Note.Mi, Octave.Octave_5, 2f));
        Assert.Equal(200, App.CalculateScore(mi, 2f, Note.Mi, Octave.Octave_4, 2f));
        // 199 goes up to 200, 188 down to 180, early as late; the bonus stops at 0.
        Assert.Equal(200, App.CalculateScore(mi, 2f, Note.Mi, Octave.Octave_4, 2.02f));
        Assert.Equal(180, App.CalculateScore(mi, 2f, Note.Mi, Octave.Octave_4, 2.25f));
        Assert.Equal(180, App.CalculateScore(mi, 2f, Note.Mi, Octave.Octave_4, 1.75f));
        // One second off still gives 150. Four seconds off leaves just the base 100.
        Assert.Equal(150, App.CalculateScore(mi, 2f, Note.Mi, Octave.Octave_4, 3f));
        Assert.Equal(100, App.CalculateScore(mi, 2f, Note.Mi, Octave.Octave_4, 6f));
    }

    [Fact]
    public void StepByStepSegmentsGrowByOneNoteAndItsMaximumCountsEveryReplayedNote()
    {
        Host.Load(1);
        List<MelodyElement> score = new List<MelodyElement>
        {
            new MelodyElement(Note.Do, Octave.Octave_4, 1f),
            new MelodyElement(Note.Re, Octave.Octave_4, 1f),
            new MelodyElement(Note.Mi, Octave.Octave_4, 2f),
        };
        var segments = (List<List<MelodyElement>>)Call("CalculateSegments", score);
        // Each segment is the song's first n notes, with n running from 1 to the song's length.
        Assert.Equal(new[] { 1, 2, 3 }, segments.Select(s => s.Count));
        Assert.All(segments, s => Assert.Equal(score.Take(s.Count), s));
        Assert.Empty((List<List<MelodyElement>>)Call("CalculateSegments", new List<MelodyElement>()));

        PianoManager.Instance.PianoMelody.NbrNotes = 4;
        Variables.Instance.Mode = Variables.GameMode.StepByStep;
        // Step by step replays every prefix, so 4 notes count 1 + 2 + 3 + 4 = 10 notes of 200
        // each.
        Assert.Equal(10 * 200, App.MaxSongScore());
        Variables.Instance.Mode = Variables.GameMode.Legacy;
        Assert.Equal(4 * 200, App.MaxSongScore());
    }

    [Fact]
    public void ScorePercentagesTakePrecisionAndRhythmAsHalvesOfTheMaximumAndTruncate()
    {
        Host.Load(1);
        (App.Score, App.ScoreMax, App.ScorePrecision, App.ScoreTiming) = (1310, 1600, 700, 610);
        // Precision and timing are each out of half the maximum. 1310/1600 truncates 81.9 to 81,
        // 700/800 gives 87 and 610/800 gives 76.
        Call("UpdateScoresPercent");
        Assert.Equal((81, 87, 76), (App.ScorePercent, App.ScorePrecisionPercent, App.ScoreTimingPercent));
        (App.Score, App.ScoreMax, App.ScorePrecision, App.ScoreTiming) = (400, 400, 200, 200);
        Call("UpdateScoresPercent");
        Assert.Equal((100, 100, 100), (App.ScorePercent, App.ScorePrecisionPercent, App.ScoreTimingPercent));
    }

    [Fact]
    public void TheShufflePlaysEveryOtherSongOncePerCycle()
    {
        Host.Load(1);
        Variables.Song[] all = (Variables.Song[])Enum.GetValues(typeof(Variables.Song));
        // The second cycle starts from the song the first one ended on, so each cycle must again
        // cover every other song once.
        for (int cycle = 0; cycle < 2; cycle++)
        {
            Variables.Song current = Variables.Instance.Music;
            List<Variables.Song> played = new List<Variables.Song>();
            for (int i = 0; i < all.Length - 1; i++)
            {
                Call("RandomSong");
                played.Add(Variables.Instance.Music);
            }
            Assert.Equal(all.Where(s => s != current), played.OrderBy(s => s));
        }
    }
}
