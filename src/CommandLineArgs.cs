/*
 * Merges the process's command-line arguments with ones added at run time, and tests for a flag
 * while ignoring case and dashes.
 */
using System.Collections.Generic;
using System.Linq;

public static class CommandLineArgs
{
    public static List<string> Args
    {
        // Union drops duplicate entries.
        get => System.Environment.GetCommandLineArgs().ToList().Union(_additionnalArgs).ToList();
        set { }
    }

    public static bool Contains(string arg)
    {
        // Dashes are stripped from each argument but not from arg, so "--AutoStart" matches
        // "autostart" but not "--autostart".
        return Args.Any(x => x.ToLower().Replace("-", "") == arg.ToLower());
    }

    public static void Add(string arg)
    {
        _additionnalArgs.Add(arg);
    }
    
    private static List<string> _additionnalArgs = new List<string>();
}
