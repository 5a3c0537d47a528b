using System;
using System.Collections.Generic;
using Resto.Front.Api;
using Serilog;

namespace SailPlayPlugin
{
    /// <summary>
    /// The integration: logs the host's order changes while it runs.
    /// </summary>
    public static class Plugin
    {
        private static volatile bool running;

        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            running = true;
            subscriptions.Push(PluginContext.Notifications.OrderChanged.Subscribe(OnOrderChanged));
            Log.Information("{ProjectName:l} {ReleaseVersion:l} ({ReleaseType:l}) started.", projectName, releaseVersion, releaseType);
        }

        /// <summary>
        /// A change that arrives after Stop, before its subscription is released, is not handled.
        /// </summary>
        private static void OnOrderChanged(IOrder order)
        {
            if (running)
            {
                Log.Information("Order {Number} changed: {Status}.", order.Number, order.Status);
            }
        }

        public static void Stop()
        {
            running = false;
            Log.Information("Integration stopped.");
        }
    }
}
