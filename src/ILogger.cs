namespace Infrastructure.Crosscutting.Framework.Logging
{
    /// <summary>
    /// Writes log messages; the message is a format string for its arguments.
    /// </summary>
    public interface ILogger
    {
        void LogInfo(string message, params object[] args);
    }
}
