/*
 * Starts and stops the plugin inside the host front application. The constructor sets up the
 * global Serilog logger and initialises the plugin context and the view session. It then runs the
 * plugin, passing it the subscriptions stack that Dispose later empties. Dispose stops the plugin,
 * disposes the subscriptions, shuts down the view session and flushes the logger. Failures in
 * either phase go to the host log and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.ViewSession;
using JetBrains.Annotations;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Sentry.Serilog;
using Serilog;
// ReSharper disable EmptyGeneralCatchClause

namespace Plugin
{
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    [UsedImplicitly]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Last in, first out: Dispose releases subscriptions in the reverse of the order they were
        /// pushed.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();

            // A startup exception is logged to the host log and swallowed, so construction still
            // succeeds. The steps after the failing one are skipped.
            try
            {
                // Runs first, so the Serilog logger and the plugin context are set up before the
                // view session and the plugin start.
                InitializeComponents();
                ViewSession.Initialize();
                
                SailPlayPlugin.Plugin.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            
            SailPlayPlugin.PluginContext.Initialize();
        }

        /// <summary>
        /// Replaces the global Serilog logger. Each event is enriched with the four project
        /// properties and written to three sinks: the HTTP log endpoint, Sentry, and the host log
        /// through IikoSink.
        /// </summary>
        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Http(Consts.ElkUrl, null)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = Consts.SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 100;
                    item.Environment = Consts.ReleaseType;
                    item.Release = Consts.ReleaseVersion;
                    item.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                    // Sentry keeps Information and above only as breadcrumbs and sends Warning and
                    // above as events, so a reported warning or error carries up to 100 earlier
                    // messages as context.
                    item.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                    item.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    item.DefaultTags.Add("SourceName", Consts.SourceName);
                    item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Adds the host terminal's id and name and the restaurant's name and department code as
        /// tags. These are read from the host API while the logger is being configured.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var iikoTerminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", iikoTerminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", iikoTerminal.Name);

            var iikoRestaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", iikoRestaurant.Name);
            item.DefaultTags.Add("DepartmentCode", iikoRestaurant.DepartmentCode);
        }

        public void Dispose()
        {
            // Each teardown step has its own try, so a failure in one does not stop the rest.
            // InvalidComObjectException is ignored silently, while other exceptions are logged.
            try
            {
                SailPlayPlugin.Plugin.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            
            // Pop removes each subscription before it is disposed, so one that throws is not
            // retried and the loop always ends.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException)
                {
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Flushes and closes the Serilog sinks. The final message therefore goes straight to
            // the host log rather than through Serilog.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
