/*
 * Animates one note on the scrolling sheet: it fades in, recolours itself by how far it is from
 * the current beat, and plays a hit or miss animation when finished. Colour depends on
 * SheetManager.Instance.CurrentBeat and on LateBeats set by the manager. Finish can be called many
 * times but animates and destroys the note only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using static Melody;

public class SheetNote : MonoBehaviour
{
    [SerializeField] Image img;
    [SerializeField] Image imgBorder;
    [SerializeField] private float beatInSong;
    private PianoNote note;

    public float BeatInSong { get => beatInSong; set => beatInSong = value; }
    public float LateBeats { get => lateBeats; set => lateBeats = value; }
    public Image Img { get => img; set => img = value; }
    public Image ImgBorder { get => imgBorder; set => imgBorder = value; }

    public PianoNote Note { get => note; set => note = value; }

    private bool finished = false;
    private bool highlighted = false;
    private float initTime = 0f;
    private float lateBeats = 0f;
    private Color initialColor;

    // Start is called before the first frame update
    void Start()
    {
        SetColor();
        // Keeps the colour SetColor chose, then tweens alpha up to it over 0.5 s. FixedUpdate
        // waits 0.6 s before recolouring so it does not fight the fade.
        initialColor = Img.color;
        Img.color = Img.color.WithA(0f);
        Img.DOColor(initialColor, 0.5f);
        initTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    private void FixedUpdate()
    {
        // Holds the note upright in its parent's space on every fixed step.
        transform.localRotation = Quaternion.identity;
        if (Time.time - initTime > 0.6f && !finished)
        {
            SetColor();
        }
    }

    public void SetColor()
    {
        float maxDistance = 3f;
        // Beats until the note is due: positive ahead, negative once passed.
        float beat = BeatInSong - SheetManager.Instance.CurrentBeat;
        if (LateBeats > 0.5f)
        {
            // Once more than 0.5 beats late, colour tracks lateness instead of position. For
            // example, 1.1 late beats gives 0.2, a green-to-orange blend of 0.4 and alpha 1. The
            // alpha is floored at 0.25.
            beat = (LateBeats - 0.5f) / 3f; //So it does not chanche from instant value
            var alpha = Mathf.Min(maxDistance / 1.25f - beat + 0.15f, 1f);
            if(alpha < 0.25f)
            {
                alpha = 0.25f;
            }
            Img.color = Color.Lerp(new Color(0.15f, 1.0f, 0.15f, 1.0f), new Color(1.0f, 0.25f, 0.0f, 1.0f), Mathf.Min(1f, beat / 0.5f)).WithA(alpha);
            ImgBorder.color = ImgBorder.color.WithA(alpha);
        }
        else if (beat >= 0f)
        {
            // Notes more than 3 beats ahead are hidden. Closer notes shift from orange to green
            // over the last half beat and are fully opaque from 1.55 beats ahead.
            if (beat > maxDistance)
            {
                Img.color = Img.color.WithA(0f);
                ImgBorder.color = ImgBorder.color.WithA(0f);
            }
            else
            {
                Img.color = Color.Lerp(new Color(0.15f, 1.0f, 0.15f, 1.0f), new Color(1.0f, 0.25f, 0.0f, 1.0f), Mathf.Min(1f, beat / 0.5f)).WithA(Mathf.Min(maxDistance / 1.25f - beat + 0.15f, 1f));
            }
        }
        // The border lights once, when the note is under 0.1 beats away.
        if (!highlighted && beat < 0.1f)
        {
            highlighted = true;
            ImgBorder.DOFade(0.8f, 0.1f);
        }
    }

    public void Finish(bool fail = false)
    {
        if (!finished)
        {
            finished = true;
            StartCoroutine(AnimFinishCoroutine(fail));
        }
    }

    private IEnumerator AnimFinishCoroutine(bool fail)
    {
        if (highlighted)
        {
            // Waits until the 0.1 s highlight fade has ended before fading the border out.
            yield return new WaitForSeconds(0.11f);
            ImgBorder.DOFade(0f, 0.2f);
        }

        if (fail)
        {
            Debug.Log("FAIL");
            Img.transform.DOScale(Img.transform.localScale * 0.15f, 0.5f);
            Img.transform.DOShakeRotation(0.5f, new Vector3(0.05f, 0f, 0f), 40, 90f);
            Img.DOColor(new Color(1f, 0.1f, 0.0f, 0.0f), 0.5f);

            ImgBorder.transform.DOScale(ImgBorder.transform.localScale * 0.15f, 0.5f);
            ImgBorder.transform.DOShakeRotation(0.5f, new Vector3(0.05f, 0f, 0f), 40, 90);
            ImgBorder.DOColor(new Color(1f, 0.1f, 0.0f, 0.0f), 0.5f);
        }
        else
        {
            Img.transform.DOScale(Img.transform.localScale * 2.5f, 0.5f);
            Img.DOColor(Img.color.WithA(0f), 0.5f);

            ImgBorder.transform.DOScale(ImgBorder.transform.localScale * 2.5f, 0.5f);
            ImgBorder.DOColor(ImgBorder.color.WithA(0f), 0.5f);
        }
        // The note object is destroyed 0.75 s plus 2 s after the finish animation starts.
        yield return new WaitForSeconds(0.75f); //Gives time to complete animations
        Destroy(gameObject, 2f);
    }
}
