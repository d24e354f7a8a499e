using UnityEngine;
using UnityEngine.UI;
using LorreNix;
using LorreNix.DataModel;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;

/* UIManager - Generation of UI
 * 
 */
public class UIManager : MonoBehaviour
{
    public static UIManager Instance;

    [SerializeField] private Button buttonStart;                     // Button start
    [SerializeField] private Button buttonPause;                     // Button pause
    private List<UIEnabler> nonEditableInPlayModeSettingsEnablers = new List<UIEnabler>();
    private List<UIEnabler> advancedSettingsEnablers = new List<UIEnabler>();
    [SerializeField] private Text scoreIG;                           // Score in game UI
    [SerializeField] private UIEnabler buttonStartUIEnabler;         // Button start's interactablity UI enabler
    [SerializeField] private Transform leftContainer;                // Left storkes container
    [SerializeField] private Transform rightContainer;               // Right strokes container
    [SerializeField] private TrackerManagerV2 trackerManager;        // Link to the trackers
    [SerializeField] private List<Image> notesScore = new List<Image>(); // Indicator of score
    private SolviraGenerator generator;                            // Link to the generator
    private const float increaseSliderTime = 0.1f;                   // Time between slider's increasing values
    private float timeKeyLeft = 0f;                                  // Last time at which the left key was pressed
    private float timeKeyRight = 0f;                                 // Last time at which the right key was pressed
    private float timeKeyUp = 0f;                                    // Last time at which the up key was pressed
    private float timeKeyDown = 0f;                                  // Last time at which the down key was pressed
    private UIEnabler sessionDurationEnabler = null;                 // Session duration UI enabler

    [SerializeField] private Image SheetScore;                       // Score sheet's image
    [SerializeField] private Text TextScore;                         // Score in the sheet text
    [SerializeField] private Image progressScoreImage;               // Progress score image
    [SerializeField] private RectTransform progressScore;            // Progress of score
    [SerializeField] private Color progressColor;                    // Progress score color

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        // Only clear the static reference if it still points at this object, so a newer instance
        // is not unregistered.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Start()
    {
        generator = SolviraGenerator.Instance;
        trackerManager = FindObjectOfType<TrackerManagerV2>();
        GenerateUI();
    }

