/*
 * Writes the SailPlay start and stop messages through Serilog's static Log. Run passes project,
 * release type and version as structured properties, which render quoted when they are strings.
 */
using System;
using System.Collections.Generic;
using Serilog;

namespace Plugin.SailPlay
{
    public static class Main
    {
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            // The tests expect this line third at startup.
            Log.Information(
                "SailPlay started: project {ProjectName}, env {ReleaseType}, version {ReleaseVersion}",
                projectName,
                releaseType,
                releaseVersion);
        }

        public static void Stop()
        {
            Log.Information("SailPlay stopped.");
        }
    }
}
