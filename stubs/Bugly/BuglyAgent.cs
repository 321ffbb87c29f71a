// Stands in for the Bugly crash-reporting agent: unhandled exceptions are reported to the log.
using System;
using UnityEngine;

public sealed class BuglyAgent
{
    private static bool s_Enabled;

    public static void EnableExceptionHandler()
    {
        if (s_Enabled)
            return;
        s_Enabled = true;
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
    }

    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        Debug.LogError("Bugly: unhandled exception: " + e.ExceptionObject);
    }
}
