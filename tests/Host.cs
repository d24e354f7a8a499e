using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LorreNix.QLM;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the scenes that example/ builds. Behind the licence gate: the menu's QLMLicenseManager
/// object is removed before its first frame.
/// </summary>
public static class Host
{
    public static void Load(int scene, Action beforeFirstFrame = null)
    {
        Player.Reset();
        beforeFirstFrame?.Invoke();
        Player.AddScene("Menu", () =>
        {
            Scenes.BuildMenu();
            UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType<QLMLicenseManager>().gameObject);
        });
        Player.AddScene("Game", Scenes.BuildGame);
        SceneManager.LoadScene(scene);
        Player.Frame();
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>
    /// Runs the action and gives what it printed.
    /// </summary>
    public static string Output(Action action)
    {
        TextWriter before = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(before);
        }
        return log.ToString();
    }

    /// <summary>
    /// Runs the action with these command-line arguments, as the scripts read them with
    /// Environment.GetCommandLineArgs(), then puts the real ones back.
    /// </summary>
    public static void WithArgs(string[] args, Action action)
    {
        FieldInfo field = typeof(Environment).GetField("s_commandLineArgs", BindingFlags.Static | BindingFlags.NonPublic);
        object before = field.GetValue(null);
        try
        {
            field.SetValue(null, args);
            action();
        }
        finally
        {
            field.SetValue(null, before);
        }
    }

    /// <summary>
    /// Runs the action under this culture, then puts the real one back.
    /// </summary>
    public static void WithCulture(string name, Action action)
    {
        System.Globalization.CultureInfo before = System.Globalization.CultureInfo.CurrentCulture;
        try
        {
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(name);
            action();
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = before;
        }
    }

    public static PianoNote[] Keys() => PianoManager.Instance.PianoNotes.Values.OrderBy(k => (int)k.KeyOctave * 12 + (int)k.KeyNote).ToArray();
}
