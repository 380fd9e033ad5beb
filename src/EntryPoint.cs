/*
 * Host entry class that starts and stops the integration. The constructor sets up Serilog, then
 * the SailPlay plugin context and the view session, then passes the subscriptions stack to
 * SailPlay.Main.Run; any startup failure is only written to the host log. Dispose undoes this: it
 * stops SailPlay.Main, pops and disposes each subscription, shuts the view session down and
 * flushes Serilog. Each step catches its own errors so that later steps still run.
 */
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Sentry.Serilog;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using LogEventLevel = Serilog.Events.LogEventLevel;
using LoggerConfiguration = Serilog.LoggerConfiguration;

namespace Plugin
{
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Being a stack, Dispose releases subscriptions in the reverse order from how they were
        /// pushed.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();

            try
            {
                // The logger is set up first so that later steps can log; building it already
                // calls the host API to read terminal and restaurant tags.
                InitializeComponents();
                ViewSession.Initialize();

                SailPlay.Main.Run(
                    subscriptions,
                    Consts.ProjectName,
                    Consts.ReleaseType,
                    Consts.ReleaseVersion);

                // Logged at Warning, so IikoSink writes it with Warn; for Sentry it is only a
                // breadcrumb, because events start at Error.
                Log.Warning(
                    "Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    Consts.ProjectName,
                    Consts.ReleaseVersion,
                    Consts.ReleaseType);
            }
            catch (Exception e)
            {
                // Written to the host log directly, because Serilog may not be configured if setup
                // failed; the plugin instance is still created.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            // Every event goes to both Sentry and the host log, and each carries these four
            // properties.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(o =>
                {
                    o.Dsn = Consts.SentryDsn;
                    o.SendDefaultPii = true;
                    o.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    o.MaxBreadcrumbs = 100;
                    o.Environment = Consts.ReleaseType;
                    o.Release = Consts.ReleaseVersion;
                    o.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    // Information and above are kept as breadcrumbs; only Error and Fatal are sent
                    // as Sentry events.
                    o.MinimumEventLevel = LogEventLevel.Error;
                    o.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    o.DefaultTags.Add("SourceName", Consts.SourceName);
                    o.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    o.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    // Runs while the options are built, so a host API failure here ends up in the
                    // constructor's catch.
                    AddIikoTags(o);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Tags Sentry events with the host terminal and restaurant so that sites can be told
        /// apart.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions options)
        {
            var term = PluginContext.Operations.GetHostTerminal();
            options.DefaultTags.Add("TerminalId", term.Id.ToString());
            options.DefaultTags.Add("TerminalName", term.Name);

            var rest = PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName", rest.Name);
            options.DefaultTags.Add("DepartmentCode", rest.DepartmentCode);
        }

        public void Dispose()
        {
            try
            {
                // InvalidComObjectException is swallowed without logging; any other error goes to
                // the host log.
                SailPlay.Main.Stop();
            }
            catch (InvalidComObjectException)
            {
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Pops until the stack is empty, so each subscription is disposed once even if an
            // earlier one throws.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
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

            // Flushes pending Sentry and sink output; after this, Serilog's static logger discards
            // events, so the final message goes straight to the host log.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
