namespace Infrastructure.Crosscutting.Framework.Models
{
    using System;

    /// <summary>
    /// An audit log entry sent to the audit dispatchers.
    /// </summary>
    [Serializable]
    public class AuditLogBCP
    {
    }
}
