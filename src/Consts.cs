/*
 * Holds compile-time constants that the entry point uses for the license attribute, the log
 * destinations, and the project, source and release properties and tags attached to log events.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://00000000000000000000000000000000@sentry.example/1";
        public const string ElkUrl = "https://logs.example";

        public const string ReleaseVersion = "5.0.1";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "SailPlayPlugin";
    }
}
