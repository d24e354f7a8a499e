/*
 * Builds and drives one playable piano key: a procedurally generated key mesh, a trigger collider,
 * a pitched sample and a press animation. Start builds the mesh and colliders unless the piano is
 * only being copied. A hit arrives through OnControllerHit, which filters it, informs AppManager,
 * then calls PlaySound. PlaySound retunes the shared AudioSource from the key's and the sample's
 * note and octave, plays the clip, and starts the press animation. The animation colours the key,
 * tilts it down and back around its far end, then restores its base colour. The animatingKey flag
 * queues overlapping presses so that each one starts from the resting pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.XR;
using Valve.VR;

public class PianoNote : MonoBehaviour
{
    public enum Instrument
    {
        Piano
    }

    [SerializeField] private Melody.Note keyNote;
    [SerializeField] private Melody.Octave keyOctave;
    [SerializeField] private AudioClip sound;

    /// <summary>
    /// Pitch the sample in sound was recorded at; CalculatePitchForNote compares it with
    /// keyNote/keyOctave so one clip can serve every key.
    /// </summary>
    [SerializeField] private Melody.Note soundNote;
    [SerializeField] private Melody.Octave soundOctave;

    [SerializeField] private AudioSource source;
    [SerializeField] private MeshFilter mesh;
    [SerializeField] private MeshRenderer render;
    [SerializeField] private Transform meshContainer;
    [SerializeField] private ParticleSystem ps;
    [SerializeField] private float keyVolume = 1f;
    [SerializeField] private Color keyColor = Color.white;

    private UnityEngine.UI.Image indicator;
    private BoxCollider coll;
    private float lastTimePressed = 0;
    /// <summary>
    /// True while AnimateKeyCoroutine owns meshContainer's rotation; later coroutines wait on it so
    /// their rotations never overlap.
    /// </summary>
    private bool animatingKey;
    /// <summary>
    /// Creation time, used by OnControllerHit to ignore hits during the first 1.5 s after the key
    /// appears.
    /// </summary>
    private float timeCreated;
    private Vector3 positionWithoutCurvature;
    public Melody.Note KeyNote { get => keyNote; set => keyNote = value; }
    public Melody.Octave KeyOctave { get => keyOctave; set => keyOctave = value; }
    public BoxCollider Coll { get => coll; set => coll = value; }
    public MeshRenderer Render { get => render; set => render = value; }
    public Vector3 PositionWithoutCurvature { get => positionWithoutCurvature; set => positionWithoutCurvature = value; }
    public Color KeyColor { get => keyColor; set => keyColor = value; }
    public UnityEngine.UI.Image Indicator { get => indicator; set => indicator = value; }

    private Melody.Note[] testMusic = { Melody.Note.Sol, Melody.Note.Sol, Melody.Note.Sol, Melody.Note.La, Melody.Note.Si, Melody.Note.La, Melody.Note.Sol, Melody.Note.Si, Melody.Note.La, Melody.Note.La, Melody.Note.Sol };

    private void Start()
    {
        timeCreated = Time.time;
        // A key built while the piano is being copied gets no mesh or collider of its own.
        if (PianoManager.IsCopyingPiano)
        {
            return;
        }

        CreateKeyMesh();
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
    }

    public void PlaySound(float duration, bool preview)
    {
        ApplyParametersToSound();
    
        // PlayOneShot uses the volume and pitch that ApplyParametersToSound has just written to
        // the source.
        source.PlayOneShot(sound);

        AnimateKey(duration, preview);
    }

    private void ApplyParametersToSound()
    {
        source.clip = sound;
        source.volume = keyVolume;
        source.pitch = CalculatePitchForNote();
    }

    /// <summary>
    /// Gives the playback speed ratio: a key one octave above the sample's note gets twice the
    /// frequency, so the result is 2.0.
    /// </summary>
    public float CalculatePitchForNote()
    {
        float soundFrequency = CalculateFrequencyNote(soundOctave, soundNote);
        float targetFrequency = CalculateFrequencyNote(KeyOctave, KeyNote);
        return targetFrequency / soundFrequency;
    }

    /// <summary>
    /// With 55 Hz as the base, octave value 3 and note value 9 give 55 * 2^(3 + 0/12) = 440 Hz, and
    /// each note step adds a semitone factor of 2^(1/12).
    /// </summary>
    public float CalculateFrequencyNote(Melody.Octave oc, Melody.Note n)
    {
        //On utilise la formule suivante : Fn = 55 * 2^((keyOct + (keyN - 9)/12
        //Issu de ces articles : https://muzique.com/intro/write2.htm
        //https://en.wikipedia.org/wiki/Piano_key_frequencies

        return 55f * Mathf.Pow(2, (int)oc + ((int)n - 9) / 12f);
    }

    public void ColorKeyBlackOrWhite(bool immediate = false)
    {
        // The immediate flag sets a zero tween time so the colour jumps at once. Glossiness is
        // written back because the hit and preview colours do not touch it.
        Render.material.DOColor(keyColor, immediate ? 0f : 0.15f);
        Render.material.SetFloat("_Glossiness", 0.4f);
    }

    public void ColorKeyHit()
    {
        Render.material.DOColor(AppManager.Instance.ColorGood + new Color(0,4,0,1), 0.15f);
    }

    public void ColorKeyPreview()
    {
        Render.material.DOColor(AppManager.Instance.ColorPreview + new Color(0, 0, 4, 1), 0.15f);
    }

    public void ColorKeyFail()
    {
        Render.material.DOColor(AppManager.Instance.ColorFail + new Color(4, 0, 0, 0), 0.15f);
    }
    public void AnimateKey(float duration, bool preview)
    {
        // Each call starts its own coroutine, so presses that arrive while a press is animating
        // are queued rather than dropped.
        StartCoroutine(AnimateKeyCoroutine(duration, preview));
    }

    private IEnumerator AnimateKeyCoroutine(float duration, bool preview)
    {
        // Polls once per frame until the running press finishes, so the key always tilts from its
        // rest angle.
        while (animatingKey)
        {
            yield return new WaitForEndOfFrame();
        }

        animatingKey = true;

        // Preview presses get the preview colour. Real presses only get the hit colour in free
        // mode or when no song is playing; otherwise the existing colour is kept.
        if (preview)
        {
            ColorKeyPreview();
        }
        else if (Variables.Instance.Mode == Variables.GameMode.Free || !AppManager.Instance.IsPlaying)
        {
            ColorKeyHit();
        }
        float targetAngle = -10f;
        var time = Melody.BeatsToSeconds(0.035f);
        var nbrFrames = 10;
        // Hold time is the press length minus four tilt durations, and the hold below uses only
        // this value divided by 2.5. For example, if a beat lasts 1 s, a 0.55-beat press gives
        // 0.55 - 0.14 = 0.41 s of hold time, which becomes 0.164 s.
        var waitingTime = Melody.BeatsToSeconds(duration) - 4 * time;
        // Pivot lies one key depth along forward, at the far face of the mesh built in
        // CreateKeyMesh, so the near end of the key dips.
        Vector3 rotationPoint = meshContainer.position + PianoManager.Instance.FixedKeySize * (Variables.Instance.SizeNotes/100f) * meshContainer.forward;
        // Ten steps of -1° spread over the 0.035-beat tilt time. The return loop applies the same
        // steps with the opposite sign, so the net rotation is zero.
        for (int i = 0; i < nbrFrames; i++)
        {
            meshContainer.RotateAround(rotationPoint, meshContainer.right, targetAngle / nbrFrames);
            yield return new WaitForSeconds(time / nbrFrames);
        }
        yield return new WaitForSeconds(waitingTime / 2.5f);
        for (int i = 0; i < nbrFrames; i++)
        {
            meshContainer.RotateAround(rotationPoint, meshContainer.right, -targetAngle / nbrFrames);
            yield return new WaitForSeconds(time / nbrFrames);
        }

        ColorKeyBlackOrWhite();
        animatingKey = false;
    }

    public void SetIndicatorTransparency(float transparency = 0.35f)
    {
        // Completes any running fade first, so the new fade starts from that fade's final alpha
        // instead of competing with it.
        Indicator.DOKill(true);
        Indicator.DOFade(transparency, 0.25f);
    }

    public void OnControllerHit(Collider other)
    {
        float cooldown = 0.3f;
        // A hit only counts after the 1.5 s start-up window, at least 0.3 s after the last
        // accepted hit, and from a collider whose name contains "Stick".
        if ((Time.time - timeCreated > 1.5f) && Time.time - lastTimePressed > cooldown && other.name.Contains("Stick"))
        {
            lastTimePressed = Time.time;
            AppManager.Instance.OnNoteHitByPlayer(this);
            PlaySound(0.55f, false);

            //Vibrer le baton de la VR
            var vrStick = other.transform.parent.parent.parent.GetComponent<Valve.VR.SteamVR_Behaviour_Pose>();
            // The pose component is looked up three parents above the stick's collider; if it is
            // not there, the hit still plays but nothing vibrates.
            if (vrStick != null)
            {
                Vibrate(vrStick.inputSource, 0.75f, 0.2f, 0f);
            }
        }
    }

    /// <summary>
    /// Builds a box-like key whose far face is wider and taller than its near face, creates its
    /// trigger collider, and hides the renderer.
    /// </summary>
    private void CreateKeyMesh()
    {
        // Key size in centimetres is capped by 150, by the play distance, and by the piano's real
        // size. For example, a distance of 0.8 with a larger piano gives 80, so the x width is
        // 0.15 * 0.8 * 1.6 = 0.192.
        float keySize = Mathf.Min(Mathf.Min(150, Variables.Instance.Distance * 100), PianoManager.Instance.RealPianoSize());
        var idealKeySize = new Vector3(0.15f, 0.035f, 0.28f) * keySize / 100f * 1.6f;
        // Depth is replaced by the shared fixed key size scaled by the notes-size percentage, so
        // every key has the same depth.
        idealKeySize = idealKeySize.WithZ(PianoManager.Instance.FixedKeySize * (Variables.Instance.SizeNotes / 100f));
        Vector3[] vertices = new Vector3[8];

        float keyWidth = idealKeySize.x / 2;
        float keyHeight = idealKeySize.y / 2;
        float height = 1f;
        // The far face is scaled by (1 + depth) / 1, as if projected from a point 1 unit in front
        // of the near face. A depth of 0.5 makes the far face 1.5 times the near face's width and
        // height.
        float lengthKey = height + idealKeySize.z;
        float ccWidth = lengthKey * keyWidth / height;
        float ccHeight = lengthKey * keyHeight / height;

        vertices[0] = new Vector3(-ccWidth, -ccHeight, idealKeySize.z);
        vertices[1] = new Vector3(-keyWidth, -idealKeySize.y / 2, 0);
        vertices[2] = new Vector3(+keyWidth, -idealKeySize.y / 2, 0);
        vertices[3] = new Vector3(+ccWidth, -ccHeight, idealKeySize.z);

        vertices[4] = new Vector3(-ccWidth, +ccHeight, idealKeySize.z);
        vertices[5] = new Vector3(-keyWidth, +idealKeySize.y / 2, 0);
        vertices[6] = new Vector3(+keyWidth, +idealKeySize.y / 2, 0);
        vertices[7] = new Vector3(+ccWidth, +ccHeight, idealKeySize.z);


        // Indices 0–3 are the bottom corners and 4–7 the top corners; corners 1, 2, 5 and 6 lie on
        // the near face at z = 0.
        int[] triangles = new int[36] {
            0, 1, 2, 2, 3, 0, // face front
			4, 6, 5, 6, 4, 7, // face top
			1, 6, 2, 6, 1, 5, // face left
			0, 3, 7, 7, 4, 0, // face right
			0, 5, 1, 5, 0, 4, // face bottom
			2, 7, 3, 7, 2, 6, // face back
		};

        mesh.mesh = new Mesh
        {
            vertices = vertices,
            triangles = triangles
        };

        // Normals must be recalculated because the mesh is given only vertices and triangles.
        mesh.mesh.RecalculateNormals();

        // A temporary collider supplies a default size. Its width is narrowed to 75% and the size
        // is copied to the key's own collider before the temporary collider is destroyed.
        BoxCollider baseCollider = meshContainer.gameObject.AddComponent<BoxCollider>();

        baseCollider.isTrigger = true;
        baseCollider.size = new Vector3(baseCollider.size.x * 0.75f, baseCollider.size.y, baseCollider.size.z);

        Coll = gameObject.AddComponent<BoxCollider>();
        Coll.isTrigger = baseCollider.isTrigger;
        Coll.size = baseCollider.size;
        // Shifts the collider by half its depth so it spans z from 0 to its depth, in front of the
        // key's origin.
        Coll.center = Coll.center.WithZ(Coll.size.z / 2f);

        Destroy(baseCollider);
       

        render.enabled = false;
        // Without an AppManager the key belongs to a preview scene and is moved to the
        // PianoPreview layer.
        if(AppManager.Instance == null)
        {
            gameObject.layer = LayerMask.NameToLayer("PianoPreview");
        }
    }
    /// <summary>
    /// Maps a SteamVR hand to the matching XR input device; any source other than the left or right
    /// hand throws KeyNotFoundException.
    /// </summary>
    private void Vibrate(SteamVR_Input_Sources source, float amplitude = 0.5f, float duration = 0.1f, float delay = 0f)
    {
        InputDevice? device;
        if (source == SteamVR_Input_Sources.LeftHand)
        {
            device = InputDevices.GetDeviceAtXRNode(XRNode.LeftHand);
        }
        else if (source == SteamVR_Input_Sources.RightHand)
        {
            device = InputDevices.GetDeviceAtXRNode(XRNode.RightHand);
        }
        else
        {
            throw new System.Collections.Generic.KeyNotFoundException();
        }

        StartCoroutine(Vibrate_Coroutine(device.Value, amplitude, duration, delay));
    }

    /// <summary>
    /// Sends a haptic impulse on channel 0 every frame until the duration has passed, measured from
    /// the end of the delay.
    /// </summary>
    private IEnumerator Vibrate_Coroutine(InputDevice device, float amplitude, float duration, float delay)
    {
        yield return new WaitForSeconds(delay); //Doesn't catch up on lost delay
        var startTime = UnityEngine.Time.timeSinceLevelLoad;
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            device.SendHapticImpulse(0, amplitude);
            elapsedTime = UnityEngine.Time.timeSinceLevelLoad - startTime;

            yield return null;
        }

        yield break;
    }
}