    private void Update()
    {
        // Space or keypad Enter toggles play and pause by firing the same onClick handlers as the
        // buttons, so any listeners wired in the scene also run.
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            if (AppManager.Instance != null)
            {
                if (AppManager.Instance.IsPlaying)
                {
                    ButtonPause.onClick.Invoke();
                }
                else
                {
                    ButtonStart.onClick.Invoke();
                }
            }
        }
    }

    // Variables changing using the keyboard
    private void FixedUpdate()
    {
        if (AppManager.Instance != null)
        {
            // Thresholds of 0.75 on the axis ignore small analog drift so only a clear press
            // counts.
            if (Input.GetAxis("Horizontal") < -0.75f && IsTimeElapsedForKey(timeKeyLeft))        // keyboard left key
            {
                timeKeyLeft = Time.time;
                // The check happens before the step, so the angle stays within -180..180 only
                // while it starts on an even value; each step is 2 degrees.
                if (Variables.Instance.OffsetAngle > -180)
                {
                    Variables.Instance.OffsetAngle -= 2;
                }
            }

            if (Input.GetAxis("Horizontal") > 0.75f && IsTimeElapsedForKey(timeKeyRight))        // keyboard right key
            {
                timeKeyRight = Time.time;
                if (Variables.Instance.OffsetAngle < 180)
                {
                    Variables.Instance.OffsetAngle += 2;
                }
            }

            if (Input.GetAxis("Vertical") > 0.75f && IsTimeElapsedForKey(timeKeyUp))             // keyboard up key
            {
                timeKeyUp = Time.time;
                // Height steps by increaseSliderTime (0.1). The bounds are checked before
                // stepping: it rises while below 2, and lowers while at 0.3 or more (0.29 allows
                // for float error), stopping at 0.2.
                if (Variables.Instance.Height < 2f)
                {
                    // increaseSliderTime is used both as the repeat interval in seconds and as the
                    // height step in metres.
                    Variables.Instance.Height += increaseSliderTime;
                }
            }

            if (Input.GetAxis("Vertical") < -0.75f && IsTimeElapsedForKey(timeKeyDown))          // keyboard down key
            {
                timeKeyDown = Time.time;
                if (Variables.Instance.Height > 0.29f)
                {
                    Variables.Instance.Height -= increaseSliderTime;
                }
            }
        }
        // These run every physics step even with no AppManager, so the settings screen stays in
        // sync outside a game.
        UpdateUIEnablers();                  // Update UI Enablers
        UpdateTrackersUI();                  // Update trackers UI
    }

    /// <summary>
    /// Update progress score indicator
    /// </summary>
    public void UpdateProgressScore()
    {
        if (AppManager.Instance != null)
        {
            if (AppManager.Instance.Score > 0)
            {
                // The bar is shown and faded in from transparent only on the first positive score
                // after a reset.
                if (!progressScore.gameObject.activeSelf)
                {
                    progressScore.gameObject.SetActive(true);
                    progressScoreImage.color = progressScoreImage.color.WithA(0f);
                    progressScoreImage.DOFade(progressColor.a, .4f);
                }

                // Fraction of the song's maximum score reached so far. No guard against a zero
                // MaxSongScore, so that method must return a positive value whenever Score is
                // above zero.
                float progressPercent = (float)AppManager.Instance.Score / (float)AppManager.Instance.MaxSongScore();

                // The bar's right anchor runs from 0.02 (empty) to 0.99 (full), so the bar never
                // fully disappears and never touches the edge. Example: 50 % progress gives 0.02 +
                // 0.5 * 0.97 = 0.505.
                progressScore.DOAnchorMax(progressScore.anchorMax.WithX(.02f + progressPercent * .97f), .25f);
                // Changing anchors moves the rect, so the position is reset to keep the bar pinned
                // to its anchors.
                progressScore.anchoredPosition = Vector2.zero;

                // Index of the last quarter milestone reached: 0 below 25 %, 1 from 25 %, up to 4
                // at 100 %. Example: 60 % gives 60 / 25 = 2, so notes 0, 1 and 2 are lit.
                int completePercent = (int)(progressPercent * 100f) / 25;
                // The loop is inclusive, so note 0 lights as soon as any point is scored; index 4
                // only exists if five note images are assigned.
                for (int i = 0; i <= completePercent; i++)
                {
                    // Alpha at or below about 0.5 means the note is still unlit (the reset fades
                    // to 0.25), so each note animates only once, on the call that first reaches
                    // its quarter.
                    if (notesScore.Count > i && notesScore[i].color.a < .501f)
                    {
                        notesScore[i].color = notesScore[i].color.WithA(.25f);
                        notesScore[i].DOFade(.8f, .65f);
                        notesScore[i].transform.DOPunchScale(new Vector3(1.1f, 1.05f, 1.1f), .65f, 10, 1).SetDelay(.1f);
                    }
                }
            }
            else
            {
                if (progressScore.gameObject.activeSelf)
                {
                    // The object is hidden only after the fade ends, so the fade stays visible;
                    // the width is reset at once below.
                    progressScoreImage.DOFade(0f, .4f).OnComplete(() => { progressScore.gameObject.SetActive(false); });
                }
                progressScore.anchorMax = progressScore.anchorMax.WithX(.02f);
                progressScore.anchoredPosition = Vector2.zero;
                foreach (Image img in notesScore)
                {
                    img.DOFade(.25f, .5f);
                }
            }
        }
    }

    /// <summary>
    /// Add fx on score when there is a gain of points
    /// </summary>
    /// <param name="addedPoints">Number of added points to display.</param>
    public void AddPointFX(int addedPoints)
    {
        // Kill with completion so a previous punch or colour tween ends at its final value before
        // the new ones start, instead of stacking scales or colours on quick successive gains.
        TextScore.transform.DOKill(true);
        progressScoreImage.DOKill(true);
        TextScore.transform.DOPunchScale(new Vector3(.505f, .505f, 0.5f), .55f, 5, 1).SetDelay(.1f);
        // Counts the displayed text up from the old score to the current one, so this must be
        // called after Score has already been increased by addedPoints.
        TextScore.DOCounter(AppManager.Instance.Score - addedPoints, AppManager.Instance.Score, .55f);
        Color startColor = Color.green;
        // Flash green, then return to the normal progress colour.
        progressScoreImage.DOColor(startColor, .2f).OnComplete(() => progressScoreImage.DOColor(progressColor, .2f));
    }

    #region PRIVATE METHODS

    /// <summary>
    /// Check if increaseSliderTime has passed since last key down to limit decreasing speed
    /// </summary>
    /// <param name="lastTime">Last time.</param>
    /// <returns><c>true</c>, if time elapsed for key, <c>false</c> otherwise.</returns>
    private bool IsTimeElapsedForKey(float lastTime)
    {
        // Strictly greater than the interval: a held key repeats at most once every 0.1 s.
        return (Time.time - lastTime) > increaseSliderTime;
    }

    /// <summary>
    /// Generates the UI generator.
    /// </summary>
    private void GenerateUI()
    {
        Debug.Log("Start generating parameters");

        // Variables for the song

        generator.AddTitle(new LocalizedString("Song settings"), SolviraGenerator.ItemType.Parameter);       // Add a title for the song parameters
        generator.AddSeparator(SolviraGenerator.ItemType.Parameter);      // Add a separator for the song parameters
        generator.AddSpace(SolviraGenerator.ItemType.Parameter);          // Add a space for the song parameters

        LocalizedString paramGameMode = new LocalizedString("Mode");
        // Parameter: game mode
        generator.AddItem(new SolviraGeneratorItem(paramGameMode,
            generator.Model.CreateDropdownParameter(paramGameMode,
                (int)Variables.Instance.Mode,
                new List<LocalizedString>() { new LocalizedString("Free mode"),
                                              new LocalizedString("Classic mode"),
                                              new LocalizedString("Step by step mode") }),
            1, true),
            () => Variables.Instance.ModeInt,
            SolviraGenerator.ItemType.Parameter);

        LocalizedString paramMusic = new LocalizedString("Music");
        // Parameter: music
        generator.AddItem(new SolviraGeneratorItem(paramMusic,
            generator.Model.CreateDropdownParameter(paramMusic,
                (int)Variables.Instance.Music,
                new List<LocalizedString>() { new LocalizedString("Ode to Joy"),
                                              new LocalizedString("Greensleeves"),
                                              new LocalizedString("Morgenstemning"),
                                              new LocalizedString("Mountain King"),
                                              new LocalizedString("Kalinka"),
                                              new LocalizedString("Au Clair de la Lune"),
                                              new LocalizedString("Berceuse"),
                                              new LocalizedString("La Famille Tortue"),
                                              new LocalizedString("Une Souris Verte"),
                                              new LocalizedString("Brother John"),
                                              new LocalizedString("London Bridge"),
                                              new LocalizedString("Twinkle Twinkle"),
                                              new LocalizedString("Jingle Bells"),
                                              new LocalizedString("O Christmas Tree"),
                                              new LocalizedString("Merry Christmas"),
                                              new LocalizedString("The Saints"),
                                              new LocalizedString("A la Volette"),
                                              new LocalizedString("Belle qui tiens ma vie") }),
            1, true),
            () => Variables.Instance.MusicInt,
            SolviraGenerator.ItemType.Parameter);

        LocalizedString paramNoteDisplay = new LocalizedString("Display notes");
        // Parameter: display notes
        generator.AddItem(new SolviraGeneratorItem(paramNoteDisplay,
            generator.Model.CreateBoolParameter(paramNoteDisplay, true),
            1, true),
            () => Variables.Instance.DisplayNotes,
            SolviraGenerator.ItemType.Parameter);

        LocalizedString paramBreak = new LocalizedString("Pause between songs");
        // Parameter: pause between songs
        generator.AddItem(new SolviraGeneratorItem(paramBreak,
            generator.Model.CreateBoolParameter(paramBreak, false),
            1, true),
            () => Variables.Instance.PauseBetweenSongs,
             SolviraGenerator.ItemType.Parameter);

        LocalizedString paramBPM = new LocalizedString("Beats per minute");
        // Parameter: bpm
        generator.AddItem(new SolviraGeneratorItem(paramBPM,
            generator.Model.CreateSliderParameter(paramBPM, 60, 40, 100, 5, "F0", " BPM"),
            1, true),
            () => Variables.Instance.BeatsPerMinute,
            SolviraGenerator.ItemType.Parameter);

        LocalizedString paramMaxNotes = new LocalizedString("Max number of notes");
        // Parameter: number of notes
        generator.AddItem(new SolviraGeneratorItem(paramMaxNotes,
            generator.Model.CreateSliderParameter(paramMaxNotes, 10, 8, 40, 1, "F0", " "),
            1, true),
            () => Variables.Instance.NbrMaxNotes,
            SolviraGenerator.ItemType.Parameter);

        LocalizedString paramLimitedSession = new LocalizedString("Limited duration");
        // Limited duration and session duration are only editable when there is no AppManager,
        // meaning outside of a game scene.
        if (AppManager.Instance == null)
        {
            // Parameter: enabling limited session
            generator.AddItem(new SolviraGeneratorItem(paramLimitedSession,
                generator.Model.CreateBoolParameter(paramLimitedSession, false),
                1, true),
                () => Variables.Instance.LimitedDuration,
                SolviraGenerator.ItemType.Parameter);
        }

        LocalizedString paramDuration = new LocalizedString("Session duration");
        if (AppManager.Instance == null)
        {
            // Parameter: session duration
            generator.AddItem(new SolviraGeneratorItem(paramDuration,
                generator.Model.CreateSliderParameter(paramDuration, 300, 30, 900, 10, "F0", " s"),
                1, true),
                () => Variables.Instance.SessionDuration,
                SolviraGenerator.ItemType.Parameter);
        }

        // Variables for the Piano

        generator.AddTitle(new LocalizedString("Piano settings"), SolviraGenerator.ItemType.Parameter);       // Add a title for the piano parameters
        generator.AddSeparator(SolviraGenerator.ItemType.Parameter);      // Add a separator for the piano parameters
        generator.AddSpace(SolviraGenerator.ItemType.Parameter);          // Add a space for the piano parameters

        LocalizedString paramAngle = new LocalizedString("Curvature angle");
        // Parameter: angle
        generator.AddItem(new SolviraGeneratorItem(paramAngle,
            generator.Model.CreateSliderParameter(paramAngle, 120, 70, 250, 5, "F0", " °"),
            1, true),
            () => Variables.Instance.CurvatureAngle,
            SolviraGenerator.ItemType.Parameter);

        LocalizedString paramDistance = new LocalizedString("Distance");
        // Parameter: distance
        generator.AddItem(new SolviraGeneratorItem(paramDistance,
            generator.Model.CreateSliderParameter(paramDistance, .9f, .5f, 2.0f, .05f, "F2", " m"),
            1, true),
            () => Variables.Instance.Distance,
            SolviraGenerator.ItemType.Parameter);

        LocalizedString paramHeight = new LocalizedString("Height");
        // Parameter: Height of the piano
        generator.AddItem(new SolviraGeneratorItem(paramHeight,
            generator.Model.CreateSliderParameter(paramHeight, 1f, 0.2f, 2f, 0.05f, "F2", " m"),
            0, true),
            () => Variables.Instance.Height,
            SolviraGenerator.ItemType.Parameter);

        generator.AddSpace(SolviraGenerator.ItemType.Parameter, 1);          // Add a space for the parameters

        // Advanced settings

        LocalizedString paramAdvanced = new LocalizedString("Advanced settings");
        // Parameter: enable advanced settings
        generator.AddItem(new SolviraGeneratorItem(paramAdvanced,
            generator.Model.CreateBoolParameter(paramAdvanced, false),
            1, true),
            () => Variables.Instance.AdvancedSettings,
            SolviraGenerator.ItemType.Parameter);

        LocalizedString paramOffsetAngle = new LocalizedString("Offset angle");
        // Parameter: angle
        generator.AddItem(new SolviraGeneratorItem(paramOffsetAngle,
            generator.Model.CreateSliderParameter(paramOffsetAngle, 0, -180, 180, 1, "F0", " °"),
            3, true),
            () => Variables.Instance.OffsetAngle,
            SolviraGenerator.ItemType.Parameter);


        LocalizedString paramSizeNotes = new LocalizedString("Size notes");
        // Parameter: size of notes
        generator.AddItem(new SolviraGeneratorItem(paramSizeNotes,
            generator.Model.CreateSliderParameter(paramSizeNotes, Variables.Instance.SizeNotes, 50, 100, 5, "F0", " %"),
            3, true),
            () => Variables.Instance.SizeNotes,
            SolviraGenerator.ItemType.Parameter);

        generator.AddSpace(SolviraGenerator.ItemType.Parameter, 2);          // Add a space for the advanced parameters

        // Variables for the Tracker

        generator.AddTitle(new LocalizedString("Trackers settings"), SolviraGenerator.ItemType.Parameter, 2);       // Add a title for the tracker parameters
        generator.AddSeparator(SolviraGenerator.ItemType.Parameter, 2);      // Add a separator for the tracker parameters
        generator.AddSpace(SolviraGenerator.ItemType.Parameter, 2);          // Add a space for the tracker parameters

        LocalizedString paramLength = new LocalizedString("Stick length");
        // Parameter: length of sticks
        generator.AddItem(new SolviraGeneratorItem(paramLength,
            generator.Model.CreateSliderParameter(paramLength, 70, 0, 100, 5, "F0", " %"),
            2, true),
            () => Variables.Instance.TrackerLength,
            SolviraGenerator.ItemType.Parameter);

        LocalizedString paramTilt = new LocalizedString("Stick tilt");
        // Parameter: angle of tilt
        generator.AddItem(new SolviraGeneratorItem(paramTilt,
            generator.Model.CreateSliderParameter(paramTilt, 0, 0, 90, 1, "F0", " °"),
            2, true),
            () => Variables.Instance.TrackerTilt,
            SolviraGenerator.ItemType.Parameter);

        // Results rows and the in-game score binding exist only when an AppManager is present.
        if (AppManager.Instance != null)
        {
            // Results variables

            LocalizedString totalnotes = new LocalizedString("Total notes");
            LocalizedString goodnotes = new LocalizedString("Good notes");
            LocalizedString goodnoteswithoutretry = new LocalizedString("Good notes straight");
            LocalizedString badnotes = new LocalizedString("Bad notes");
            LocalizedString percentgood = new LocalizedString("Percent good notes");

            LocalizedString scorePourcent = new LocalizedString("Score");
            LocalizedString scoreAccuracy = new LocalizedString("Accuracy score");
            LocalizedString scoreRhythm = new LocalizedString("Rhythm score");

            // Display results

            generator.AddTitle(new LocalizedString("Results"), SolviraGenerator.ItemType.Result);       // Add a title for the results
            generator.AddSeparator(SolviraGenerator.ItemType.Result);      // Add a separator for the results
            generator.AddSpace(SolviraGenerator.ItemType.Result);          // Add a space for the results

            generator.AddItem(new SolviraGeneratorItem(totalnotes,
                generator.Model.CreateIntParameter(totalnotes, 0, ""),
                0),
                () => AppManager.Instance.NbrNotesTotal,
                SolviraGenerator.ItemType.Result);

            generator.AddItem(new SolviraGeneratorItem(goodnotes,
                generator.Model.CreateIntParameter(goodnotes, 0, ""),
                0),
                () => AppManager.Instance.NbrGoodNotesTotal,
                SolviraGenerator.ItemType.Result);

            generator.AddItem(new SolviraGeneratorItem(percentgood,
                generator.Model.CreateIntParameter(percentgood, 0, "%"),
                0),
                () => AppManager.Instance.PercentGoodNotes,
                SolviraGenerator.ItemType.Result);

            generator.AddSpace(SolviraGenerator.ItemType.Result);          // Add a space for the results

            generator.AddItem(new SolviraGeneratorItem(scorePourcent,
                generator.Model.CreateIntParameter(scorePourcent, 0, " %"),
                0, false),
                () => AppManager.Instance.ScorePercent,
                SolviraGenerator.ItemType.Result);

            generator.AddItem(new SolviraGeneratorItem(scoreAccuracy,
                generator.Model.CreateIntParameter(scoreAccuracy, 0, " %"),
                0, false),
                () => AppManager.Instance.ScorePrecisionPercent,
                SolviraGenerator.ItemType.Result);

            generator.AddItem(new SolviraGeneratorItem(scoreRhythm,
                generator.Model.CreateIntParameter(scoreRhythm, 0, " %"),
                0, false),
                () => AppManager.Instance.ScoreTimingPercent,
                SolviraGenerator.ItemType.Result);
        }


        // Generation of the UI
        generator.Generate(true);

        // Add number of notes by melody to music dropdown options
        var dropdownMusic = generator.Ui.Dropdowns[(string)paramMusic];
        // The dropdown order must match the Variables.Song enum, because each index is cast to a
        // song to find its melody file.
        for (int i = 0; i < dropdownMusic.options.Count; i++)
        {
            Melody melody = new Melody();
            string melodyFileName = "Melodies/";
            // Loads every melody file once at startup only to count its notes for the option
            // label.
            int nbrNotes = melody.LoadMelodyFromFile(melodyFileName + (Variables.Song) i, true);
            dropdownMusic.options[i].text = dropdownMusic.options[i].text + " - " + nbrNotes + " ♪";
        }

        // Events listeners
        generator.Ui.Dropdowns[(string)paramMusic].onValueChanged.AddListener(delegate (int a) { GeneratePiano(); });
        // Settings that change the piano's layout rebuild it immediately on every change.
        generator.Ui.Sliders[(string)paramAngle].OnValueChanged.AddListener(delegate (float a) { GeneratePiano(); });
        generator.Ui.Sliders[(string)paramMaxNotes].OnValueChanged.AddListener(delegate (float a) { GeneratePiano(); });
        generator.Ui.Sliders[(string)paramSizeNotes].OnValueChanged.AddListener(delegate (float a) { GeneratePiano(); });
        generator.Ui.Sliders[(string)paramDistance].OnValueChanged.AddListener(delegate (float a) { GeneratePiano(); });
        generator.Ui.Toggles[(string)paramAdvanced].onValueChanged.AddListener(delegate (bool a) { });

        // Individual UI components editable

        if (AppManager.Instance != null)
        {
            // Enable Score in Game UI binding
            SolviraDataBinding.Instance.BindTextToInt("scoreIG", () => AppManager.Instance.Score, ScoreIG);
        }

        // Non editable elements in play mode
        foreach (var obj in SolviraGenerator.Instance.Ui.UiGroups[1])
        {
            UIEnabler enabler = obj.GetComponent<UIEnabler>();
            if (enabler != null)
            {
                this.nonEditableInPlayModeSettingsEnablers.Add(enabler);
            }
        }

        // Synchronize UIEnabler with interactable component
        UIEnabler paramEditableSizeNotesSliderEnabler = generator.Ui.Sliders[(string)paramSizeNotes].GetComponent<UIEnabler>();
        if (paramEditableSizeNotesSliderEnabler != null)
        {
            // Size notes sits in the advanced group, and is also added here so it locks during
            // play.
            nonEditableInPlayModeSettingsEnablers.Add(paramEditableSizeNotesSliderEnabler);
        }

        // Advanced settings UI enablers
        foreach (var obj in SolviraGenerator.Instance.Ui.UiGroups[3])
        {
            UIEnabler enabler = obj.GetComponent<UIEnabler>();
            if (enabler != null)
            {
                this.advancedSettingsEnablers.Add(enabler);

                // Text color settings for first element
                if (AppManager.Instance == null)
                {
                    enabler.textColor = Color.white;
                    enabler.textColorDisabled = new Color(.85f, .85f, .85f, 1f);
                }
            }
        }

        // Session duration text UI enabler
        if (AppManager.Instance == null)
        {
            // Only present outside a game scene, matching the condition that created the duration
            // slider.
            sessionDurationEnabler = generator.Ui.Sliders[(string)paramDuration].GetComponent<UIEnabler>();
            sessionDurationEnabler.textColor = Color.white;
            sessionDurationEnabler.textColorDisabled = new Color(0.85f, 0.85f, 0.85f, 1f);
        }

        // Put tracker UI groups to the right aside for bd root
        if (trackerManager != null && rightContainer != null)
        {
            // Deplace generated UI components for the trackers to the right area
            foreach (var obj in SolviraGenerator.Instance.Ui.UiGroups[2])
            {
                // Tracker controls are moved to the right panel only when trackers and that panel
                // exist.
                obj.transform.parent = rightContainer;
            }
        }
    }

    /// <summary>
    /// Generates the piano.
    /// </summary>
    private void GeneratePiano()
    {
        PianoManager.Instance.GeneratePiano();
    }

    /// <summary>
    /// Updates the UI enablers.
    /// </summary>
    private void UpdateUIEnablers()
    {
        // While playing parameter group
        if (AppManager.Instance != null && SolviraGenerator.Instance != null)
        {
            // Params edtiable UI enabler
            foreach (var obj in nonEditableInPlayModeSettingsEnablers)
            {
                obj.Interactable = !AppManager.Instance.IsPlaying;
            }

            // Button start UI enabler
            buttonStartUIEnabler.Interactable = Variables.Instance.Mode != Variables.GameMode.Free;
        }

        // Advanced settings UI enablers
        foreach (var obj in advancedSettingsEnablers)
        {
            // Advanced items need the advanced toggle on, and those also in the play-locked list
            // are disabled during play.
            obj.Interactable = Variables.Instance.AdvancedSettings
                && (AppManager.Instance == null
                    || !AppManager.Instance.IsPlaying
                    || !nonEditableInPlayModeSettingsEnablers.Contains(obj));
        }

        // Session duration UI param enabler
        if (sessionDurationEnabler != null)
        {
            sessionDurationEnabler.Interactable =
                  ((AppManager.Instance == null)
                || !AppManager.Instance.IsPlaying)
                && Variables.Instance.LimitedDuration;
        }
    }

    /// <summary>
    /// Updates the trackers UI.
    /// </summary>
    private void UpdateTrackersUI()
    {
        if (trackerManager != null)
        {
            foreach (var obj in SolviraGenerator.Instance.Ui.UiGroups[2])
            {
                // Tracker settings are hidden until at least one tracker is known.
                obj.SetActive(trackerManager.Trackers.Keys.Count > 0);
            }
        }
    }

    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Behaviour on start button click
    /// </summary>
    public void OnStartClick()
    {
        // Both click handlers check the playing state, so a repeated click or key press does
        // nothing.
        if (AppManager.Instance != null && !AppManager.Instance.IsPlaying)
        {
            AppManager.Instance.OnStartGame();
        }
    }

    /// <summary>
    /// Behaviour on pause button click
    /// </summary>
    public void OnPauseClick()
    {
        if (AppManager.Instance != null && AppManager.Instance.IsPlaying)
        {
            AppManager.Instance.OnPauseGame();
        }
    }

    #endregion

    #region GETTERS/SETTERS

    public Button ButtonStart
    {
        get
        {
            return buttonStart;
        }

        set
        {
            buttonStart = value;
        }
    }

    public Button ButtonPause
    {
        get
        {
            return buttonPause;
        }

        set
        {
            buttonPause = value;
        }
    }

    public Text ScoreIG
    {
        get
        {
            return scoreIG;
        }

        set
        {
            scoreIG = value;
        }
    }

    #endregion
}
