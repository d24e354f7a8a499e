using System;
using UnityEngine;
using Xunit;

public class MelodyTests
{
    [Fact]
    public void EverySongLoadsCountsItsNotesAndHasARangeToLayOut()
    {
        Player.Reset();
        // Loading reads its limits from the Variables object, so one must exist first.
        new GameObject("Variables").AddComponent<Variables>();
        foreach (Variables.Song song in Enum.GetValues(typeof(Variables.Song)))
        {
            Melody melody = new Melody();
            int count = melody.LoadMelodyFromFile("Melodies/" + song, true);
            Assert.True(count > 0, song + " has no notes");
            Assert.Equal(count, melody.NbrNotes);
            Assert.True(melody.MelodyDuration() > 0f);
            melody.CalculateMinMaxNotes(out Melody.Note minNote, out Melody.Octave minOctave, out Melody.Note maxNote, out Melody.Octave maxOctave);
            var keys = melody.AllNotesInInterval(minNote, minOctave, maxNote, maxOctave);
            Assert.True(keys.Count >= 2, song + " lays out no range");
            // Every semitone from lowest to highest is laid out inclusively. For example, a span
            // from semitone 48 to 52 gives 52 - 48 + 1 = 5 keys.
            Assert.Equal(((int)maxOctave * 12 + (int)maxNote) - ((int)minOctave * 12 + (int)minNote) + 1, keys.Count);
        }
    }

    [Fact]
    public void TheMaxNotesSettingCutsTheScoreAndSecondsFollowTheTempo()
    {
        Player.Reset();
        Variables variables = new GameObject("Variables").AddComponent<Variables>();
        variables.NbrMaxNotes = 8;
        variables.BeatsPerMinute = 120;
        Melody melody = new Melody();
        // NbrMaxNotes = 8 cuts the score to its first 8 notes.
        Assert.Equal(8, melody.LoadMelodyFromFile("Melodies/" + Variables.Song.FrereJacques));
        // A missing file gives 0 notes, not an exception.
        Assert.Equal(0, melody.LoadMelodyFromFile("Melodies/Missing"));
        // Durations are written with a point whatever the machine's culture.
        Host.WithCulture("de-DE", () =>
        {
            Assert.Equal(2, melody.LoadMelodyFromString("Test\n100\nDo Octave_4 0.5\nRe Octave_4 1.5", true));
            // The durations sum to 0.5 + 1.5 = 2.
            Assert.Equal(2f, melody.MelodyDuration());
        });
        // At 120 beats per minute a beat lasts 0.5 s, so 2 beats are 1 s.
        Assert.Equal(1f, Melody.BeatsToSeconds(2f));
        Assert.Equal(2f, Melody.SecondsToBeats(1f));
    }
}
