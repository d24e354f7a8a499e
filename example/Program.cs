// The host's part: builds the scenes from code as the engine would load them from its scene files,
// loads scene 0 and runs frames until Application.Quit.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        while (!Player.HasQuit)
        {
            Player.Frame();
        }
        return 0;
    }
}
