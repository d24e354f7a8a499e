using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Grows the logo from zero over 3 seconds, then keeps it gently pulsing.
/// </summary>
public class LogoIdleAnimation : MonoBehaviour
{
    private Stopwatch _stopwatch;
    private RectTransform _rectTransform;
    // Start is called before the first frame update
    void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        _stopwatch = Stopwatch.StartNew();
        Animation();
    }

    // Update is called once per frame
    void Update()
    {
        Animation();
    }

    private void Animation()
    {
        if (_rectTransform)
        {
            _rectTransform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, ScaleFromTime());
        }
    }

    // Logistic function
    // Returns 0 -> 1 for a input range of 0 -> 1
    private float Ease(float x)
    {
        // Ease(0) is about 0.00055, Ease(0.5) is 0.5 and Ease(1) is about 0.99945, so the scale
        // never starts at exactly zero.
        return 1f / (1f + Mathf.Exp((-x + .5f) * 15f)); // Equals a line starting at 0, ending at 1 and starting to accelerate at .5
    }

    private float ScaleFromTime()
    {
        float seconds = (float)_stopwatch.Elapsed.TotalSeconds;
        if (_stopwatch.Elapsed.TotalSeconds < 3)
        {
            // Growing animation
            return Ease(seconds / 3f);
        }
        else
        {
            float x = seconds - 3f;
            float amplitude = .025f;
            float rate = .975f; // Corresponds to the final value of the growing animation
            // At x = 0 this gives 0.975 + 0.025 = 1.0. It then swings between 0.95 and 1.0, one
            // cycle every 2π ≈ 6.28 s.
            return Mathf.Cos(x) * amplitude + rate;
        }
    }
}
