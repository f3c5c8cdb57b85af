/*
 * Static event hub: OnLogRaised passes the arguments, such as LogRaisedEventArgs carrying Text, to
 * LogRaised subscribers with a null sender.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace lib.span {
    public static class SDLConsoleLog {

        public static event EventHandler LogRaised;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnLogRaised(EventArgs e) {
            // The local copy keeps the handler from turning null between the check and the call.
            EventHandler handler = LogRaised;
            if (handler != null) {
                handler(null, e);
            }
        }

    }

    public class LogRaisedEventArgs : EventArgs {

        public String Text {
            get;
            set;
        }
    }
}
