/*
 * Logs one information line when the SailPlay context is initialized.
 */
using Serilog;

namespace Plugin.SailPlay
{
    public static class PluginContext
    {
        public static void Initialize()
        {
            Log.Information("SailPlay context initialized.");
        }
    }
}
