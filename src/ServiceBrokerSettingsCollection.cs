namespace Infrastructure.Crosscutting.Framework.Configuration
{
    using System;

    /// <summary>
    /// The service broker settings: SQL logging and the message queues.
    /// </summary>
    public class ServiceBrokerSettingsCollection
    {
        public int LogEnabled { get; set; }

        public string WorkflowProcessorQueuePath { get; set; }

        public string AuditLogDispatcherQueuePath { get; set; }

        public string AuditTrailDispatcherQueuePath { get; set; }

        public string AccountAlertDispatcherQueuePath { get; set; }

        //Minutes an unread message stays in its queue
        public Int32 TimeToBeReceived { get; set; }
    }
}
