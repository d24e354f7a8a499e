using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Detail panel that counts precision and rhythm percentages up from 0 each time it is enabled.
/// </summary>
public class DetailsScore : MonoBehaviour
{
    [SerializeField] private Text textScorePrecision;
    [SerializeField] private Text textScoreRhythm;
    [SerializeField] private Image background;
    [SerializeField] private RectTransform rt;
    private int currentPercentPrecision = 0;
    private int currentPercentTiming = 0;

    void Start()
    {
        
    }

    void OnEnable()
    {
        rt.localPosition = rt.localPosition.WithY(Variables.Instance.VerticalSize + 0.4f);
        background.color = background.color.WithA(0.0f);
        background.DOFade(1.0f, 0.25f);
        textScorePrecision.text = "0";
        textScoreRhythm.text = "0";
        
        // Each part is measured against half of the full song maximum, not against the score so
        // far.
        var targetScorePrecision = (int)(AppManager.Instance.ScorePrecision / (AppManager.Instance.MaxSongScore() / 2.0f) * 100f);
        var targetScoreTiming = (int)(AppManager.Instance.ScoreTiming / (AppManager.Instance.MaxSongScore() / 2.0f) * 100f);

        currentPercentPrecision = 0;
        currentPercentTiming = 0;

        // Tweens an int through getter and setter, rewriting the text on every step.
        DOTween.To(() => { return currentPercentPrecision; }, v => {
            textScorePrecision.text = v.ToString("0") + "%";
            currentPercentPrecision = v;
        }, targetScorePrecision, 1.0f);

        DOTween.To(() => { return currentPercentTiming; }, v => {
            textScoreRhythm.text = v.ToString("0") + "%";
            currentPercentTiming = v;
        }, targetScoreTiming, 1.0f);
    }

    void Update()
    {
        
    }
}
