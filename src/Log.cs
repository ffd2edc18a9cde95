using System;

namespace Norremex
{
    public enum LogMsgType
    {
        Normal, Incoming, Outgoing, Warning, Error
    }

    /// <summary>
    /// Trace lines for a developer's console; nothing is written while LogState is false.
    /// </summary>
    public static class Log
    {
        public static bool LogState;

        public static void ToConsole(LogMsgType type, string msg)
        {
            if (!LogState) return;
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " [" + type + "] " + msg);
        }
    }
}
