using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class QuitManager : MonoBehaviour
{
    public int menuSceneIndex;
    private bool _isGPLockFound = false;

    public UnityEvent BeforeApplicationQuit;
    
    void Start()
    {
        // A gp.lock file one level above the data folder makes Quit close the application instead
        // of loading the menu. It is checked once, so a file created later is ignored.
        _isGPLockFound = System.IO.File.Exists(Application.dataPath + "/../gp.lock");
    }

    void Update()
    {
        // Escape takes the same path as calling Quit.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Quit();
        }
    }

    /// <summary>
    /// Quit application if we are in GameParams && !CMS, otherwise load the menu scene.
    /// </summary>
    public void Quit()
    {
        if (_isGPLockFound)
        {
            Application.Quit();
        }
        else
        {
            SceneManager.LoadScene(menuSceneIndex);
        }
    }

    /// <summary>
    /// On desktop builds, OnApplicationQuit is called both when the close window button is clicked and when call Application.Quit
    /// </summary>
    private void OnApplicationQuit()
    {
        // Listeners run only when the lock file was found at Start.
        if (_isGPLockFound)
        {
            BeforeApplicationQuit.Invoke();
        }
    }
}
