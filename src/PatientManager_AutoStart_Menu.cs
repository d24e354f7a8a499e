/*
 * Skips a menu when the process was started with --gpv3 and SkipMenuEnabled is set. After
 * WaitFrameCount frames, Update presses startButton and each listed button that is active in the
 * hierarchy. The Image on this object is shown in Awake and hidden in Start unless skipping, so it
 * covers the menu only while the automatic press is pending. Any press of a watched button sets
 * _startTriggered and stops further presses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PatientManager_AutoStart_Menu : MonoBehaviour
{
    public bool SkipMenuEnabled = true;
    public bool debug_simulateGPv3Args = false;

    // GP v2
    public int WaitFrameCount = 3;

    public Button startButton;
    public List<Button> startButtonList = new List<Button>();
    /// <summary>
    /// Static, so every instance shares the value read in Start.
    /// </summary>
    private static bool arg_gpv3 = false;
    private Image _autoStartImage;

    private bool _startTriggered = false;
    private int _frameCount = 0;

    private void Awake()
    {
        _autoStartImage = GetComponent<Image>();
        if (_autoStartImage != null)
        {
            _autoStartImage.enabled = true;
        }

        if (startButton)
        {
            startButton.onClick.AddListener(() =>
            {
                _startTriggered = true;
            });
        }

        foreach (var button in startButtonList)
        {
            // Every listed button gets a listener, also one that becomes active later, so the
            // first press stops Update from pressing them again.
            if (button != null)
            {
                button.onClick.AddListener(() =>
                {
                    _startTriggered = true;
                });
            }
        }
    }

    void Start()
    {
        // An exact, case-sensitive match on "--gpv3".
        arg_gpv3 = Environment.GetCommandLineArgs().ToList().Contains("--gpv3");

        if (arg_gpv3 && SkipMenuEnabled)
        {
            Debug.Log("Skip menu required.");
            // Returning here leaves _autoStartImage enabled.
            return;
        }

        if (_autoStartImage != null)
        {
            _autoStartImage.enabled = false;
        }
    }


    void Update()
    {
        if (!_startTriggered && arg_gpv3 && SkipMenuEnabled)
        {
            // With the default 3, the first three Updates only count and the press happens on the
            // fourth; it repeats on each frame until a listener sets _startTriggered.
            if (_frameCount >= WaitFrameCount)
            {
                Debug.Log("[GPV3] Menu : AutoStart triggered");

                if (startButton != null && startButton.gameObject.activeInHierarchy)
                {
                    startButton.onClick.Invoke();
                }
            
                foreach (var button in startButtonList)
                {
                    if (button != null && button.gameObject.activeInHierarchy)
                    {
                        button.onClick.Invoke();
                    }
                }
            }
            else
            {
                _frameCount++;
            }
        }
    }
}
