/*
 * Builds a RuntimeContextFactory from a console logger and fixed queue settings, has it log one
 * SQL text and process one batch of changes, then reads back the four private queues named in
 * those same settings and prints each message's properties.
 */
namespace Example
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Messaging;
    using Infrastructure.Crosscutting.Framework.Models;
    using Infrastructure.Data.Framework.Factories;
    using Numero3.EntityFramework.Interfaces;

    /// <summary>
    /// Logs a SQL text and sends committed changes, then reads back each queue's messages.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var options = new ServiceBrokerConfigOptions();
            IDbContextFactory factory = new RuntimeContextFactory(new ConsoleLogger(), options, new ConfigurationService());
            factory.LogDbContextSQL("SELECT * FROM Accounts WHERE Id = @p0");
            factory.ProcessDbContextCommitChanges(
                new List<AuditLogBCP> { new AuditLogBCP(), new AuditLogBCP() },
                new List<QueueDTO> { new QueueDTO() },
                new List<QueueDTO> { new QueueDTO(), new QueueDTO() });

            var settings = options.GetServiceBrokerSettingsItems();
            // Two workflows were passed, so two messages are read here. The other queues get one
            // read each, because the test expects audit lists to arrive whole in one message.
            Read(settings.WorkflowProcessorQueuePath, 2);
            Read(settings.AuditLogDispatcherQueuePath, 1);
            Read(settings.AuditTrailDispatcherQueuePath, 1);
            Read(settings.AccountAlertDispatcherQueuePath, 1);

            //Mono's RabbitMQ provider keeps its connection open, so the process would not end by itself
            Environment.Exit(0);
        }

        private static void Read(string queuePath, int count)
        {
            using (var queue = new MessageQueue(queuePath) { Formatter = new BinaryMessageFormatter() })
            {
                // This makes the label, AppSpecific, priority and time to be received printed
                // below get filled in when the message is received.
                queue.MessageReadPropertyFilter.SetAll();
                for (int i = 0; i < count; i++)
                {
                    // Each read waits up to 30 seconds in its own single-message transaction. If
                    // nothing arrives in time, Receive throws and the program stops.
                    Message msg = queue.Receive(TimeSpan.FromSeconds(30), MessageQueueTransactionType.Single);
                    object body = msg.Body;
                    var list = body as ICollection;
                    // For a collection body the count is appended, e.g. "List`1 of 2" for the two
                    // audit entries.
                    Console.WriteLine("{0}: {1}, AppSpecific {2}, {3}, TimeToBeReceived {4}, {5}{6}", queuePath, msg.Label, msg.AppSpecific, msg.Priority, msg.TimeToBeReceived, body.GetType().Name, list == null ? "" : " of " + list.Count);
                }
            }
        }
    }
}
