/*
 * Shows the frame rate in a Text, tinted from red through orange to green against a 90 FPS target,
 * and toggles the panel's direct children when a key is pressed. Update starts the refresh
 * coroutine once, on the first frame where none is stored. The coroutine rewrites the text every
 * half second of unscaled time, so it keeps updating while Time.timeScale is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.FPSCounter
{
    public class FPSCounterPanel : MonoBehaviour
    {
        public KeyCode showHidePanel = KeyCode.F;
        public Text TextValue;

        private bool _currentState;
        private Coroutine C_UpdateValue;

        // Start is called before the first frame update
        void Start()
        {
            // Children start hidden because _currentState defaults to false.
            foreach (Transform child in transform)
                child.gameObject.SetActive(_currentState);
        }

        // Update is called once per frame
        void Update()
        {
            if (C_UpdateValue == null)
            {
                C_UpdateValue = StartCoroutine(_UpdateValue());
            }
            if (Input.GetKeyDown(showHidePanel))
            {
                _currentState = !_currentState;
                foreach (Transform child in transform)
                    child.gameObject.SetActive(_currentState);
            }
        }

        private IEnumerator _UpdateValue()
        {
            float value = 0.0f;

            float TargetFPS = 90;

            while (true)
            {
                // Uses the smoothed frame delta, so the value shown is an average rather than the
                // last frame's rate.
                value = 1.0f / Time.smoothDeltaTime;

                // Below half the target the color goes from red to orange, and from there up to
                // the target it goes from orange to green. For example, 60 FPS gives t = 2 * (60 /
                // 90 - 0.5), about 0.33 of the way to green, and anything at or above 90 gives
                // pure green because Lerp clamps t.
                Color o_color = value >= 0.5f * TargetFPS ?
                    Color.Lerp(new Color(1, 0.5f, 0), Color.green, (2 * (value / TargetFPS - 0.5f))) :
                    Color.Lerp(Color.red, new Color(1, 0.5f, 0), (2 * (value / TargetFPS)));

                // F0 rounds to a whole number, and the color is embedded as a rich-text tag, so
                // the Text must have rich text enabled to show it.
                TextValue.text = "<color=#" + ColorUtility.ToHtmlStringRGB(o_color) + ">" + value.ToString("F0") + "</color>";
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
    }
}
