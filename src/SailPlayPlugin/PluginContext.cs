using Resto.Front.Api;

namespace SailPlayPlugin
{
    /// <summary>
    /// The integration's shared context: what it uses from the host, taken before it runs.
    /// </summary>
    public static class PluginContext
    {
        public static INotificationService Notifications { get; private set; }

        public static void Initialize()
        {
            Notifications = Resto.Front.Api.PluginContext.Notifications;
        }
    }
}
