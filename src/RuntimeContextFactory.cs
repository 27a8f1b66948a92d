/*
 * Implements the data context factory's hooks for logging Entity Framework SQL text and for
 * forwarding committed changes to MSMQ queues. Both entry points read the service broker settings
 * from the injected options on every call. SQL logging runs on a background task the caller does
 * not wait for, and only when the settings enable it. Commit processing sends workflows, then
 * audit logs, then account alerts, each message in its own queue transaction, and blocks the
 * caller until all sends finish.
 */
namespace Infrastructure.Data.Framework.Factories
{
    using Numero3.EntityFramework.Interfaces;
    using System;
    using System.Threading.Tasks;
    using Infrastructure.Crosscutting.Framework.Utils;
    using Infrastructure.Crosscutting.Framework.Models;
    using Infrastructure.Crosscutting.Framework.Logging;
    using System.Collections.Generic;
    using System.Linq;
    using System.Messaging;
    using Infrastructure.Crosscutting.Framework.Configuration;

    public class RuntimeContextFactory : IDbContextFactory
    {
        private readonly ILogger _logger;
        private readonly IServiceBrokerConfigOptions _serviceBrokerConfigOptions;
        private readonly IConfigurationService _configurationService;

        /// <summary>
        /// All three dependencies are required; a null argument throws before any field is set.
        /// </summary>
        public RuntimeContextFactory(ILogger logger, IServiceBrokerConfigOptions serviceBrokerConfigOptions, IConfigurationService configurationService)
        {
            if (logger == null) throw new ArgumentNullException("logger");
            if (serviceBrokerConfigOptions == null) throw new ArgumentNullException("serviceBrokerConfigOptions");
            if (configurationService == null) throw new ArgumentNullException("configurationService");
            this._logger = logger;
            this._serviceBrokerConfigOptions = serviceBrokerConfigOptions;
            this._configurationService = configurationService;
        }

        //Log Database Context SQL
        public void LogDbContextSQL(string message)
        {
            //Log DB Context SQL
            Task.Run(() =>
            {
                ServiceBrokerSettingsCollection serviceBrokerSettingsCollection = _serviceBrokerConfigOptions.GetServiceBrokerSettingsItems();
                // Only the value 1 enables logging; zero or any other value drops the message.
                if(serviceBrokerSettingsCollection.LogEnabled ==1)
                {
                    // {0} is a line break and {1} the SQL text, so the entry is the text framed by
                    // a "****" line and a "***" line, after an "EF Message:" header.
                    this._logger.LogInfo("{0}****{0}EF Message:{0}{1}{0}***{0}",Environment.NewLine, message);                    
                }
            });
        }

        //Sends committed changes to the message queues
        public void ProcessDbContextCommitChanges(List<AuditLogBCP> auditLogs = null, List<QueueDTO> accountAlerts = null, List<QueueDTO> workflows = null)
        {
            // The queue work runs on a background task and the caller waits for it, so a queue
            // error reaches the commit that triggered it.
            Task.Run(() =>
            {
                // Read once per commit and shared by every send below, so all messages in one
                // commit use the same paths and expiry.
                ServiceBrokerSettingsCollection serviceBrokerSettingsCollection = _serviceBrokerConfigOptions.GetServiceBrokerSettingsItems();

                //Process Workflows
                if (workflows != null && workflows.Any())
                {
                    // Each workflow is its own message and transaction, so if a send fails,
                    // earlier workflows stay queued and the later ones, audits and alerts are not
                    // sent.
                    foreach (QueueDTO item in workflows)
                    {
                        SendToMessageQueue(serviceBrokerSettingsCollection.WorkflowProcessorQueuePath, item, MessageCategory.Alert, MessagePriority.High, serviceBrokerSettingsCollection.TimeToBeReceived);                        
                    }
                }

                //Process Audit Logs
                if (auditLogs != null && auditLogs.Any())
                {
                    // The whole audit list travels as one message, and the same list goes to both
                    // the log and trail dispatcher queues.
                    SendToMessageQueue(serviceBrokerSettingsCollection.AuditLogDispatcherQueuePath, auditLogs, MessageCategory.AuditLogDispatcher, MessagePriority.High, serviceBrokerSettingsCollection.TimeToBeReceived);
                    SendToMessageQueue(serviceBrokerSettingsCollection.AuditTrailDispatcherQueuePath, auditLogs, MessageCategory.AuditTrailDispatcher, MessagePriority.High, serviceBrokerSettingsCollection.TimeToBeReceived);
                }

                //Process Account Alerts
                if (accountAlerts != null && accountAlerts.Any())
                {
                    foreach (QueueDTO item in accountAlerts)
                    {
                        SendToMessageQueue(serviceBrokerSettingsCollection.AccountAlertDispatcherQueuePath, item, MessageCategory.AccountAlertDispatcher, MessagePriority.High, serviceBrokerSettingsCollection.TimeToBeReceived);
                    }
                }
            }).GetAwaiter().GetResult();

        }

        //Send Message to Queue
        private void SendToMessageQueue(string queuePath, object data, MessageCategory messageCategory, MessagePriority priority, Int32 timeToBeReceived)
        {
            //Create Queue if it doesn't exists
            if (!MessageQueue.Exists(queuePath))
                MessageQueue.Create(queuePath, true);

            using (var queue = new MessageQueue(queuePath, QueueAccessMode.Send))
            {
                queue.Formatter = new BinaryMessageFormatter();
                queue.MessageReadPropertyFilter.SetAll();
                using (MessageQueueTransaction queueTransaction = new MessageQueueTransaction())
                {
                    queueTransaction.Begin();
                    // The message gets its own binary formatter, so the body is serialised by it
                    // rather than by the queue's formatter.
                    using (var msg = new Message(data, new BinaryMessageFormatter()))
                    {
                        // For example, an audit log at high priority gets the label
                        // "AuditLogDispatcher^High".
                        msg.Label = string.Format("{0}^{1}", messageCategory, priority);
                        msg.AppSpecific = (Int32)messageCategory;//This is the category an External System uses to categorize the message for processing
                        msg.Priority = priority;
                        // The setting is in minutes: a value of 30 lets the message expire if it
                        // is not received within 30 minutes of sending.
                        msg.TimeToBeReceived = TimeSpan.FromMinutes(timeToBeReceived);
                        queue.Send(msg, queueTransaction);
                    }
                    // Commit runs only after the send succeeds; if Send throws, this line is
                    // skipped and the exception reaches the caller.
                    queueTransaction.Commit();
                }
            }
        }
    }
}
