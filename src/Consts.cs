/*
 * Compile-time constants used across the plugin: the license module id for the entry point
 * attribute, the Sentry address, and the project, source and release values used in log tags.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.example/15";
        public const string ElkUrl = "https://elk.example";
        public const string ReleaseVersion = "10.11.27";
        public const string ReleaseType = "dev";

        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "Plugin.SailPlayPlugin";
    }
}
