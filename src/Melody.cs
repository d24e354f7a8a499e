/*
 * Holds a melody as an ordered list of elements, each a note, an octave and a duration in beats,
 * filled either from a text resource or by direct AddNote calls. LoadMelodyFromFile reads a text
 * asset and passes its text to LoadMelodyFromString, which clears the score, reads a name line and
 * a BPM line, then parses one element per line and stores the count of non-silence notes in
 * NbrNotes. CalculateMinMaxNotes and AllNotesInInterval then turn the score into the full
 * chromatic run of keys between its lowest and highest pitch. Beat and second conversions read the
 * shared tempo from Variables.Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class Melody
{
    public List<MelodyElement> MusicalScore
    {
        get
        {
            return musicalScore;
        }
        set
        {
            musicalScore = value;
        }
    }

    private List<MelodyElement> musicalScore = new List<MelodyElement>();
    private string songName = "";
    private int initialBPM = 60;
    private int nbrNotes;

    /// <summary>
    /// Converts beats to seconds at the current global tempo: at 120 BPM, 2 beats give 2 * 60 / 120
    /// = 1 second.
    /// </summary>
    public static float BeatsToSeconds(float beats)
    {
        return beats * 60f / Variables.Instance.BeatsPerMinute;
    }

    /// <summary>
    /// Inverse of BeatsToSeconds: at 120 BPM, 1 second gives 1 * 120 / 60 = 2 beats.
    /// </summary>
    public static float SecondsToBeats(float seconds)
    {
        return seconds * Variables.Instance.BeatsPerMinute / 60f;
    }

    /// <summary>
    /// Appends one element at the end of the score, with the duration in beats and a default of one
    /// beat.
    /// </summary>
    public void AddNote(Note n, Octave o, float duration = 1f)
    {
        MelodyElement m = new MelodyElement();
        m.ElementNote = n;
        m.ElementOctave = o;
        m.ElementDuration = duration;
        MusicalScore.Add(m);
    }

    /// <summary>
    /// Finds the lowest and highest pitch by ranking each element as octave * 100 + note. Sol in
    /// Octave_4 scores 407 and La in Octave_3 scores 309, so La ranks lower despite its higher note
    /// name. Reading element 0 first means the score must not be empty, and GeneratePianoNotes
    /// checks this before calling. On ties, the first element found is kept.
    /// </summary>
    public void CalculateMinMaxNotes(out Note minNote, out Octave minOctave, out Note maxNote, out Octave maxOctave)
    {
        minNote = MusicalScore[0].ElementNote;
        minOctave = MusicalScore[0].ElementOctave;
        maxNote = minNote;
        maxOctave = minOctave;

        foreach (MelodyElement m in MusicalScore)
        {
            if ((int)m.ElementOctave * 100 + (int)m.ElementNote < (int)minOctave * 100 + (int)minNote)
            {
                minNote = m.ElementNote;
                minOctave = m.ElementOctave;
            }
            if ((int)m.ElementOctave * 100 + (int)m.ElementNote > (int)maxOctave * 100 + (int)maxNote)
            {
                maxNote = m.ElementNote;
                maxOctave = m.ElementOctave;
            }
        }
    }

    /// <summary>
    /// Lists every chromatic key from the lower bound to the upper bound, both included, each with
    /// duration 0. Within one octave it counts notes directly. Otherwise the first octave runs from
    /// minNote up to Si, middle octaves are complete, and the last octave runs from Do to maxNote.
    /// For example, La Octave_3 to Re Octave_4 gives La, Si_b, Si, then Do, Do_d, Re: six keys.
    /// </summary>
    public List<MelodyElement> AllNotesInInterval(Note minNote, Octave minOctave, Note maxNote, Octave maxOctave)
    {
        List<MelodyElement> notes = new List<MelodyElement>();
        if (minOctave == maxOctave)
        {
            for (Note n = minNote; n <= maxNote; n++)
            {
                notes.Add(new MelodyElement(n, minOctave));
            }
        }
        else
        {
            for (Octave o = minOctave; o <= maxOctave; o++)
            {
                if (o == minOctave)
                {
                    // Note.Si + 1 is Silence, so the loop stops before adding a silence key.
                    for (Note n = minNote; n < Note.Si + 1; n++)
                    {
                        notes.Add(new MelodyElement(n, o));
                    }
                }
                else if (o == maxOctave)
                {
                    for (Note n = Note.Do; n <= maxNote; n++)
                    {
                        notes.Add(new MelodyElement(n, o));
                    }
                }
                else
                {
                    for (Note n = Note.Do; n < Note.Si + 1; n++)
                    {
                        notes.Add(new MelodyElement(n, o));
                    }
                }
            }
        }
        return notes;
    }

    /// <summary>
    /// One score entry with public fields; its duration is in beats.
    /// </summary>
    public class MelodyElement
    {
        public Note ElementNote;
        public Octave ElementOctave;
        public float ElementDuration;

        public MelodyElement() { }

        public MelodyElement(Note n, Octave o, float d = 0f)
        {
            ElementNote = n;
            ElementOctave = o;
            ElementDuration = d;
        }

        /// <summary>
        /// Formats the element as note, octave and duration with one decimal, such as "Sol Octave_4
        /// 1.0". The decimal separator follows the current culture, unlike the invariant parsing in
        /// LoadMelodyFromString.
        /// </summary>
        public override string ToString()
        {
            return ElementNote.ToString() + " " + ElementOctave.ToString() + " " + ElementDuration.ToString("F1");
        }
    }

    #region Chansons

    /// <summary>
    /// Loads a text asset through Resources.Load, whose path is relative to a Resources folder and
    /// has no extension, and returns the note count from LoadMelodyFromString. A missing asset is
    /// logged and returns 0, and the current score is left as it was.
    /// </summary>
    public int LoadMelodyFromFile(string f, bool loadAll = false)
    {
        TextAsset txt = (TextAsset)Resources.Load(f, typeof(TextAsset));
        if (txt != null)
        {
            return LoadMelodyFromString(txt.text, loadAll);
        }
        else
        {
            Debug.Log("Melody " + f + " does not exist");
            return 0;
        }
    }

    /// <summary>
    /// Expects the song name on the first line, an integer BPM on the second, then one "note octave
    /// duration" element per line. Note and octave names match the enums ignoring case, and the
    /// duration is parsed with invariant culture, so "sol octave_4 0.5" is valid. Lines that do not
    /// have three words are logged and skipped. An unparsable BPM, name or number throws instead.
    /// The returned count, also stored in NbrNotes, leaves out silences.
    /// </summary>
    public int LoadMelodyFromString(string s, bool loadAll)
    {
        MusicalScore.Clear();
        // Splitting on '\n' leaves a trailing '\r' when lines end in "\r\n", and the Trim below
        // removes it.
        List<string> lines = new List<string>(s.Split('\n'));
        int cpt = 0;
        // Reading stops as soon as the non-silence count reaches Variables.Instance.NbrMaxNotes,
        // unless loadAll is set. Lines after that point, silences included, are not added.
        for (int i = 0; i < lines.Count && (cpt < Variables.Instance.NbrMaxNotes | loadAll); i++)
        {
            string l = lines[i].Trim();

            if (i == 0)
            {
                SongName = l; // name of the song, or author
            }
            else if (i == 1)
            {
                InitialBPM = int.Parse(l); // bpm of the song (not used)
            }
            else
            {
                if (l != "") // skip blank lines
                {
                    // Words must be separated by single spaces: two spaces in a row produce an
                    // empty word, so the line fails the three-word check.
                    List<string> words = new List<string>(l.Split(' '));
                    if (words.Count == 3)
                    {
                        string noteString = words[0].Trim();
                        string octaveString = words[1].Trim();
                        string durationString = words[2].Trim();
                        Note n = (Note)System.Enum.Parse(typeof(Note), noteString, true);
                        Octave o = (Octave)System.Enum.Parse(typeof(Octave), octaveString, true);
                        float d = float.Parse(durationString, System.Globalization.CultureInfo.InvariantCulture);
                        AddNote(n, o, d);
                        if (n != Note.Silence) // don't count silence as a note
                        {
                            cpt++;
                        }
                    }
                    else
                    {
                        Debug.Log("Line not valid: " + l);
                    }
                }
            }
        }
        NbrNotes = cpt;
        return cpt;
    }

    // Duration of melody in beats (doesn't take BPM into account)
    public float MelodyDuration()
    {
        float d = 0f;
        foreach (MelodyElement m in MusicalScore)
        {
            d += m.ElementDuration;
        }
        return d;
    }

    /// <summary>
    /// Gives the same sum of beat durations as the instance overload, but for any element list,
    /// such as part of a score.
    /// </summary>
    public static float MelodyDuration(List<MelodyElement> ms)
    {
        float d = 0f;
        foreach (MelodyElement m in ms)
        {
            d += m.ElementDuration;
        }
        return d;
    }

    #endregion

    /// <summary>
    /// Twelve chromatic pitches from Do to Si in order, so incrementing a value moves up one
    /// semitone. Silence comes last, which lets pitch loops stop at Si + 1.
    /// </summary>
    public enum Note
    {
        Do,
        Do_d,
        Re,
        Mi_b,
        Mi,
        Fa,
        Fa_d,
        Sol,
        Sol_d,
        La,
        Si_b,
        Si,
        Silence,
    }

    /// <summary>
    /// Numbered from 1, so the cast values in the pitch ranking run from 1 to 6.
    /// </summary>
    public enum Octave
    {
        Octave_1 = 1,
        Octave_2,
        Octave_3,
        Octave_4,
        Octave_5,
        Octave_6,
    }

    #region MelodyChecker

    /// <summary>
    /// Count of non-silence notes from the last LoadMelodyFromString call; AddNote and
    /// CreateTestMelody do not update it.
    /// </summary>
    public int NbrNotes
    {
        get
        {
            return nbrNotes;
        }
        set
        {
            nbrNotes = value;
        }
    }

    /// <summary>
    /// Appends eleven one-beat notes in Octave_4 to whatever the score already holds, without
    /// clearing it first.
    /// </summary>
    public void CreateTestMelody()
    {
        AddNote(Note.Sol, Octave.Octave_4);
        AddNote(Note.Sol, Octave.Octave_4);
        AddNote(Note.Sol, Octave.Octave_4);
        AddNote(Note.La, Octave.Octave_4);
        AddNote(Note.Si, Octave.Octave_4);
        AddNote(Note.La, Octave.Octave_4);
        AddNote(Note.Sol, Octave.Octave_4);
        AddNote(Note.Si, Octave.Octave_4);
        AddNote(Note.La, Octave.Octave_4);
        AddNote(Note.La, Octave.Octave_4);
        AddNote(Note.Sol, Octave.Octave_4);
    }
    #endregion

    public string SongName
    {
        get
        {
            return songName;
        }
        set
        {
            songName = value;
        }
    }

    public int InitialBPM
    {
        get
        {
            return initialBPM;
        }
        set
        {
            initialBPM = value;
        }
    }
}
