/*
 * Routes text messages to one shared log4net logger at debug, info or error level. The Console
 * variants also pass the same text to WriteLogEvent, which raises SDLConsoleLog.LogRaised so that
 * subscribers receive it alongside the log output.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;

using log4net;

namespace lib.span {
    /// <summary>
    /// Log supplier for SDL
    /// </summary>
    public static class Logger {

        /// <summary>
        /// Inside a static field initializer, GetCurrentMethod returns the static constructor,
        /// whose declaring type is Logger. The logger name is therefore the full type name in
        /// brackets, "[lib.span.Logger]".
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("[" + MethodBase.GetCurrentMethod().DeclaringType + "]");

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteDebug(String iText) {
            log.Debug(iText);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteInfo(String iText) {
            log.Info(iText);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteError(String iText) {
            log.Error(iText);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConsoleDebug(String iText) {
            log.Debug(iText);
            // The text is logged first and then handed to event subscribers.
            WriteLogEvent(iText);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConsoleInfo(String iText) {
            log.Info(iText);
            WriteLogEvent(iText);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConsoleError(String iText) {
            log.Error(iText);
            WriteLogEvent(iText);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteLogEvent(String iText) {
            SDLConsoleLog.OnLogRaised(new LogRaisedEventArgs { Text = iText });
        }
    }
}
