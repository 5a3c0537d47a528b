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
            // Rendered with the format provider given at construction; a null provider means the
            // default culture.
            var renderMessage = logEvent.RenderMessage(_formatProvider);
            
            // An error or fatal event carrying an exception is logged together with that exception
            // so the host keeps its stack trace.
            if (logEvent.Level >= LogEventLevel.Error && logEvent.Exception != null)
            {
                PluginContext.Log.Error(renderMessage, logEvent.Exception);
            }
            else if (logEvent.Level >= LogEventLevel.Error)
            {
                PluginContext.Log.Error(renderMessage);
            }
            else if (logEvent.Level == LogEventLevel.Information)
            {
                PluginContext.Log.Info(renderMessage);
            }
            else
            {
                // Every level not handled above, including Debug and Verbose, is logged as a
                // warning.
                PluginContext.Log.Warn(renderMessage);
            }
        }
    }
}
