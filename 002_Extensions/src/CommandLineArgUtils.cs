/*
 * Returns the argument that follows a '-name' flag on the process command line. The flag is
 * matched case-insensitively, and the first match wins.
 */
using System;

public static class CommandLineArgUtils
{
    public static string GetArgument(string name, string defaultValue = null)
    {
        string[] cmdLineArgs = Environment.GetCommandLineArgs();
        for (int i = 0; i < cmdLineArgs.Length; i++)
        {
            // The length check skips a flag that is the last argument, so that case falls through
            // to defaultValue.
            if (cmdLineArgs[i].ToLower() == "-" + name.ToLower() && cmdLineArgs.Length > i + 1)
            {
                return cmdLineArgs[i + 1];
            }
        }
        return defaultValue;
    }
}
