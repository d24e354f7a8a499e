/*
 * Starts an exercise automatically when the process got --autostart and AutoStartEnabled is set,
 * optionally after a countdown given in seconds as the next argument. Start reads the arguments
 * and shows the wait canvas for a positive timer. Update then counts elapsed time, refreshes the
 * countdown text and the clockwise fill, and presses startButton once time runs out. The button's
 * listener sets _startTriggered and hides the canvas, which ends the countdown.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PatientManager_AutoStart_Exercice : MonoBehaviour
{
    public bool AutoStartEnabled = false;
    public bool simulateGPV3 = false;

    public Button startButton;
    [Header("Wait canvas")]
    public GameObject canvas;
    public Text timeBeforeStartText;
    public Image timerClockwise;
    /// <summary>
    /// Static, so these values are shared by every instance and outlive this component.
    /// </summary>
    private static bool arg_autostart = false;
    private static float arg_autostartTimer = 0;
    
    private bool _startTriggered = false;
    private float _elapsedTime = 0;
    
    void Start()
    {
        canvas.SetActive(false);
        arg_autostart = Environment.GetCommandLineArgs().ToList().Contains("--autostart");

        if (startButton != null)
        {
            startButton.onClick.AddListener(() =>
            {
                _startTriggered = true;
                canvas.SetActive(false);
            });
        }

        // If defined, looking for the timeout before autostart
        if (arg_autostart && AutoStartEnabled)
        {
            int index = Environment.GetCommandLineArgs().ToList().IndexOf("--autostart");

            if (index >= 0 && index + 1 < Environment.GetCommandLineArgs().Length)
            {
                // A non-integer after the flag leaves the timer as it was, 0 by default, which
                // starts at once.
                if (Int32.TryParse(Environment.GetCommandLineArgs()[index + 1], out int value))
                {
                    arg_autostartTimer = value;
                }

                Debug.Log($"Autostart timer set to {arg_autostartTimer}");
            }

            // Wait canvas is only required if autostart timer is strictly positive
            canvas.SetActive(arg_autostartTimer > 0);
        }
    }

    private void Update()
    {
        if (arg_autostart && AutoStartEnabled && !_startTriggered)
        {
            if (_elapsedTime >= arg_autostartTimer)
            {
                Debug.Log("Autostart triggered !");
                // Invoked on each frame until the listener added in Start sets _startTriggered.
                startButton.onClick.Invoke();
            }

            float timeBeforeStart = Mathf.Max(arg_autostartTimer - _elapsedTime, 0);

            // Wait canvas UI
            timeBeforeStartText.text = "<size=200>" + ((int)Mathf.Floor(timeBeforeStart)).ToString("F0") + "</size>"
                                       + "<size=50>," + (((int)((timeBeforeStart - Mathf.Floor(timeBeforeStart)) * 10))
                                           .ToString("D1")) + "</size>";

            if (arg_autostartTimer != 0)
            {
                // The fill goes from 0 toward 1 as time passes; the guard avoids dividing by a
                // zero timer.
                timerClockwise.fillAmount = _elapsedTime / arg_autostartTimer;
            }

            _elapsedTime += Time.deltaTime;
        }
    }
}
