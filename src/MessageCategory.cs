namespace Infrastructure.Crosscutting.Framework.Utils
{
    /// <summary>
    /// The category an external system uses to sort a queued message.
    /// </summary>
    public enum MessageCategory
    {
        Alert,
        AuditLogDispatcher,
        AuditTrailDispatcher,
        AccountAlertDispatcher
    }
}
