using System;
using System.Globalization;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static Melody;

/// <summary>
/// Runs one play session. It plays the melody, waits for the player to repeat it note by note, and
/// scores each sounded note out of 200.
/// </summary>
public class AppManager : MonoBehaviour
{
    public static AppManager Instance;

    [SerializeField] private RectTransform noteGauge;
    [SerializeField] private Image noteGaugeImage;
    [SerializeField] private GameObject WinFX;
    [SerializeField] private GameObject NotDisplayed;

    [SerializeField, ColorUsage(true, true)]
    private Color colorFail;

    [SerializeField, ColorUsage(true, true)]
    private Color colorGood;

    [SerializeField, ColorUsage(true, true)]
    private Color colorPreview;

    [SerializeField] private QuitManager quitManager;

    private Note lastNotePlayed = Note.Silence;
    private bool isPlaying = false;
    private Octave lastOctavePlayed;

    private IEnumerator gameCoroutine;

    private MelodyElement currentMelodyElement;

    private int nbrNotesTotal = 0;
    private int nbrGoodNotesTotal = 0;
    private int nbrBadNotesTotal = 0;
    private int percentGoodNotes = 0;
    private int nbrGoodNotesStraight = 0;
    private int score = 0;
    private int scoreMax = 0;
    private int scorePrecision = 0;
    private int scoreTiming = 0;
    private int scorePercent = 0;
    private int scorePrecisionPercent = 0;
    private int scoreTimingPercent = 0;
    public float elapsedTime = 0.0f;
    private List<Variables.Song> shuffleSongs = new List<Variables.Song>();

    private void Awake()
    {
        Instance = this;
        // Fixes number formatting on this thread to use '.' whatever the device locale.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
    }

