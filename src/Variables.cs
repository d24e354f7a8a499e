/*
 * Holds game settings, such as mode, song, note display, tempo, layout and tracker values, in one
 * component that survives scene loads and is reached through the static Instance. Awake makes the
 * first instance the shared one and destroys the GameObject of any later one. Most members are
 * properties over serialized fields, so Inspector values set the starting state and code changes
 * them at run time. The int variants cast to and from the enums.
 */
using UnityEngine;

public class Variables : MonoBehaviour
{
    public enum GameMode { Free, Legacy, StepByStep };
    /// <summary>
    /// A value serialized in the Inspector replaces this StepByStep default.
    /// </summary>
    [SerializeField] GameMode mode = GameMode.StepByStep;

    public enum Song
    {
        HymneALaJoie, Greensleeves, AuMatin, RoiDeLaMontagne, Kalinka, AuClairDeLaLune, Berceuse, LaFamilleTortue,
        UneSourisVerte, FrereJacques, LondonBridge, TwinkleTwinkle, ViveLeVent, MonBeauSapin,
        WeWishYouAMerryChristmas, WhenTheSaintsGoMarchingIn, ALaVolette, BelleQuiTiensMaVie
    };

    private static Variables instance;
	[SerializeField] Song music;
    [SerializeField] bool displayNotes = false;
    [SerializeField] bool pauseBetweenSongs = false;

    // Space between Fa and Mi lower keys (on middle row) for the piano to be 23 cm wide
    const int pianoSize = 100;

    private void Awake()
    {
        CreateSingletonInstance();
    }

    private void CreateSingletonInstance()
    {
        // The first Variables to wake claims the slot; any other has its whole GameObject
        // destroyed, including any other components on it.
        if (instance == null || instance == this)
        {
            Debug.Log("Instantiate Variables");
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        // Keeps the object across scene loads, so the settings stay in place when scenes change.
        DontDestroyOnLoad(gameObject);
    }

    public static Variables Instance
    {
        get
        {
            if (instance == null)
            {
                // Covers reads that come before any Awake; if no Variables exists in the loaded
                // scenes, this returns null.
                instance = FindObjectOfType<Variables>();
            }
            return instance;
        }
        // Assigning here replaces the shared instance directly and skips the check made in Awake.
        set { instance = value; }
    }

    public Song Music
    {
        get { return music; }
        set { music = value; }
    }

    public GameMode Mode
    {
        get { return mode; }
        set { mode = value; }
    }

    public int MusicInt
    {
        get { return (int)Music; }
        // No range check: 3 gives RoiDeLaMontagne, while 18 or more gives a value outside the
        // named songs.
        set { Music = (Song)value; }
    }

    public int ModeInt
    {
        get { return (int)Mode; }
        // 0 maps to Free, 1 to Legacy and 2 to StepByStep; other numbers are cast without a check.
        set { Mode = (GameMode)value; Debug.Log("Mode set !"); }
    }

    public bool DisplayNotes
    {
        get { return displayNotes; }
        set { displayNotes = value; }
    }

    /// <summary>
    /// The serialized value from the Inspector, not this 60, is what the property returns when one
    /// is set.
    /// </summary>
    [SerializeField] int beatsPerMinute = 60;

    public int BeatsPerMinute
    {
        get { return beatsPerMinute; }
        set { beatsPerMinute = value; }
    }

    [SerializeField] int nbrMaxNotes = 40;
    [SerializeField] float distance = 0.5f;
    [SerializeField] float height = 1;
    [SerializeField] float spaceBetweenNotes = 0.2f;
    [SerializeField] float verticalSize = 0.4f;
    [SerializeField] int sizeNotes = 100;

    public float Distance
    {
        get { return distance; }
        set { distance = value; }
    }

    public float Height
    {
        get { return height; }
        set { height = value; }
    }

    public int PianoSize
    {
        // Always returns the constant 100; it has no setter and nothing in the Inspector changes
        // it.
        get { return pianoSize; }
    }

    public float SpaceBetweenNotes
    {
        get { return spaceBetweenNotes; }
        set { spaceBetweenNotes = value; }
    }

    public float VerticalSize
    {
        get { return verticalSize; }
        set { verticalSize = value; }
    }

    [SerializeField] int offsetAngle;
    [SerializeField] bool solidColor;
    [SerializeField] bool advancedSettings;
    [SerializeField] int curvatureAngle;
    [SerializeField] int trackerLength = 75;
    [SerializeField] int trackerTilt;
    [SerializeField] bool limitedDuration;
    [SerializeField] int sessionDuration = 300;

    public int OffsetAngle
    {
        get { return offsetAngle; }
        set { offsetAngle = value; }
    }

    public int CurvatureAngle
    {
        get { return curvatureAngle; }
        set { curvatureAngle = value; }
    }

    public int TrackerLength
    {
        get { return trackerLength; }
        set { trackerLength = value; }
    }

    public int TrackerTilt
    {
        get { return trackerTilt; }
        set { trackerTilt = value; }
    }

    public bool PauseBetweenSongs
    {
        get { return pauseBetweenSongs; }
        set { pauseBetweenSongs = value; }
    }

    public int NbrMaxNotes
    {
        get { return nbrMaxNotes; }
        set { nbrMaxNotes = value; }
    }

    public int SizeNotes
    {
        get { return sizeNotes; }
        // Each change is also written to the log with the new value.
        set { sizeNotes = value; Debug.Log("Note size edited to : " + value); }
    }

    public bool AdvancedSettings
    {
        get { return advancedSettings; }
        set { advancedSettings = value; }
    }

    public bool SolidColor
    {
        get { return solidColor; }
        set { solidColor = value; }
    }

    public bool LimitedDuration
    {
        get { return limitedDuration; }
        set { limitedDuration = value; }
    }

    public int SessionDuration
    {
        get { return sessionDuration; }
        set { sessionDuration = value; }
    }
}
