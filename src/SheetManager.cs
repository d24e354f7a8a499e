/*
 * Lays out and scrolls the curved sheet of upcoming notes above the piano and shows score popups.
 * CreateSheetNotes resizes the sheet, clears old notes, then places one SheetNote per non-silent
 * melody element, stacked upward by beat and aligned with its key. During play,
 * UpdateSheetNotesPosition moves the note container down as beats pass and stores CurrentBeat,
 * which each SheetNote reads to colour itself. UpdateSheetNoteLate, FinishNote and DisplayScore
 * find notes by their order in listSheetNotes, which counts only placed notes, not silences. The
 * static Instance is set only when the piano is not being copied.
 */
using CurvedUI;
using Sirenix.OdinInspector;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using static Melody;

public class SheetManager : MonoBehaviour
{
    public static SheetManager Instance;
    [SerializeField] private float currentBeat = 0f;

    [SerializeField] Transform sheetCanv;
    [SerializeField] Transform background;

    [SerializeField] Transform sheetNotes;
    [SerializeField] Transform sheetNotesScores;
    [SerializeField] Transform bottom;

    [SerializeField] Transform sheetScore;
    [SerializeField] Text textScore;
    [SerializeField] Text textScoreLabel;

    [SerializeField] GameObject NotDisplayed;

    [SerializeField] List<Image> notesScore = new List<Image>();
    [SerializeField] CurvedUISettings curvedUI;
    [SerializeField] GameObject sheetNotePrefab;
    [SerializeField] GameObject sheetNoteScorePrefab;

    public float CurrentBeat { get => currentBeat; set => currentBeat = value; }
    public Transform SheetCanv { get => sheetCanv; set => sheetCanv = value; }
    public Transform SheetNotes { get => sheetNotes; set => sheetNotes = value; }
    public Transform SheetNotesScores { get => sheetNotesScores; set => sheetNotesScores = value; }

    /// <summary>
    /// World height of one beat on the sheet. Note placement and scrolling must use the same value
    /// so notes reach the keys on their beat.
    /// </summary>
    [SerializeField] private float heightPerBeat = 0.15f;
    private float offsetFirstNote = -0.0025f;
    /// <summary>
    /// One entry per non-silent element that has a SheetNote component, in melody order; its
    /// indices are the ones the update methods expect.
    /// </summary>
    private List<SheetNote> listSheetNotes = new List<SheetNote>();
    private void Awake()
    {
        if (PianoManager.IsCopyingPiano)
        {
            return;
        }

        Instance = this;
    }
    private void OnDestroy()
    {
        if (PianoManager.IsCopyingPiano)
        {
            return;
        }

        // Clears Instance only if it still points here, so a newer manager is not cleared.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Score panels are shown only while a song is playing.
        var isPlaying = AppManager.Instance != null && AppManager.Instance.IsPlaying;
        sheetScore.gameObject.SetActive(isPlaying);
        sheetNotesScores.gameObject.SetActive(isPlaying);
    }

    private void FixedUpdate()
    {
    }