    private void OnDestroy()
    {
        // Clears the static only if no newer instance has registered itself in Awake.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Start()
    {
        ResetView.instance.Recenter();
    }

    void Update()
    {
        // In Legacy mode the session clock also runs while paused. In StepByStep it runs only
        // during play.
        if (IsPlaying || Variables.Instance.Mode == Variables.GameMode.Legacy)
        {
            elapsedTime += Time.deltaTime;
        }

        if (quitManager != null && Variables.Instance.LimitedDuration && elapsedTime > Variables.Instance.SessionDuration)
        {
            Debug.Log("*** GAME OVER ***");
            quitManager.Quit();
        }
    }

    void FixedUpdate()
    {
        // The note counters are never reset by OnStartGame, so this percentage spans the whole
        // session. Example: 7 good of 9 gives 77 (truncated).
        NbrBadNotesTotal = NbrNotesTotal - NbrGoodNotesTotal;
        if (nbrNotesTotal > 0)
        {
            PercentGoodNotes = (int)((float)NbrGoodNotesTotal / (float)NbrNotesTotal * 100.0f);
        }
    }

    public void OnStartGame()
    {
        if (!IsPlaying)
        {
            Score = 0;
            ScoreMax = 0;
            ScorePrecision = 0;
            ScoreTiming = 0;
            UIManager.Instance.UpdateProgressScore();
            

            if (Variables.Instance.Mode == Variables.GameMode.Legacy)
            {
                gameCoroutine = GameLegacyMode();
                StartCoroutine(gameCoroutine);
            }
            else if (Variables.Instance.Mode == Variables.GameMode.StepByStep)
            {
                gameCoroutine = GameStepByStepMode();
                StartCoroutine(gameCoroutine);
            }

            IsPlaying = true;
        }

        PianoManager.Instance.ResetIndicators();
    }

    public void OnPauseGame()
    {
        if (IsPlaying)
        {
            Debug.Log("PAUSE GAME");

            // Tears down only while a game coroutine exists. Clearing currentMelodyElement stops
            // key colouring.
            if (gameCoroutine != null)
            {
                Debug.Log("STOP COUROUTINE");
                StopCoroutine(gameCoroutine);
                gameCoroutine = null;

                // Stops only coroutines started on PianoManager. Hint, Win and NotDisplayed
                // coroutines started here keep running.
                PianoManager.Instance.StopAllCoroutines();
                SheetManager.Instance.CleanSheetNotes();
                PianoManager.Instance.ClearPianoNotes();
                currentMelodyElement = null;
                lastNotePlayed = Note.Silence;
            }
        }

        UIManager.Instance.ButtonPause.gameObject.SetActive(false);
        IsPlaying = false;
        PianoManager.Instance.ResetIndicators();
    }

    /// <summary>
    /// Refills, when empty, a queue of every song except the current one, each placed at a random
    /// index. Each song therefore plays once per cycle. This needs at least two songs, or the
    /// refilled queue is empty.
    /// </summary>
    void RandomSong() {
        var lengthSong = Enum.GetNames(typeof(Variables.Song)).Length;
        
        if (shuffleSongs.Count == 0) {
            for (var i = 0; i < lengthSong; i++) {
                if (i == (int)Variables.Instance.Music) {
                    continue;
                }

                // The integer Random.Range excludes its maximum, so Count+1 allows inserting at
                // the end.
                var randomIndex = UnityEngine.Random.Range(0, shuffleSongs.Count +1);
                shuffleSongs.Insert(randomIndex, (Variables.Song)i);
            }
        }

        Variables.Instance.Music = shuffleSongs[0];
        shuffleSongs.RemoveAt(0);
        PianoManager.Instance.GeneratePiano();
    }

    IEnumerator GameStepByStepMode()
    {
        if (Variables.Instance.DisplayNotes == false)
        {
            StartCoroutine(ShowNotDisplayed());
        }

        PianoManager.Instance.ResetIndicators();

        yield return new WaitForSeconds(1.5f);

        List<List<MelodyElement>> segments = CalculateSegments(PianoManager.Instance.PianoMelody.MusicalScore);

        foreach (List<MelodyElement> musicalScore in segments)
        {
            MelodyElement previousElement = null;

            yield return new WaitForSeconds(0.2f);

            PianoManager.Instance.PlayMelody(musicalScore, 0);

            // Input is ignored until playback of the segment ends, plus 0.5 s.
            yield return new WaitForSeconds(BeatsToSeconds(MelodyDuration(musicalScore)) + 0.5f);

            SheetManager.Instance.CreateSheetNotes(musicalScore);

            var beatsPosition = 0.0f;
            var cptNotes = 0;
            var needToRemember = false;
            foreach (MelodyElement me in musicalScore)
            {
                currentMelodyElement = me;
                // Only a key pressed while this element is current is counted for it.
                lastNotePlayed = Note.Silence;

                PianoNote pn = PianoManager.Instance.GetPianoNote(me.ElementNote, me.ElementOctave);
                if (pn != null && Variables.Instance.DisplayNotes)
                {
                    pn.SetIndicatorTransparency(0.35f);
                }

                // After a miss with notes hidden, the key of the following element is flashed as a
                // hint. pn is null for a silence, and RememberNote ignores that case.
                if (needToRemember) {
                    StartCoroutine(RememberNote(pn, me));
                    needToRemember = false;
                }

                // A note falls due when the previous element's duration has elapsed. The first
                // element has no wait, so progress is 1 at once.
                var beatHit = beatsPosition;
                var timeBeforeNote = 0.0f;
                if (previousElement != null)
                {
                    timeBeforeNote = previousElement.ElementDuration;
                }
                previousElement = me;
                var timeStartGauge = Time.time;
                do
                {
                    if (!IsPlaying) { yield break; }

                    var progress = timeBeforeNote > 0.0001f ? (Time.time - timeStartGauge) / BeatsToSeconds(timeBeforeNote) : 1.0f;

                    // Once due, a silence ends the wait. For a missed note, beatHit keeps moving,
                    // so a late press scores as late. With 1 beat to wait and progress 1.4, the
                    // note is 0.4 beat late.
                    if (progress >= 1.0f)
                    {
                        if (me.ElementNote == Note.Silence)
                        {
                            break;
                        }
                        // currentMelodyElement is null after a press, so no preview is shown once
                        // the player has answered.
                        if (Variables.Instance.DisplayNotes && currentMelodyElement != null)
                        {
                            pn.ColorKeyPreview();
                        }
                        SheetManager.Instance.UpdateSheetNoteLate(cptNotes, Mathf.Abs((1.0f - progress) * timeBeforeNote));
                        beatHit = beatsPosition + timeBeforeNote + Mathf.Abs((1.0f - progress) * timeBeforeNote);
                    }
                    else
                    {
                        SheetManager.Instance.UpdateSheetNotesPosition(beatsPosition + Mathf.Min(1.0f, progress) * timeBeforeNote);
                        // Before the due time, beatHit follows the gauge until a key is pressed,
                        // then freezes. A press at progress 0.6 of 2 beats gives 1.2.
                        if (lastNotePlayed == Note.Silence)
                        {
                            beatHit = beatsPosition + Mathf.Min(1.0f, progress) * timeBeforeNote;
                        }
                    }

                    if (lastNotePlayed != Note.Silence && me.ElementNote != Note.Silence)
                    {
                        SheetManager.Instance.FinishNote(cptNotes, lastNotePlayed != me.ElementNote || lastOctavePlayed != me.ElementOctave);
                    }

                    yield return new WaitForFixedUpdate();
                }
                while (lastNotePlayed == Note.Silence || (Time.time - timeStartGauge) / BeatsToSeconds(timeBeforeNote) <= 1.0f);

                if (lastNotePlayed != Note.Silence && me.ElementNote != Note.Silence)
                {
                    SheetManager.Instance.FinishNote(cptNotes, lastNotePlayed != me.ElementNote || lastOctavePlayed != me.ElementOctave);
                    if (pn != null && Variables.Instance.DisplayNotes)
                    {
                        pn.SetIndicatorTransparency(0.0f);
                    }
                }

                // beatsPosition is now the due beat of me, which is what the timing score compares
                // against.
                beatsPosition += timeBeforeNote;
                SheetManager.Instance.UpdateSheetNotesPosition(beatsPosition);
                
                // Silences are neither counted nor scored and do not advance cptNotes, so cptNotes
                // indexes sounded notes only.
                if (me.ElementNote != Note.Silence) {
                    if (lastNotePlayed == me.ElementNote && lastOctavePlayed == me.ElementOctave)
                    {
                        NbrGoodNotesTotal++;
                        NbrGoodNotesStraight++;
                    }
                    else
                    {
                        pn.ColorKeyBlackOrWhite();
                        NbrGoodNotesStraight = 0;
                        if (Variables.Instance.DisplayNotes == false) {
                            needToRemember = true;
                        }
                    }

                    NbrNotesTotal++;
                    var scoreNote = CalculateScore(me, beatsPosition, lastNotePlayed, lastOctavePlayed, beatHit);

                    SheetManager.Instance.DisplayScore(cptNotes, scoreNote);
                    
                    Score += scoreNote;
                    ScoreMax += 200;
                    
                    // Only a correct note reaches 100. Its first 100 counts as precision and the
                    // rest as timing.
                    if (scoreNote >= 100) {
                        ScorePrecision += 100;
                        ScoreTiming += (scoreNote - 100);
                    }

                    UpdateScoresPercent();
                    UIManager.Instance.UpdateProgressScore();

                    if (scoreNote > 10) {
                        UIManager.Instance.AddPointFX(scoreNote);
                    }

                    cptNotes++;
                }
            }

            SheetManager.Instance.UpdateSheetNotesPosition(beatsPosition + 0.1f);

            yield return new WaitForSeconds(2.0f);
            previousElement = null;
        }

        StartCoroutine(Win());

        if (!Variables.Instance.PauseBetweenSongs)
        {
            // Scores are reset and the next shuffled song starts. The new coroutine replaces
            // gameCoroutine so that pause can still stop it.
            yield return new WaitForSeconds(6.0f);

            Score = 0;
            ScoreMax = 0;
            ScorePrecision = 0;
            ScoreTiming = 0;
            UIManager.Instance.UpdateProgressScore();
            
            RandomSong();

            gameCoroutine = GameStepByStepMode();
            StartCoroutine(gameCoroutine);
        }
        else
        {
            // With PauseBetweenSongs, the session ends exactly as a user pause would.
            OnPauseGame();
        }
    }

    /// <summary>
    /// Builds growing prefixes of the score, because length stays 0 and i is unchanged. [A,B,C]
    /// gives [A], [A,B], [A,B,C]. An empty score gives no segments, so the session goes straight to
    /// Win.
    /// </summary>
    List<List<MelodyElement>> CalculateSegments(List<MelodyElement> musicalScore) {
        var segments = new List<List<MelodyElement>>();
        
        for (var i = 0; i < musicalScore.Count; i++) {
            var length = 0;

            i = Math.Min(musicalScore.Count - 1, i + length);
            var melodyElements = new MelodyElement[i + 1];
            musicalScore.CopyTo(0, melodyElements, 0, i + 1);
            var list = new List<MelodyElement>(melodyElements);

            segments.Add(list);
        }

        return segments;
    }

    /// <summary>
    /// Plays and scores the whole score once. Unlike StepByStep, Win starts before the final 2 s
    /// wait.
    /// </summary>
    IEnumerator GameLegacyMode()
    {
        if (Variables.Instance.DisplayNotes == false)
        {
            StartCoroutine(ShowNotDisplayed());
        }
        
        PianoManager.Instance.ResetIndicators();

        yield return new WaitForSeconds(1.5f);

        MelodyElement previousElement = null;

        PianoManager.Instance.PlayMelody(PianoManager.Instance.PianoMelody.MusicalScore, 0);

        yield return new WaitForSeconds(BeatsToSeconds(PianoManager.Instance.PianoMelody.MelodyDuration()) + 0.5f);

        SheetManager.Instance.CreateSheetNotes(PianoManager.Instance.PianoMelody.MusicalScore);

        var beatsPosition = 0.0f;
        var cptNotes = 0;
        var needToRemember = false;
        foreach (MelodyElement me in PianoManager.Instance.PianoMelody.MusicalScore)
        {
            currentMelodyElement = me;
            lastNotePlayed = Note.Silence;

            PianoNote pn = PianoManager.Instance.GetPianoNote(me.ElementNote, me.ElementOctave);
            if (pn != null && Variables.Instance.DisplayNotes)
            {
                pn.SetIndicatorTransparency(0.35f);
            }

            if (needToRemember) {
                StartCoroutine(RememberNote(pn, me));
                needToRemember = false;
            }

            var beatHit = beatsPosition;
            var timeBeforeNote = 0.0f;
            if (previousElement != null)
            {
                timeBeforeNote = previousElement.ElementDuration;
            }
            previousElement = me;
            var timeStartGauge = Time.time;
            do
            {
                if (!IsPlaying) { yield break; }

                var progress = timeBeforeNote > 0.0001f ? (Time.time - timeStartGauge) / BeatsToSeconds(timeBeforeNote) : 1.0f;

                if (progress >= 1.0f)
                {
                    if (me.ElementNote == Note.Silence)
                    {
                        break;
                    }
                    if (Variables.Instance.DisplayNotes && currentMelodyElement != null)
                    {
                        pn.ColorKeyPreview();
                    }
                    SheetManager.Instance.UpdateSheetNoteLate(cptNotes, Mathf.Abs((1.0f - progress) * timeBeforeNote));
                    beatHit = beatsPosition + timeBeforeNote + Mathf.Abs((1.0f - progress) * timeBeforeNote);
                }
                else
                {
                    SheetManager.Instance.UpdateSheetNotesPosition(beatsPosition + Mathf.Min(1.0f, progress) * timeBeforeNote);
                    if (lastNotePlayed == Note.Silence)
                    {
                        beatHit = beatsPosition + Mathf.Min(1.0f, progress) * timeBeforeNote;
                    }
                }

                if (lastNotePlayed != Note.Silence && me.ElementNote != Note.Silence)
                {
                    SheetManager.Instance.FinishNote(cptNotes, lastNotePlayed != me.ElementNote || lastOctavePlayed != me.ElementOctave);
                }

                yield return new WaitForFixedUpdate();
            }
            while (lastNotePlayed == Note.Silence || (Time.time - timeStartGauge) / BeatsToSeconds(timeBeforeNote) <= 1.0f);

            if (lastNotePlayed != Note.Silence && me.ElementNote != Note.Silence)
            {
                SheetManager.Instance.FinishNote(cptNotes, lastNotePlayed != me.ElementNote || lastOctavePlayed != me.ElementOctave);
                if (pn != null && Variables.Instance.DisplayNotes)
                {
                    pn.SetIndicatorTransparency(0.0f);
                }
            }

            beatsPosition += timeBeforeNote;
            SheetManager.Instance.UpdateSheetNotesPosition(beatsPosition);
            
            if (me.ElementNote != Note.Silence) {
                if (lastNotePlayed == me.ElementNote && lastOctavePlayed == me.ElementOctave)
                {
                    NbrGoodNotesTotal++;
                    NbrGoodNotesStraight++;
                }
                else
                {
                    pn.ColorKeyBlackOrWhite();
                    NbrGoodNotesStraight = 0;
                    if (Variables.Instance.DisplayNotes == false) {
                        needToRemember = true;
                    }
                }

                NbrNotesTotal++;
                var scoreNote = CalculateScore(me, beatsPosition, lastNotePlayed, lastOctavePlayed, beatHit);

                SheetManager.Instance.DisplayScore(cptNotes, scoreNote);
                
                Score += scoreNote;
                ScoreMax += 200;
                
                if (scoreNote >= 100) {
                    ScorePrecision += 100;
                    ScoreTiming += (scoreNote - 100);
                }

                UpdateScoresPercent();
                UIManager.Instance.UpdateProgressScore();

                if (scoreNote > 10) {
                    UIManager.Instance.AddPointFX(scoreNote);
                }

                cptNotes++;
            }
        }

        SheetManager.Instance.UpdateSheetNotesPosition(beatsPosition + 0.1f);

        StartCoroutine(Win());

        yield return new WaitForSeconds(2.0f);

        if (!Variables.Instance.PauseBetweenSongs)
        {
            yield return new WaitForSeconds(6.0f);

            Score = 0;
            ScoreMax = 0;
            ScorePrecision = 0;
            ScoreTiming = 0;
            UIManager.Instance.UpdateProgressScore();
            
            RandomSong();

            gameCoroutine = GameLegacyMode();
            StartCoroutine(gameCoroutine);
        }
        else
        {
            OnPauseGame();
        }
    }

    /// <summary>
    /// Shows the win effect 1 s after the call, for 7 s. Callers do not wait for it.
    /// </summary>
    IEnumerator Win()
    {
        yield return new WaitForSeconds(1.0f);
        WinFX.SetActive(true);
        yield return new WaitForSeconds(7.0f);
        WinFX.SetActive(false);
    }

    private IEnumerator ShowNotDisplayed()
    {
        // Places the notice relative to the configured player height and distance.
        NotDisplayed.transform.position = NotDisplayed.transform.position.WithY(Variables.Instance.Height + 0.7f).WithZ(Variables.Instance.Distance - 0.2f);
        yield return new WaitForSeconds(0.3f);
        NotDisplayed.SetActive(true);
        yield return new WaitForSeconds(7.0f);
        NotDisplayed.SetActive(false);
    }

    /// <summary>
    /// After 0.5 s, it tints the key and blinks the indicator twice for 0.5 s each, then restores
    /// the key colour.
    /// </summary>
    IEnumerator RememberNote(PianoNote pn, MelodyElement me) {
        if (pn != null && me != null) {
            yield return new WaitForSeconds(0.5f);
            pn.ColorKeyPreview();
            for (var i = 0; i < 2; i++) {
                pn.SetIndicatorTransparency(0.35f);
                yield return new WaitForSeconds(0.5f);
                pn.SetIndicatorTransparency(0.0f);
            }
            pn.ColorKeyBlackOrWhite();
        }
    }

    public int NbrNotesTotal
    {
        get
        {
            return nbrNotesTotal;
        }
        set
        {
            nbrNotesTotal = value;
        }
    }

    public int NbrGoodNotesTotal
    {
        get
        {
            return nbrGoodNotesTotal;
        }
        set
        {
            nbrGoodNotesTotal = value;
        }
    }

    public int NbrGoodNotesStraight
    {
        get
        {
            return nbrGoodNotesStraight;
        }
        set
        {
            nbrGoodNotesStraight = value;
        }
    }

    public int Score
    {
        get
        {
            return score;
        }
        set
        {
            score = value;
        }
    }

    public bool IsPlaying
    {
        get
        {
            return isPlaying;
        }
        set
        {
            isPlaying = value;
        }
    }

    public Color ColorFail
    {
        get
        {
            return colorFail;
        }
        set
        {
            colorFail = value;
        }
    }

    public Color ColorGood
    {
        get
        {
            return colorGood;
        }
        set
        {
            colorGood = value;
        }
    }

    public Color ColorPreview
    {
        get
        {
            return colorPreview;
        }
        set
        {
            colorPreview = value;
        }
    }

    /// <summary>
    /// In StepByStep, n notes are replayed over segments of 1..n notes, so n(n+1)/2 notes are
    /// scored. For example, 4 notes give 10 scored notes and a maximum of 2000.
    /// </summary>
    public int MaxSongScore() {
        var totalNotes = PianoManager.Instance.PianoMelody.NbrNotes;

        if (Variables.Instance.Mode == Variables.GameMode.StepByStep) {
            totalNotes = totalNotes * (totalNotes + 1) / 2;
        }

        return totalNotes * 200;
    }

    public int ScoreMax
    {
        get
        {
            return scoreMax;
        }
        set
        {
            scoreMax = value;
        }
    }

    public int NbrBadNotesTotal
    {
        get
        {
            return nbrBadNotesTotal;
        }
        set
        {
            nbrBadNotesTotal = value;
        }
    }

    public int PercentGoodNotes
    {
        get
        {
            return percentGoodNotes;
        }
        set
        {
            percentGoodNotes = value;
        }
    }

    public int ScorePrecision
    {
        get
        {
            return scorePrecision;
        }
        set
        {
            scorePrecision = value;
        }
    }

    public int ScoreTiming
    {
        get
        {
            return scoreTiming;
        }
        set
        {
            scoreTiming = value;
        }
    }

    public int ScorePrecisionPercent
    {
        get
        {
            return scorePrecisionPercent;
        }
        set
        {
            scorePrecisionPercent = value;
        }
    }

    public int ScoreTimingPercent
    {
        get
        {
            return scoreTimingPercent;
        }
        set
        {
            scoreTimingPercent = value;
        }
    }

    public int ScorePercent
    {
        get
        {
            return scorePercent;
        }
        set
        {
            scorePercent = value;
        }
    }

    /// <summary>
    /// Precision and timing each make up half of ScoreMax, hence the ×2. This is called only after
    /// ScoreMax has grown by 200, so it is never zero here. Example: Score 300 of ScoreMax 400
    /// gives 75.
    /// </summary>
    private void UpdateScoresPercent() {
        ScorePercent = (int)((float)Score / (float)ScoreMax * 100.0f);
        ScorePrecisionPercent = (int)((float)ScorePrecision / (float)ScoreMax * 2.0f * 100.0f);
        ScoreTimingPercent = (int)((float)ScoreTiming / (float)ScoreMax * 2.0f * 100.0f);
    }

    /// <summary>
    /// A wrong note or octave scores 0. A right one scores 100, plus a timing bonus of 100 minus 50
    /// per beat off, floored at 0. The +1.5 then truncation to tens rounds only totals ending in 9
    /// upwards. Off by 0.25 beat: 188 becomes 180. Off by 0.02 beat: 199 becomes 200.
    /// </summary>
    public int CalculateScore(MelodyElement noteExpected, float beatExpected, Note notePlayed, Octave octavePlayed, float beatPlayed)
    {
        var score = 0;

        if (noteExpected.ElementNote == notePlayed && noteExpected.ElementOctave == octavePlayed)
        {
            score += 100;

            float diffTiming = Mathf.Abs(beatExpected - beatPlayed);
            var bonus = 100 - (int)(diffTiming * 50);

            if (bonus > 0)
            {
                score += bonus;
            }

            score = ((int)(((float)score + 1.5f) / 10.0f)) * 10;
        }

        return score;
    }

    /// <summary>
    /// Every press overwrites the note used for scoring. Only the first press for the current
    /// element is coloured, because the element is then cleared.
    /// </summary>
    public void OnNoteHitByPlayer(PianoNote pn)
    {
        lastNotePlayed = pn.KeyNote;
        lastOctavePlayed = pn.KeyOctave;

        if (currentMelodyElement != null && currentMelodyElement.ElementNote != Note.Silence)
        {
            if (currentMelodyElement.ElementNote == lastNotePlayed && currentMelodyElement.ElementOctave == lastOctavePlayed)
            {
                pn.ColorKeyHit();
            }
            else
            {
                pn.ColorKeyFail();
            }

            currentMelodyElement = null;
        }
    }
}
