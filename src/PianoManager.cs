/*
 * Builds a curved on-screen keyboard with one key per semitone across the current melody's range,
 * and plays melodies by sounding keys and lighting their sheet indicators. Start and GeneratePiano
 * lead to GeneratePianoCoroutine, which runs one rebuild at a time. It shows a stripped copy of
 * the old keyboard and hides the real one. It then clears the keyboard, loads the melody, lays the
 * keys out in a row, bends them onto an arc of CurvatureAngle degrees and adds an indicator for
 * each key. Between rebuilds, FixedUpdate keeps moving the keyboard to the height, distance and
 * angle set in Variables.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 168

public class PianoManager : MonoBehaviour
{
    public Melody PianoMelody
    {
        get
        {
            return pianoMelody;
        }

        set
        {
            pianoMelody = value;
        }
    }

    public Dictionary<string, PianoNote> PianoNotes
    {
        get
        {
            return pianoNotes;
        }

        set
        {
            pianoNotes = value;
        }
    }

    public float FixedKeySize
    {
        get
        {
            return fixedKeySize;
        }

        set
        {
            fixedKeySize = value;
        }
    }

    /// <summary>
    /// Set by the last non-copy manager to awaken, and cleared when that manager is destroyed.
    /// </summary>
    public static PianoManager Instance;
    /// <summary>
    /// True only while CopyPiano clones this object, so Awake, OnDestroy and Start do no work on
    /// the clone and it never replaces Instance.
    /// </summary>
    public static bool IsCopyingPiano;
    [SerializeField]
    private Transform notesContainer;
    [SerializeField]
    private CurvedUI.CurvedUISettings curvedUI;
    [SerializeField]
    private MeshCollider curvedCollider;
    [SerializeField]
    private GameObject pianoNotePrefab;
    [SerializeField]
    private Vector3 center;
    [SerializeField]
    private Transform sheetIndicators;
    [SerializeField]
    private GameObject prefabIndicator;
    private Melody pianoMelody = new Melody();
    [SerializeField]
    private Gradient rainbowGradient = new Gradient();
    [SerializeField]
    private Color solidColor = Color.white;
    [SerializeField]
    private float fixedKeySize = 0.2f;
    private float speed = 1f;
    /// <summary>
    /// Keys are indexed by note and octave names joined by a space, such as "Sol Octave_4".
    /// GenerateNote and GetPianoNote must build the key the same way.
    /// </summary>
    private Dictionary<string, PianoNote> pianoNotes = new Dictionary<string, PianoNote>();
    private float intervalNotesHorizontal = 0.55f;
    private float intervalNotesVertical = 0.4f;
    /// <summary>
    /// Index of the next key to create. It sets that key's x offset and colour, and CleanPiano
    /// resets it.
    /// </summary>
    private int nbrNotes;
    /// <summary>
    /// Number of keys in the current range. Colour and spacing both divide by it.
    /// </summary>
    private int nbrTotalNotes;
    private Vector3 initialPos;
    /// <summary>
    /// Keeps rebuilds from overlapping, and pauses RepositionPiano in FixedUpdate while the layout
    /// works in a fixed pose.
    /// </summary>
    private bool IsGeneratingPiano;
    private Coroutine generateCoroutine;
    private Coroutine waitGenerateCoroutine;
    private GameObject copyPiano;

    private void Awake()
    {
        if (IsCopyingPiano)
        {
            return;
        }
        Instance = this;
    }

    private void OnDestroy()
    {
        if (IsCopyingPiano)
        {
            return;
        }
        // Only the current Instance clears the static reference, so destroying an older manager
        // leaves a newer one registered.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Copies skip generation. The real keyboard records its start position and queues its
        // first rebuild.
        if (IsCopyingPiano)
        {
            return;
        }
        initialPos = transform.position;
        GeneratePiano();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Fetches the collider from the CurvedUI object if none is assigned. Repositioning on every
    /// physics step lets changes to Height, Distance or OffsetAngle take effect without a rebuild.
    /// It is switched off during a rebuild so the layout keeps a fixed pose.
    /// </summary>
    private void FixedUpdate()
    {
        if (curvedCollider == null)
        {
            curvedCollider = curvedUI.GetComponent<MeshCollider>();
        }
        if (!IsGeneratingPiano)
        {
            RepositionPiano();
        }
    }

    private void RepositionPiano()
    {
        // Places the keyboard Distance ahead and Height up in local space, then swings it about
        // the world vertical axis through center by OffsetAngle degrees. Resetting the rotation to
        // identity first keeps the swings from adding up.
        transform.localPosition = new Vector3(0f, Variables.Instance.Height, Variables.Instance.Distance);
        transform.localRotation = Quaternion.identity;
        transform.RotateAround(center, Vector3.up, Variables.Instance.OffsetAngle);
    }

    /// <summary>
    /// Disables canvases and renderers rather than deactivating objects, so components keep
    /// running. Only active children are found here, while ShowAll also reaches inactive ones.
    /// </summary>
    private void HideAll()
    {
        List<Canvas> cs = new List<Canvas>(GetComponentsInChildren<Canvas>());
        List<MeshRenderer> mr = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
        foreach (Canvas c in cs)
        {
            c.enabled = false;
        }
        foreach (MeshRenderer m in mr)
        {
            m.enabled = false;
        }
    }

    private void ShowAll()
    {
        List<Canvas> cs = new List<Canvas>(GetComponentsInChildren<Canvas>(true));
        List<MeshRenderer> mr = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>(true));
        foreach (Canvas c in cs)
        {
            c.enabled = true;
        }
        foreach (MeshRenderer m in mr)
        {
            m.enabled = true;
        }
    }


    /// <summary>
    /// Stopping the previous waiting coroutine merges repeated calls into one pending rebuild. A
    /// rebuild that is already running is not stopped; the new one starts after it ends.
    /// </summary>
    public void GeneratePiano()
    {
        if (waitGenerateCoroutine != null)
        {
            StopCoroutine(waitGenerateCoroutine);
        }
        waitGenerateCoroutine = StartCoroutine(WaitGeneratePiano());
    }

    private IEnumerator WaitGeneratePiano ()
    {
        while (IsGeneratingPiano)
        {
            yield return new WaitForEndOfFrame();
        }
        generateCoroutine = StartCoroutine(GeneratePianoCoroutine());
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, but the dictionary and counters are reset now,
    /// so new keys start at index 0 with an empty lookup.
    /// </summary>
    private void CleanPiano()
    {
        PianoMelody.MusicalScore.Clear();
        foreach (PianoNote p in PianoNotes.Values)
        {
            Destroy(p.gameObject);
        }
        foreach (Transform t in sheetIndicators)
        {
            Destroy(t.gameObject);
        }
        PianoNotes.Clear();
        nbrNotes = 0;
        nbrTotalNotes = 0;
    }

    private IEnumerator GeneratePianoCoroutine()
    {
        while (IsGeneratingPiano)
        {
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("GENERATE PIANO");
        IsGeneratingPiano = true;

        // Everything is shown before copying so that the copy's renderers start enabled; only then
        // is the real keyboard hidden. The two frame waits let this swap render before the real
        // keyboard is moved.
        ShowAll();
        CopyPiano(); // copies the piano to create a dummy that is not in the view
        HideAll(); // hides the original piano
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        transform.localPosition = new Vector3(0f, 0f, Variables.Instance.Distance); // we have to do this for the distance modifier to not be off. 
        transform.localRotation = Quaternion.identity;
        CleanPiano();
        // Loads the melody named by Variables.Instance.Music from the Melodies folder, then lays
        // the keys out in a straight row.
        PianoMelody.LoadMelodyFromFile("Melodies/" + Variables.Instance.Music.ToString());
        GeneratePianoNotes();
        SheetManager.Instance.ResizeSheet();
        SheetManager.Instance.CleanSheetNotes();
        // DefaultIfEmpty makes both bounds 0 when there are no keys, so Min and Max do not throw.
        // The width is the span of the straight row along world x.
        float minPos = pianoNotes.Values.Select(p => p.transform.position.x).DefaultIfEmpty().Min();
        float maxPos = pianoNotes.Values.Select(p => p.transform.position.x).DefaultIfEmpty().Max();
        float width = maxPos - minPos;
        // An angle of 0 becomes 1 because the bending below divides by angle / 2.
        int angle = Variables.Instance.CurvatureAngle;
        if (angle == 0)
        {
            angle = 1;
        }
        curvedUI.Angle = angle; // sometimes a frame too late ???
        yield return new WaitForEndOfFrame();
        float distance = Variables.Instance.Distance;
        Vector3 center = Vector3.zero;
        foreach (PianoNote p in PianoNotes.Values)
        {
            // Maps the row onto degrees: a key at half the width gets v = angle / 2, the centre of
            // the arc.
            float v = p.transform.localPosition.x / width * angle; // v is the angle associated with the vertex
                                                                   // we need to add some offset
            float offset = p.Coll.bounds.size.x / (distance * 0.018f);
            // Pulls keys toward the arc centre in proportion to how far they are from it. With
            // angle 60, a key at v = 60 loses the full offset, one at v = 0 gains it, and one at v
            // = 30 does not move.
            v -= offset * (v - angle / 2f) / (angle / 2f);

            float signedAngle = (v) * Mathf.Deg2Rad;
            // Subtracting angle / 2 centres the arc straight ahead. With angle 60, the final
            // angles run from -30 to +30 degrees, and 0 degrees puts a key at x 0 and z equal to
            // distance.
            float offsetAngle = (-angle / 2f) * Mathf.Deg2Rad;

            float newX = center.x + distance * Mathf.Sin(signedAngle + offsetAngle);
            float newY = p.transform.position.y;
            float newZ = center.z + distance * Mathf.Cos(signedAngle + offsetAngle);

            Vector3 v3 = new Vector3(newX, newY, newZ);
            p.transform.position = v3 + this.center;
            p.transform.forward = v3.WithY(0);

            // After facing along v3.WithY(0), each key is moved back against its facing by its
            // collider depth, or 1.1 times that depth when the generator is in the menu.
            p.transform.position += -p.transform.forward * p.Coll.bounds.size.z * (LorreNix.SolviraGenerator.Instance.IsMenu ? 1.1f : 1f);

            // Gives each key its own indicator under sheetIndicators, starting fully transparent.
            // PlayMelodyCoroutine and ResetIndicators change its alpha later.
            GameObject i = Instantiate(prefabIndicator);
            i.transform.SetParent(sheetIndicators);
            i.transform.localScale = Vector3.one;
            i.transform.localPosition = Vector3.zero;
            p.Indicator = i.GetComponent<Image>();
            p.Indicator.color = p.Indicator.color.WithA(0f);
        }
        // With the keys placed, this step applies the curved effect to the children, returns the
        // keyboard to its configured pose, removes the copy and shows the real keyboard. The flag
        // is cleared one frame later.
        curvedUI.AddEffectToChildren();
        RepositionPiano();
        DeleteCopyPiano();
        ShowAll();
        yield return new WaitForEndOfFrame();
        IsGeneratingPiano = false;
    }

    /// <summary>
    /// Copies the piano to hide it until it's generated.
    /// </summary>
    private void CopyPiano()
    {
        if (copyPiano != null)
        {
            DeleteCopyPiano();
        }
        // The flag is set before Instantiate because the clone's Awake runs during that call.
        // DestroyImmediate then removes the manager, sheet, key scripts and colliders right away,
        // leaving a copy that only displays, cannot be hit and never rebuilds.
        IsCopyingPiano = true;
        copyPiano = Instantiate(gameObject);
        copyPiano.transform.position = transform.position;
        copyPiano.transform.rotation = transform.rotation;
        DestroyImmediate(copyPiano.GetComponent<PianoManager>());
        DestroyImmediate(copyPiano.GetComponentInChildren<SheetManager>());
        foreach (PianoNote p in new List<PianoNote>(copyPiano.GetComponentsInChildren<PianoNote>(true)))
        {
            DestroyImmediate(p);
        }
        copyPiano.GetComponentInChildren<CurvedUI.CurvedUISettings>().BlocksRaycasts = false;
        foreach (Collider c in new List<Collider>(copyPiano.GetComponentsInChildren<Collider>(true)))
        {
            DestroyImmediate(c);
        }
        IsCopyingPiano = false;
    }

    private void DeleteCopyPiano()
    {
        if (copyPiano != null)
        {
            Destroy(copyPiano);
            copyPiano = null;
        }
    }

    /// <summary>
    /// Does nothing for an empty score. Otherwise it creates one key per semitone from the melody's
    /// lowest to its highest pitch, including pitches the melody never uses. A melody spanning La
    /// Octave_3 to Re Octave_4 yields six keys.
    /// </summary>
    public void GeneratePianoNotes()
    {
        if (PianoMelody.MusicalScore.Count == 0)
        {
            return;
        }
        Melody.Note minNote, maxNote;
        Melody.Octave minOctave, maxOctave;
        PianoMelody.CalculateMinMaxNotes(out minNote, out minOctave, out maxNote, out maxOctave);
        Debug.Log("MELODY NOTES BETWEEN " + minOctave + " " + minNote + " AND " + maxOctave + " " + maxNote);
        List<Melody.MelodyElement> notesList = PianoMelody.AllNotesInInterval(minNote, minOctave, maxNote, maxOctave);
        // Must be set before any key is made, since colour and spacing divide by it.
        nbrTotalNotes = notesList.Count;
        foreach (Melody.MelodyElement m in notesList)
        {
            GenerateNote(m.ElementNote, m.ElementOctave);
        }
    }

    private void GenerateNote(Melody.Note n, Melody.Octave o)
    {
        GameObject newNote = Instantiate(pianoNotePrefab);
        PianoNote npn = newNote.GetComponent<PianoNote>();
        npn.KeyNote = n;
        npn.KeyOctave = o;
        newNote.transform.parent = notesContainer;
        npn.KeyColor = GenerateRainbowColor(nbrNotes);
        // Keys sit in a row 0.55 * RealPianoSize() / 100 apart, so key 0 is at x 0 in the
        // container. The arc layout later replaces these positions.
        newNote.transform.localPosition = new Vector3(nbrNotes * intervalNotesHorizontal * RealPianoSize() / 100f, Variables.Instance.VerticalSize);
        npn.ColorKeyBlackOrWhite(true);
        PianoNotes[n.ToString() + " " + o.ToString()] = npn;
        nbrNotes++;
    }


    /// <summary>
    /// With the rainbow on, the key index divided by the total picks the gradient point. Key 12 of
    /// 24 takes 0.5, and the last key stays just below 1.
    /// </summary>
    private Color GenerateRainbowColor(int index)
    {
        if (!Variables.Instance.SolidColor)
        {
            float r = (float)index / (float)nbrTotalNotes;
            return rainbowGradient.Evaluate(r);
        }
        else
        {
            return solidColor;
        }
    }

    /// <summary>
    /// Returns null for Silence. Other pitches are looked up with the same "Note Octave" key that
    /// GenerateNote stores.
    /// </summary>
    public PianoNote GetPianoNote(Melody.Note n, Melody.Octave o)
    {
        if (n == Melody.Note.Silence)
        {
            return null;
        }
        string k = n.ToString() + " " + o.ToString();
        if (!PianoNotes.ContainsKey(k))
        {
            Debug.Log("Can't find piano note " + k);
        }
        return PianoNotes[k];
    }

    /// <summary>
    /// Calls ColorKeyBlackOrWhite(false) on every key, whereas GenerateNote calls it with true on
    /// each new key.
    /// </summary>
    public void ClearPianoNotes()
    {
        foreach (PianoNote pn in PianoNotes.Values)
        {
            pn.ColorKeyBlackOrWhite(false);
        }
    }

    // Param nbrNotes specifies the max number of notes to be played
    public void PlayMelody(List<Melody.MelodyElement> musicalScore, int nbrNotes = 0)
    {
        // Each call starts a separate coroutine that is not stored, so overlapping calls play at
        // the same time.
        StartCoroutine(PlayMelodyCoroutine(musicalScore, nbrNotes));
    }

    /// <summary>
    /// The parameter nbrNotes hides the field of the same name. After a 0.2 second lead-in, each
    /// note sets its indicator to 0.35, starts its sound, waits its duration at the current BPM,
    /// then dims its indicator again. Silences only wait. Only non-silence notes count toward the
    /// limit, and a limit of 0 or below plays everything.
    /// </summary>
    IEnumerator PlayMelodyCoroutine(List<Melody.MelodyElement> musicalScore, int nbrNotes)
    {
        int cpt = 0;
        yield return new WaitForSeconds(0.2f);
        foreach (Melody.MelodyElement m in musicalScore)
        {
            if (m.ElementNote != Melody.Note.Silence)
            {
                PianoNote pn = GetPianoNote(m.ElementNote, m.ElementOctave);

                pn.SetIndicatorTransparency(0.35f);
                pn.PlaySound(m.ElementDuration, true);
                if (nbrNotes > 0)
                {
                    // With a limit of 3, the loop ends right after starting the third note and
                    // before its wait. That note's indicator therefore stays at 0.35 until
                    // ResetIndicators runs.
                    if (++cpt >= nbrNotes)
                    {
                        break;
                    }
                }
                yield return new WaitForSeconds(Melody.BeatsToSeconds(m.ElementDuration));
                if (pn != null)
                {
                    pn.SetIndicatorTransparency(0f);
                }
            }
            else
            {
                yield return new WaitForSeconds(Melody.BeatsToSeconds(m.ElementDuration));
            }
        }
    }

    public float RealPianoSize()
    {
        // Scales the key spacing so the keyboard spans a share of the arc length Distance * angle,
        // divided among nbrTotalNotes keys. A total of zero gives infinity. An angle of zero counts
        // as 1, as in the layout, so the keys still stand apart.
        return Variables.Instance.PianoSize * 12f / nbrTotalNotes / 1.165f * Variables.Instance.Distance * (Mathf.Max(1, Variables.Instance.CurvatureAngle) / 180f) / 2f;
    }

    /// <summary>
    /// Sets the alpha of every indicator to 0
    /// </summary>
    public void ResetIndicators()
    {
        foreach (PianoNote p in PianoNotes.Values)
        {
            p.SetIndicatorTransparency(0);
        }
    }
}
