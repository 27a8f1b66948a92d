/*
 * Supplies fixed settings: SQL logging on, and the four local private queue paths that Program
 * later reads from.
 */
namespace Example
{
    using Infrastructure.Crosscutting.Framework.Configuration;

    /// <summary>
    /// Settings with SQL logging on and the four private queues.
    /// </summary>
    public class ServiceBrokerConfigOptions : IServiceBrokerConfigOptions
    {
        public ServiceBrokerSettingsCollection GetServiceBrokerSettingsItems()
        {
            // A new collection is built on each call, so callers cannot change shared state. A
            // TimeToBeReceived of 30 means thirty minutes.
            return new ServiceBrokerSettingsCollection
            {
                LogEnabled = 1,
                WorkflowProcessorQueuePath = @".\private$\workflowprocessor",
                AuditLogDispatcherQueuePath = @".\private$\auditlogdispatcher",
                AuditTrailDispatcherQueuePath = @".\private$\audittraildispatcher",
                AccountAlertDispatcherQueuePath = @".\private$\accountalertdispatcher",
                TimeToBeReceived = 30
            };
        }
    }
}
