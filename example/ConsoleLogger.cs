namespace Example
{
    using System;
    using Infrastructure.Crosscutting.Framework.Logging;

    /// <summary>
    /// Writes log messages to the console.
    /// </summary>
    public class ConsoleLogger : ILogger
    {
        public void LogInfo(string message, params object[] args)
        {
            Console.WriteLine(string.Format(message, args));
        }
    }
}
