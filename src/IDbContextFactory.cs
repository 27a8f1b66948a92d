namespace Numero3.EntityFramework.Interfaces
{
    using System.Collections.Generic;
    using Infrastructure.Crosscutting.Framework.Models;

    /// <summary>
    /// Logs database commands and hands committed changes on.
    /// </summary>
    public interface IDbContextFactory
    {
        void LogDbContextSQL(string message);

        void ProcessDbContextCommitChanges(List<AuditLogBCP> auditLogs = null, List<QueueDTO> accountAlerts = null, List<QueueDTO> workflows = null);
    }
}
