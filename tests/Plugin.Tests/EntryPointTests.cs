/*
 * Checks the plug-in against a host that each test builds in PluginContext, with the terminal log
 * captured in a StringWriter. The tests assert the order of the startup and shutdown lines, and
 * how each Serilog level maps to a terminal log level. They also check which log events reach
 * Sentry, with which tags and breadcrumbs. A start without a restaurant must be logged as an error
 * and still stop cleanly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    // One class: Serilog's Log, PluginContext and the Sentry SDK are static, so these tests must not run in parallel.
    public class EntryPointTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with an empty writer.
        /// </summary>
        private readonly StringWriter _terminalLog = new StringWriter();

        /// <summary>
        /// PluginContext has to be filled before the constructor runs, because the startup lines
        /// asserted below are written inside new EntryPoint().
        /// </summary>
        private EntryPoint Start(Restaurant restaurant)
        {
            PluginContext.Log = new TerminalLog(_terminalLog);
            PluginContext.Operations = new HostOperations(new Terminal { Id = Guid.NewGuid(), Name = "Till 1" }, restaurant);
            return new EntryPoint();
        }

        private EntryPoint Start() => Start(new Restaurant { Name = "Cafe", DepartmentCode = "D-01" });

        /// <summary>
        /// An exception that was never thrown has no stack trace, so its ToString stays on one line
        /// and matches a single entry.
        /// </summary>
        private string[] Lines() => _terminalLog.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void StartWritesStartupMessagesThenTheStartLine()
        {
            using (Start())
            {
                // The last entry shows a Warning reaching the terminal as "Warn", with the values
                // quoted in a different order than the Information line.
                Assert.Equal(new[]
                {
                    "Info: SailPlay context initialized.",
                    "Info: View session started.",
                    "Info: SailPlay started: project \"iiko-sailplay\", env \"dev\", version \"10.11.27\"",
                    "Warn: Start project:\"iiko-sailplay\", version:\"10.11.27\", env:\"dev\"",
                }, Lines());
            }
        }

        [Fact]
        public void DisposeStopsSailPlayThenTheViewSessionAndEndsWithPluginStopped()
        {
            Start().Dispose();

            // The startup lines come first, so only the final three lines are compared.
            Assert.Equal(new[] { "Info: SailPlay stopped.", "Info: View session shut down.", "Info: Plugin stopped." }, Lines().TakeLast(3));
        }

        [Fact]
        public void TerminalLogGetsOnlyFatalAsError()
        {
            using (Start())
            {
                var exception = new InvalidOperationException("broken");
                // Clears the startup lines so that only the messages logged below are compared.
                _terminalLog.GetStringBuilder().Clear();

                Log.Fatal(exception, "fatal with exception");
                Log.Fatal("fatal");
                Log.Information("information");
                Log.Warning("warning");
                Log.Error(exception, "error");

                // Fatal maps to Error, with the exception on the following line. Information maps
                // to Info, and both Warning and Error map to Warn.
                Assert.Equal(new[]
                {
                    "Error: fatal with exception",
                    exception.ToString(),
                    "Error: fatal",
                    "Info: information",
                    "Warn: warning",
                    "Warn: error",
                }, Lines());
            }
        }

        [Fact]
        public void ErrorIsSentToSentryWithHostTagsAndBreadcrumbs()
        {
            var events = new List<SentryEvent>();
            using (Start())
            {
                // Registered inside the using, so it sees only events that are raised while the
                // plug-in is running.
                SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e =>
                {
                    events.Add(e);
                    return e;
                }));
                var exception = new InvalidOperationException("broken");

                Log.Information("information");
                Log.Error(exception, "order failed");

                // Only the Error becomes an event. The Information line becomes just a breadcrumb.
                var sent = Assert.Single(events);
                Assert.Equal("dev", sent.Environment);
                Assert.Equal("10.11.27", sent.Release);
                Assert.Same(exception, sent.Exception);
                Assert.Equal("order failed", sent.Message.Message);
                Assert.Equal("Till 1", sent.Tags["TerminalName"]);
                Assert.Equal(PluginContext.Operations.GetHostTerminal().Id.ToString(), sent.Tags["TerminalId"]);
                Assert.Equal("Cafe", sent.Tags["RestaurantName"]);
                Assert.Equal("D-01", sent.Tags["DepartmentCode"]);
                Assert.Equal("iiko-sailplay", sent.Tags["ProjectName"]);
                // Drops the two start lines, which contain the quoted project name. The error
                // itself is not among its own breadcrumbs.
                Assert.Equal(
                    new[] { "SailPlay context initialized.", "View session started.", "information" },
                    sent.Breadcrumbs.Select(b => b.Message).Where(m => !m.Contains("\"iiko-sailplay\"")));
            }
        }

        [Fact]
        public void FailedStartIsLoggedAndDisposeStillStops()
        {
            // Construction does not throw with no restaurant. The NullReferenceException is logged
            // instead, as the first terminal line.
            var plugin = Start(null);

            Assert.StartsWith("Error: Object reference not set", Lines()[0]);
            Assert.Contains(nameof(NullReferenceException), _terminalLog.ToString());

            // Even after the failed start, Dispose ends the log with "Plugin stopped.".
            plugin.Dispose();
            Assert.Equal("Info: Plugin stopped.", Lines().Last());
        }
    }
}
