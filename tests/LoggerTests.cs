using System;
using System.Collections.Generic;
using lib.span;
using Xunit;

public class LoggerTests
{
    [Fact]
    public void ConsoleInfoAndWriteLogEventReachLogRaised()
    {
        List<String> texts = new List<String>();
        EventHandler handler = (s, e) => texts.Add(((LogRaisedEventArgs)e).Text);
        SDLConsoleLog.LogRaised += handler;
        Logger.ConsoleInfo("loaded");
        Logger.WriteInfo("file only");
        Logger.WriteLogEvent("event");
        SDLConsoleLog.LogRaised -= handler;
        Assert.Equal(new[] { "loaded", "event" }, texts);
    }
}
