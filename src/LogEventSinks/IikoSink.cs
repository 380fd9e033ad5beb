/*
 * Serilog sink that forwards rendered messages to the host log, mapping Serilog levels onto the
 * host's Error, Info and Warn calls.
 */
using System;
using Resto.Front.Api;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.LogEventSinks
{
    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            // Fills the template with the event's properties; a null format provider falls back to
            // the current culture.
            var message = logEvent.RenderMessage(_formatProvider);

            // Only Fatal maps to Error, passing the exception when present; Serilog Error events
            // therefore go to Warn along with Verbose, Debug and Warning.
            if (logEvent.Level == LogEventLevel.Fatal && logEvent.Exception != null)
            {
                PluginContext.Log.Error(message, logEvent.Exception);
            }
            else if(logEvent.Level == LogEventLevel.Fatal)
            {
                PluginContext.Log.Error(message);
            }
            else if (logEvent.Level == LogEventLevel.Information)
            {
                PluginContext.Log.Info(message);
            }
            else
            {
                PluginContext.Log.Warn(message);
            }
        }
    }
}