    /// <summary>
    /// Resize the whole sheet to make it stay in the current space
    /// </summary>
    public void ResizeSheet()
    {
        // Effective piano width: with a real size of 100 and 8 keys this is 1.25. Every size below
        // scales from it.
        float currentPianoSize = PianoManager.Instance.RealPianoSize() / 100f * 1.25f * PianoManager.Instance.PianoNotes.Count / 8f;
        // With that width and a vertical size of 0.4, canvasSize is 680 and scoreResize is 680 /
        // 544 / 1 = 1.25.
        float canvasSize = (1700f * Variables.Instance.VerticalSize) / currentPianoSize * 1.25f;
        float scoreResize = canvasSize / 544f / (Variables.Instance.VerticalSize / 0.4f);

        transform.localScale = new Vector3(200f / 100f * currentPianoSize, 200f / 100f * currentPianoSize, 200f / 100f * currentPianoSize);
        transform.localPosition = transform.localPosition.WithY(Variables.Instance.VerticalSize);
        SheetCanv.GetComponent<RectTransform>().sizeDelta = new Vector2(8000f, 4096f / (currentPianoSize * 2f));
        background.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, canvasSize);
        sheetScore.GetComponent<RectTransform>().sizeDelta = new Vector2(750f * scoreResize, 150f * scoreResize);
        // At a 90° curvature the factor is 2. The background's height is halved and its Y scale
        // doubled, so its on-screen height is unchanged while it follows the curve.
        float concaveFactor = 180f / Variables.Instance.CurvatureAngle;
        background.GetComponent<RectTransform>().sizeDelta /= concaveFactor;
        background.localScale = background.localScale.WithY(concaveFactor);
        bottom.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 50f * scoreResize / concaveFactor);

        textScore.fontSize = (int)(90f * scoreResize);
        sheetScore.localPosition = sheetScore.localPosition.WithY(400f * scoreResize);

        foreach (Image score in notesScore)
        {
            score.transform.localScale = new Vector3(scoreResize * 1.5f, scoreResize * 1.5f, 1f);
            score.transform.localPosition = score.transform.localPosition.WithY(-220f * scoreResize);
        }
    }

    public void CreateSheetNotes(List<MelodyElement> musicalScore)
    {
        // Resizing runs first because the note scale below reads the canvas height it sets.
        ResizeSheet();
        CleanSheetNotes();
        var sheetCanvRect = SheetCanv.GetComponent<RectTransform>();

        float beat = 0f;
        float noteSize = 0.1f;
        float pianoSize = PianoManager.Instance.RealPianoSize();
        if (pianoSize < 25)
        {
            // Pianos narrower than 25 shrink the note sprites in proportion, e.g. 20 gives 0.08
            // instead of 0.1.
            noteSize *= pianoSize / 25f;
        }
        foreach (MelodyElement me in musicalScore)
        {
            // Silences create no note but still advance beat, leaving a gap on the sheet.
            if (me.ElementNote != Note.Silence)
            {
                var newSheetNote = Instantiate(sheetNotePrefab);
                // Relies on the prefab's child order: 0 and 1 are sprites, 2 is the border image
                // and 3 is the fill image. Each is stretched in height by the note's duration.
                var ss_b = newSheetNote.transform.GetChild(1).GetComponent<SpriteRenderer>();
                var ss = newSheetNote.transform.GetChild(0).GetComponent<SpriteRenderer>();
                var img = newSheetNote.transform.GetChild(3).GetComponent<Image>();
                var imgB = newSheetNote.transform.GetChild(2).GetComponent<Image>();
                newSheetNote.transform.SetParent(SheetNotes);

                var mult = (sheetCanvRect.sizeDelta.y / 600f) / 2f;
                newSheetNote.transform.localScale = new Vector3(5 * mult, 5 * mult, 5 * mult);
                ss_b.transform.localScale = new Vector3(noteSize, noteSize, 1f);
                ss_b.size = new Vector2(1f, 1f * me.ElementDuration);
                ss.transform.localScale = new Vector3(noteSize, noteSize, 1f);
                ss.size = new Vector2(1.1f, 1.1f * me.ElementDuration);
                img.transform.localScale = new Vector3(noteSize, noteSize, 1f);
                img.rectTransform.sizeDelta = new Vector2(256f, 256f * me.ElementDuration);
                imgB.transform.localScale = new Vector3(noteSize, noteSize, 1f);
                imgB.rectTransform.sizeDelta = new Vector2(286f, 256f * me.ElementDuration + 30f);

                PianoNote keyToGoTo = PianoManager.Instance.GetPianoNote(me.ElementNote, me.ElementOctave);

                // Places the note's bottom edge at its start beat: the height from the image's
                // world corners is halved and added to the beat's height.
                var yPos = transform.position.y + beat * heightPerBeat;
                var corners = new Vector3[4];
                img.rectTransform.GetWorldCorners(corners);
                var height = corners[1].y - corners[0].y;
                yPos += height / 2f;
                if (!Variables.Instance.DisplayNotes)
                {
                    var xPos = transform.position.x;
                    var zPos = 0f;
                    newSheetNote.transform.position = new Vector3(xPos, yPos, zPos);
                    newSheetNote.transform.localPosition = newSheetNote.transform.localPosition.WithZ(0);
                }
                else
                {
                    // Starts just behind the key at sheet height and casts along the key's forward
                    // onto the curved canvas to find the note's column.
                    Vector3 projectOn = new Vector3(keyToGoTo.transform.position.x, transform.position.y, keyToGoTo.transform.position.z);
                    var dir = keyToGoTo.transform.forward;
                    projectOn -= keyToGoTo.transform.forward / 10f;
                    var ray = new Ray(projectOn, dir * 5f);

                    if (curvedUI.RaycastToCanvasSpace(ray, out Vector2 res))
                    {
                        // The canvas-space hit becomes the local position, then the world height
                        // is restored because that assignment overwrote it.
                        newSheetNote.transform.localPosition = res;
                        newSheetNote.transform.position = newSheetNote.transform.position.WithY(yPos);
                    }
                    curvedUI.AddEffectToChildren();
                }

                var ssScript = newSheetNote.GetComponent<SheetNote>();
                if (ssScript != null)
                {
                    ssScript.BeatInSong = beat;
                    ssScript.Note = keyToGoTo;
                    listSheetNotes.Add(ssScript);
                }
            }

            // Beats accumulate through every element, silences included, so each note's BeatInSong
            // is the sum of all earlier durations.
            beat += me.ElementDuration;
        }
    }

    /// <summary>
    /// Clean all the notes currently on the sheet
    /// </summary>
    public void CleanSheetNotes()
    {
        SheetNotes.transform.localPosition = SheetNotes.transform.localPosition.WithY(0f);
        // The list is emptied at once, while Destroy removes the children only at the end of the
        // frame.
        listSheetNotes.Clear();
        foreach (Transform child in SheetNotes.transform)
        {
            Destroy(child.gameObject);
        }

        CurrentBeat = 0f;
    }

    /// <summary>
    /// Move the sheet so that it moves with the song
    /// </summary>
    /// <param name="beats"></param>
    public void UpdateSheetNotesPosition(float beats)
    {
        // The container drops by heightPerBeat per beat played; at 0.15 per beat, 4 beats move it
        // 0.6 below the canvas.
        var toGoTo = SheetCanv.transform.position.y + (- beats * heightPerBeat);
        SheetNotes.transform.position = SheetNotes.transform.position.WithY(toGoTo);
        CurrentBeat = beats;
    }
    public void UpdateSheetNoteLate(int index, float lateBeats)
    {
        // Index counts only placed notes, as in listSheetNotes, not melody elements.
        listSheetNotes[index].LateBeats = lateBeats;
    }
    public void FinishNote(int index, bool fail = false)
    {
        listSheetNotes[index].Finish(fail);
    }
    public void DisplayScore(int index, int score)
    {
        var scoreObject = Instantiate(sheetNoteScorePrefab);
        scoreObject.transform.SetParent(SheetNotesScores);
        var pianoNote = listSheetNotes[index].Note;
        // The popup appears above the key at a height tied to the vertical size, 0.1 in front of
        // it, facing the key's direction.
        scoreObject.transform.position = pianoNote.transform.position + new Vector3(0f, Variables.Instance.VerticalSize / 1.25f, 0f) + (pianoNote.transform.forward) * 0.1f;
        scoreObject.transform.forward = pianoNote.transform.forward;
        scoreObject.GetComponent<Canvas>().overrideSorting = true;
        var txt = scoreObject.GetComponent<Text>();
        if (txt != null)
        {
            // Formats three digits, so 7 shows as "+007". The popup is only destroyed after 2 s
            // when it carries a Text.
            txt.text = "+" + score.ToString("000");
            Destroy(scoreObject, 2f);
        }
    }
}
